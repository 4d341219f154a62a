/*
 * Mirrors an OLE VARIANT: a vt type tag, three reserved words, then the string payload.
 */
namespace Vigil.PInvoke.Common
{
    public struct Variant
    {
            public ushort vt;
            public ushort wReserved1;
            public ushort wReserved2;
            public ushort wReserved3;
            public string data;     // "OLE format [B]STR"
    };
}
