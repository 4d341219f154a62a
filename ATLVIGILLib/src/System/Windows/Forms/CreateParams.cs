namespace System.Windows.Forms // Needed to run NTFS / NTFSLive
{
    /// <summary>
    /// An empty type, present only so that NativeWindow.CreateHandle has a parameter type.
    /// </summary>
    public class CreateParams
    {
    }
}
