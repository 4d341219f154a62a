using System;
using System.IO;
using System.Text;

namespace Vigil.Localization
{
    public partial class Languages
    {
        private const int RTLD_NOW = 2;

        static Languages()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Opens lang_&lt;Language&gt;.so once: from the application folder (registry AppPath, else
        /// the folder of this program), else by name through the library search path.
        /// </summary>
        private bool LoadLanModule()
        {
            if (m_hLanDll == IntPtr.Zero)
            {
                string libName = GetLibNameByLangID(GetSystemDefaultLangID());
                string appPath = ReadRegKey(@"SOFTWARE\ZENLELIX Tech\Vigil DVR", "AppPath", AppContext.BaseDirectory);
                m_hLanDll = dlopen(Path.Combine(appPath, libName), RTLD_NOW);
                if (m_hLanDll == IntPtr.Zero)
                    m_hLanDll = dlopen(libName, RTLD_NOW);
            }
            return m_hLanDll != IntPtr.Zero;
        }
    }
}
