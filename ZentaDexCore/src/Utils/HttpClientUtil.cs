using System;
using System.Net;
using Serilog;

namespace ZentaDex.Core.Utils
{
    /// <summary>
    /// Http client methods
    /// </summary>
    internal static class HttpClientUtil
    {
        /// <summary>
        /// Sends HTTP GET request and receive text response
        /// </summary>
        /// <param name="uriPrefix">Base URI</param>
        /// <param name="requestUri">Request URI which will be concatenated to base URI.</param>
        /// <param name="userName">User name</param>
        /// <param name="password">Password</param>
        /// <returns>Response content as string</returns>
        public static string SendTextRequest(string uriPrefix, string requestUri, string userName, string password)
        {
            string responseMsg = string.Empty;
            WebClient client = null;
            try {
                // The credential applies to uriPrefix with Digest only.
                var credentialCache = new CredentialCache
                {
                    { new Uri(uriPrefix), "Digest", new NetworkCredential(userName, password) }
                };
                client = new WebClient()
                {
                    Credentials = credentialCache
                };

                // Any failure, including an HTTP error status, is logged and yields an empty
                // string.
                return client.DownloadString(new Uri(new Uri(uriPrefix), requestUri));
            }
            catch (Exception e) {
                Log.Error(e.ToString());
            }
            finally {
                client?.Dispose();
            }
            return responseMsg;
        }
    }
}
