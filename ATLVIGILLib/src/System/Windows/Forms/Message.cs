namespace System.Windows.Forms // Needed to run NTFS / NTFSLive
{
    /// <summary>
    /// An empty type in the System.Windows.Forms namespace so code that names this type can compile
    /// and run.
    /// </summary>
    public class Message
    {
    }
}
