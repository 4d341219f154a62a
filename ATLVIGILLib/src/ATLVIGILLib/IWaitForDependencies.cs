/*
 * Declares a single blocking check that reports its outcome as a bool.
 */
namespace ATLVIGILLib;

public interface IWaitForDependencies
{
    bool WaitForIntegrity();
}
