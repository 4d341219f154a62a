namespace Vigil.PInvoke.Common
{
    /// <summary>
    /// OLE VARENUM codes carried in Variant.vt and in the serialized payload's subtype.
    /// </summary>
    public enum VariantEnum : ushort
    {
        VT_I4 = 3,
        VT_BSTR = 8,
        VT_BOOL = 11,
        VT_UI1 = 17,
        VT_SAFEARRAY = 27
    }
}
