/*
 * Declares a live viewer started on a window handle, with setters and matching getters for shape,
 * page, big cameras and overlay board.
 */
namespace ATLVIGILLib
{
public interface ILiveViewer 
	{
	void StartViewer(nint Wnd);
	void LiveWindowMoveSize();
	void StopViewer();
	void SelectShape(long Shape);
	void SelectPage(long Page);
	void SelectBigCamera(long BigCameraA, long BigCameraB);
	long GetShape();
	long GetPage();
	long GetBigCameraA();
	long GetBigCameraB();
	bool CoopLevel();

	/// <summary>
	/// Sets shape and page together in one call.
	/// </summary>
	void ChangeShapePage(long Shape, long Page);

	long GetCurrentOverlayBoard(); // ILiveViewer::get_CurrentOverlayBoard
	void SetCurrentOverlayBoard(long newVal); // ILiveViewer::put_CurrentOverlayBoard
	long GetOverlayBoardCount();

	bool IsOverlayMode();
	}
}
