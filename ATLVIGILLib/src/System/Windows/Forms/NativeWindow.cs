namespace System.Windows.Forms // Needed to run NTFS / NTFSLive
{
    /// <summary>
    /// A placeholder for the Windows Forms type; CreateHandle does nothing and creates no window.
    /// </summary>
    public class NativeWindow
    {
        public void CreateHandle(CreateParams paras)
        {

        }
    }
}
