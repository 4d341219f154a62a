/*
 * Declares CPU, memory and process usage getters, each returning a string rather than a number.
 */
namespace ATLVIGILLib
{
public interface IProfiler
	{
	string get_CPU();
	string get_MemUsage();
	string get_MemTotal();
	string get_VigilPrivateBytes();
	string get_VigilVirtualBytes();
	string get_VigilHandleCount();
	string get_VigilThreadCount();
	}
}
