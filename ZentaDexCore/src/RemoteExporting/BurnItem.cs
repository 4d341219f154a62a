/*
 * Holds one source file path paired with its destination file path.
 */
namespace ZentaDex.Core.RemoteExporting
{
    class BurnItem
    {
        public string SourceFile { get; set; }
        public string DestinationFile { get; set; }
    }
}
