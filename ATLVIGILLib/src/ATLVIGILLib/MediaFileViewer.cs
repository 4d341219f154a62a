/*
 * Declares part of MediaFileViewer, which adds only an empty public constructor.
 */
namespace ATLVIGILLib
{
    public partial class MediaFileViewer : IMediaFileViewer
    {
        public MediaFileViewer()
        {
        }
    }   
}
