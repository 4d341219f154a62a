/*
 * Packs an array of strings, booleans, 32-bit integers or bytes into a Variant with vt
 * VT_SAFEARRAY and base64 text as its data, and unpacks it back into a typed array. Serialize and
 * Deserialize share one layout: a 4-byte version, a 2-byte subtype code, a 4-byte element count,
 * then the elements. For the string, boolean and integer subtypes, Deserialize also puts
 * wReserved1 placeholder values ahead of the decoded elements.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Vigil.PInvoke.Common;

namespace Vigil.PInvoke.Common
{
    //The intent is to have just a string, byte, num and store it as a base64 string.
    public static class VariantSerializer
    {
        /// <summary>
        /// Written as the first four bytes of every payload; Deserialize skips over it without
        /// reading its value.
        /// </summary>
        public static readonly int PAYLOAD_VERSION;

        // format: VERSION, SUBTYPE, ELEMENT COUNT, ELEMENTS
        public static Variant Serialize<T>(T[] arr)
        {
            Variant rtn = default(Variant);

            rtn.vt = (UInt16)VariantEnum.VT_SAFEARRAY;

            // This default produces no bytes; it stays in place for strings and bytes, which are
            // written by their own branches below.
            Func<object, byte[]> conversion = (input) => new byte[] { };

            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(BitConverter.GetBytes(PAYLOAD_VERSION).AsSpan());

                // Holds the VariantEnum subtype code, not a byte count, and is written as two
                // bytes.
                ushort bytes = 1;
                // Each boolean or integer element takes up this many bytes, so Deserialize can
                // step through them by four.
                int conversionBytes = 4;

                var t = Type.GetTypeCode(typeof(T));

                switch (t)
                {
                    case TypeCode.String: { bytes = (ushort)VariantEnum.VT_BSTR; break; }
                    case TypeCode.Boolean: { bytes = (ushort)VariantEnum.VT_BOOL; conversion = ((input) => BitConverter.GetBytes((bool)input)); break; }
                    case TypeCode.Int32: { bytes = (ushort)VariantEnum.VT_I4; conversion = ((input) => BitConverter.GetBytes((int)input)); break; }
                    case TypeCode.Byte: { bytes = (ushort)VariantEnum.VT_UI1; break; }
                    // Any other element type is rejected after only the version has been written.
                    default: throw new NotImplementedException();
                }

                // write data subtype
                ms.Write(BitConverter.GetBytes(bytes).AsSpan());

                // write number of elements
                ms.Write(BitConverter.GetBytes(arr != null ? arr.Length : 0).AsSpan());

                if (t == TypeCode.Byte)
                {
                    // Byte arrays are copied raw after the count, one byte per element.
                    ms.Write((byte[])((object)arr));
                }
                else if (t == TypeCode.String)
                {
                    if (arr != null)
                    {
                        // Each string is a 4-byte UTF-8 byte length followed by its bytes; a null
                        // string is written as length 0, so it reads back as an empty string.
                        foreach (T item in arr)
                        {
                            // Handle 0 length and null strings
                            if (item == null)
                                ms.Write(BitConverter.GetBytes(0));
                            else
                            {
                                byte[] strBytes = Encoding.UTF8.GetBytes((string)((object)item));
                                ms.Write(BitConverter.GetBytes(strBytes.Length).AsSpan());
                                // Length is the byte count of the UTF-8 encoding, so it matches
                                // the bytes written.
                                ms.Write(strBytes);
                            }
                        }
                    }
                }
                else if (arr != null) // all other variables
                {
                    foreach (T item in arr)
                    {
                        byte[] bytes_item = (conversion != null && item != null) ? conversion(item) : new byte[] { };
                        // Pads each value to four bytes: a bool converts to one byte, so true
                        // becomes 01 00 00 00, while an int already fills all four.
                        byte[] normal_alignment_item = new byte[conversionBytes];
                        Buffer.BlockCopy(bytes_item, 0, normal_alignment_item, 0, bytes_item.Length);
                        ms.Write(normal_alignment_item);
                    }
                }
                // For new[] { 7 } this gives 4 version bytes, 2 subtype bytes, a count of 1 in 4
                // bytes and 7 in 4 bytes, 14 bytes in all before base64.
                rtn.data = Convert.ToBase64String(ms.ToArray());   
            }

            return rtn;
        }

        //Hey, generics say we can't have overloads, don't rewrite this tempting as it is.
        public static Object Deserialize(Variant variant, out VariantEnum type, out VariantEnum subtype)
        {
            // Only VT_SAFEARRAY is decoded; any other vt reaches the NotImplementedException at
            // the end.
            type = (VariantEnum)variant.vt;

            if (type == VariantEnum.VT_SAFEARRAY)
            {
                Span<byte> bytes = Convert.FromBase64String(variant.data).AsSpan();

                // Offsets match Serialize: the subtype is at 4, the count at 6, and the elements
                // start at 10.
                int seek = 4;
                subtype = (VariantEnum)BitConverter.ToInt16(bytes.Slice(seek, 2));

                seek += 2;

                var list = new System.Collections.Generic.List<object>();
                int length = BitConverter.ToInt32(bytes.Slice(seek, 4));

                seek += 4;

                switch (subtype)
                {
                    case VariantEnum.VT_BSTR:
                        {
                            // wReserved1 leading entries get a placeholder, here an empty string,
                            // before the decoded elements.
                            for (int i = 0; i < variant.wReserved1; i++)
                                list.Add(String.Empty);
                            for (int i = 0; i < length; i++)
                            {
                                // Reads the length prefix and then exactly that many bytes, so
                                // seek lands on the next string's prefix.
                                int len = BitConverter.ToInt32(bytes.Slice(seek, 4));
                                seek += 4;
                                list.Add(Encoding.UTF8.GetString(bytes.Slice(seek, len).ToArray()));
                                seek += len;
                            }

                            return list.Cast<string>().ToArray();
                        }
                    case VariantEnum.VT_BOOL:
                        {
                            for (int i = 0; i < variant.wReserved1; i++)
                                list.Add(false);
                            for (int i = 0; i < length; i++)
                            {
                                // ToBoolean looks only at the first byte of the four-byte slot and
                                // treats any nonzero value as true.
                                list.Add(BitConverter.ToBoolean(bytes.Slice(seek, 4)));
                                seek += 4;
                            }

                            return list.Cast<bool>().ToArray();
                        }
                    case VariantEnum.VT_I4:
                        {
                            for (int i = 0; i < variant.wReserved1; i++)
                                list.Add(Int32.MinValue);
                            for (int i = 0; i < length; i++)
                            {
                                list.Add(BitConverter.ToInt32(bytes.Slice(seek, 4)));
                                seek += 4;
                            }

                            return list.Cast<int>().ToArray();
                        }
                    case VariantEnum.VT_UI1:
                        {
                            for (int i = 0; i < variant.wReserved1; i++)
                                list.Add((byte)0);

                            // Everything after the header is returned as is; the element count is
                            // not used to trim it.
                            return bytes.Slice(seek).ToArray();
                        }
                    default:
                        // An unknown subtype code returns an empty byte array instead of throwing.
                        return new byte[] { };
                }
            }

            throw new NotImplementedException();
        }
    }
}
