using System;
using Vigil.PInvoke.Common;

namespace Vigil.PInvoke.Helpers
{
    public static class RequestCompositeEncoder
    {
        public const char Request_ROW_DELIM = '\u0005'; // ENQ -> request
        public const char Request_COL_DELIM = '\u0004'; // EOT -> request

        public const char ENCODER_ROW_DELIM = '\u0003'; // ETX -> encoder
        public const char ENCODER_COL_DELIM = '\u0002'; // STX -> encoder

        // Requests use the request delimiters; we must adjust them to the encoder delimiters instead.
        public static string EncodeRawData(string reqRawData)
        {
            // Row and column delimiters are replaced independently, so any character outside these
            // two is left as it is.
            reqRawData = reqRawData.Replace(Request_ROW_DELIM, ENCODER_ROW_DELIM);
            reqRawData = reqRawData.Replace(Request_COL_DELIM, ENCODER_COL_DELIM);

            return reqRawData;
        }

        // While calling we must turn our encoded data back into the request delimiter values
        public static string DecodeRawData(string reqEncodedData)
        {
            // Exact inverse of EncodeRawData only when the input held no ETX or STX before
            // encoding.
            reqEncodedData = reqEncodedData.Replace(ENCODER_ROW_DELIM, Request_ROW_DELIM);
            reqEncodedData = reqEncodedData.Replace(ENCODER_COL_DELIM, Request_COL_DELIM);

            return reqEncodedData;
        }
    }
}
