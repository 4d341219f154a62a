using System;
using System.Text;
using System.Runtime.InteropServices;
using Vigil.PInvoke;

namespace Vigil.Localization
{
    public partial class Languages
    {
        //constants
        internal delegate void GetLangTextDelegate(uint id, IntPtr output, ref int length);

        /// <summary>
        /// Upper bound, in characters, for a translated string; GetString sizes its buffer with it
        /// and LinuxLoadString passes that capacity to the library as the starting length.
        /// </summary>
        private const int MAXSTRINGLENGTH = 1000;            //the max length for a string that will be retreived
        //localized language ids
        private const UInt16 LANG_HEBREW = 0x040d;
        /// <summary>
        /// These IDs must match the cases in GetSystemDefaultLangID and GetLibNameByLangID; an ID
        /// missing from either falls back to English.
        /// </summary>
        private const UInt16 LANG_CHINESE = 0x0804;
        private const UInt16 LANG_ENGLISH = 0x0009;
        private const UInt16 LANG_SPANISH = 0x000a;
        private const UInt16 LANG_FRENCH = 0x000c;
        private const UInt16 LANG_GERMAN = 0x0007;
        //Code page ids
        private const int CP_HEBREW = 1255;      //Hebrew
        private const int CP_CHINESE = 936;      //Simple Chinese
        private const int CP_DEFAULT = 1252;     //Latin 1

        //declarations for native unmanaged functions
	    [DllImport("libdl.so.2", EntryPoint = "dlopen")]
        protected static extern IntPtr dlopen(string filename, int flags);

        [DllImport("libdl.so.2", EntryPoint = "dlsym")]
        protected static extern IntPtr dlsym(IntPtr handle, string symbol);

        [DllImport("libdl.so.2", EntryPoint = "dlclose")]
        protected static extern IntPtr dlclose(IntPtr handle);

        #region Members

        IntPtr m_hLanDll;                   //localized dll handle
        readonly Encoding m_hebrewEncoding;			//hebrew encoding table

        #endregion

        #region Creators
        //constructor
        private Languages()
        {
            m_hLanDll = IntPtr.Zero;
            m_hebrewEncoding = new HebrewEncoding();
        }
        #endregion

        #region Private Functions

        /// <summary>
        /// The single, thread-safe, created-on-demand instance of this class.
        /// </summary>
        private static readonly System.Lazy<Languages> g_instance = new(() => new Languages());

        /// <summary>
        /// Get the singleton instance
        /// </summary>
        private static Languages Instance
        {
            get { return g_instance.Value; }
        }

        private string ReadRegKey(string path, string location, string sDefault)
        {
            return RegistryPInvokeUtil.ReadStringValue((int)RegistryHive.HKEY_LOCAL_MACHINE, path, location, sDefault);
        }

        private static UInt16 GetSystemDefaultLangID()
        {     
            string lang = Environment.GetEnvironmentVariable("LANG");
            // Only the first three characters of LANG are compared, so "he_IL.UTF-8" and "he_IL"
            // both give Hebrew. A missing, shorter or unknown LANG gives English.
            string SystemDefaultLang = (lang != null && lang.Length >= 3) ? lang.Substring(0, 3) : string.Empty;
            switch (SystemDefaultLang)
            {
                case "en_":
                    return LANG_ENGLISH;

                case "es_":
                    return LANG_SPANISH;

                case "fr_":
                    return LANG_FRENCH;

                case "de_":
                    return LANG_GERMAN;

                case "he_":
                    return LANG_HEBREW;

                case "zh_":
                    return LANG_CHINESE;

                default:
                    return LANG_ENGLISH;
            }

        }        

        //get specific localized dll name
        private static string GetLibNameByLangID(ushort LangID)
        {
            switch (LangID)
            {
                case LANG_HEBREW:
                    return "lang_Hebrew.so";
                case LANG_CHINESE:
                    return "lang_Chinese.so";
                case LANG_ENGLISH:
                    return "lang_English.so";
                case LANG_SPANISH:
                    return "lang_Spanish.so";
                case LANG_FRENCH:
                    return "lang_French.so";
                case LANG_GERMAN:
                    return "lang_German.so";
                default:
                    return "lang_English.so";
            }
        }


        private void LinuxLoadString(IntPtr handle, uint id, StringBuilder rcItem, int size)
        {
   
        // get_lang_text is looked up again on every call. The handle passed in is m_hLanDll, so
        // the module must already be open before any string is read.
        GetLangTextDelegate dGetLangText = Marshal.GetDelegateForFunctionPointer(dlsym(handle, "get_lang_text"), typeof(GetLangTextDelegate)) as GetLangTextDelegate;
        // Starts as the buffer capacity; the library may change it, and the builder is then grown
        // to at least that value before appending.
        int pLength = rcItem.Capacity;
        // A block the size of one pointer; the library writes into it the address of a native ANSI
        // string, which is read through that address before the block is freed.
        IntPtr junk = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(IntPtr)));

