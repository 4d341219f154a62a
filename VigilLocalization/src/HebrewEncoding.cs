/*
 * Wraps the Windows code page 1255 encoding in an Encoding subclass that reports 1255 as its code
 * page. Each conversion method shown forwards its arguments unchanged to the encoding taken from
 * CodePagesEncodingProvider.
 */
using System.Text;

namespace Vigil.Localization
{
    /// <summary>
    /// Windows code page 1255 (Hebrew), in which the language module's Hebrew text is encoded.
    /// </summary>
    internal class HebrewEncoding : Encoding
    {
        /// <summary>
        /// Fetched once for the type, straight from the provider, so it does not depend on the
        /// provider being registered with Encoding.
        /// </summary>
        private static readonly Encoding cp1255 = CodePagesEncodingProvider.Instance.GetEncoding(1255);

        /// <summary>
        /// Passing 1255 to the base constructor is what makes CodePage report 1255.
        /// </summary>
        public HebrewEncoding() : base(1255) { }

        /// <summary>
        /// Counts and conversions give the same results as cp1255 does for the same input.
        /// </summary>
        public override int GetByteCount(char[] chars, int index, int count) => cp1255.GetByteCount(chars, index, count);
        public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex) => cp1255.GetBytes(chars, charIndex, charCount, bytes, byteIndex);
        public override int GetCharCount(byte[] bytes, int index, int count) => cp1255.GetCharCount(bytes, index, count);
        public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex) => cp1255.GetChars(bytes, byteIndex, byteCount, chars, charIndex);
        public override int GetMaxByteCount(int charCount) => cp1255.GetMaxByteCount(charCount);
        public override int GetMaxCharCount(int byteCount) => cp1255.GetMaxCharCount(byteCount);
    }
}
