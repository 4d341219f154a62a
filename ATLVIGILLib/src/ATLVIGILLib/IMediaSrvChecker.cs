/*
 * Declares a start and stop pair for a sanity check.
 */
namespace ATLVIGILLib
{
public interface IMediaSrvChecker 
	{
	void StartSanityCheck();
	void StopSanityCheck();
	}
}