	dGetLangText(id, junk, ref pLength);
	IntPtr pText = ( IntPtr )Marshal.PtrToStructure( junk, typeof( IntPtr ) );
	// Hebrew text is code page 1255, which GetString rebuilds from one char per byte.
	string sString = IsRightToLeftWritingSystem() ? PtrToStringSingleByte(pText) : Marshal.PtrToStringAnsi(pText);
	Marshal.FreeHGlobal(junk);
	// EnsureCapacity only reserves room; the text appended is whatever the native string holds up
	// to its terminator, not pLength characters.
	rcItem.EnsureCapacity(pLength);
	rcItem.Append(sString);
        }

        // Reads a native null-terminated string, mapping each byte to one char of the same value.
        private static string PtrToStringSingleByte(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero)
            {
                return null;
            }
            int len = 0;
            while (Marshal.ReadByte(ptr, len) != 0)
            {
                ++len;
            }
            char[] chars = new char[len];
            for (int i = 0; i < len; ++i)
            {
                chars[i] = (char)Marshal.ReadByte(ptr, i);
            }
            return new string(chars);
        }

        //Check if the usre interface is RTL
        public bool IsRightToLeftWritingSystem()
        {
            bool isRTL = false;

            ushort LangID = GetSystemDefaultLangID();

            //if HEBREW
            if (LANG_HEBREW == LangID)
            {
                isRTL = true;
            }

            return isRTL;
        }

        #endregion


        #region Public Functions
        /// <summary>
        /// get a localized string by its id
        /// </summary>
        /// <param name="stringID">string id to lookup</param>
        /// <param name="bStripMnemonic">set to true to strip mnemonic char</param>
        /// <returns>The localized string</returns>
        public static string GetLanString(uint stringID, bool bStripMnemonic = false)
        {
            // if no localized dll is loaded, try to load it
            if (!Instance.LoadLanModule())
            {
                return "LibERR";
            }

            return Instance.GetString(stringID, bStripMnemonic);
        }

        /// <summary>
        /// Check if the user interface is right to left
        /// </summary>
        public static bool IsRightToLeft()
        {
            return Instance.IsRightToLeftWritingSystem();
        }

        #endregion

        #region private functions

        //return the string from the loaded localized dll with given id
        private string GetString(uint id, bool bStripMnemonic)
        {
            string String1 = string.Empty;

            StringBuilder outbuffer = new StringBuilder(MAXSTRINGLENGTH);
            //load specific string from the localized library
            LinuxLoadString(m_hLanDll, id, outbuffer, outbuffer.Capacity);


            //get the string from output buffer, return a error string if failed
            if (0 == outbuffer.Length)
            {
                // A missing ID gives a marker such as "[42]NoStr" in place of an empty string, so
                // gaps show up in the interface.
                return ("[" + id.ToString() + "]NoStr");
            }

            // .net delievers the string as MBCS, and the hebrew encoding recognizes it, but we need to copy it from the source string in a hacky way

            if (this.IsRightToLeftWritingSystem())
            {
                // Decode with ASCII to hack the hebrew encoder, which was never designed to work in this lunatic way

                byte[] tmp_bytes = Encoding.Unicode.GetBytes(outbuffer.ToString());

                int index;

                for(index = 0; index < outbuffer.Length; ++index)
                {
                    // The string was read as ANSI, so each char holds one native byte. In UTF-16
                    // little-endian that byte sits at the even offset, so index*2 brings it to the
                    // front. Example: chars 0xE0,0x41 become bytes E0 00 41 00 and then E0 41,
                    // which the Hebrew encoding turns back into text.
                    tmp_bytes[index] = tmp_bytes[index*2];
                }

                // Only the first outbuffer.Length bytes are decoded; the rest of the array still
                // holds the leftover UTF-16 bytes.
                String1 = m_hebrewEncoding.GetString(tmp_bytes,0 , outbuffer.Length);
            }
            else
            {
                String1 = outbuffer.ToString();
            }

            //remove ampersands (mnemonic chars) when requested
            if (bStripMnemonic)
            {
                // Every '&' is removed, including a doubled "&&" that stands for a literal
                // ampersand.
                String1 = String1.Replace("&", "");
            }

            return String1;
        }

        #endregion

        public static System.Text.Encoding GetANSIEncoding()
        {
            // Falls back to code page 1252 for every language besides Hebrew and Chinese, English
            // and the other Latin ones included.
            if (GetSystemDefaultLangID() == LANG_HEBREW)
            {
                return new HebrewEncoding();
            }
            else if (GetSystemDefaultLangID() == LANG_CHINESE)
            {
                // Code pages 936 and 1252 come from the code pages encoding provider, which the
                // static constructor registers.
                return System.Text.Encoding.GetEncoding(CP_CHINESE);
            }
            else
            {
               return System.Text.Encoding.GetEncoding(CP_DEFAULT);
            }
        }
    }
}
