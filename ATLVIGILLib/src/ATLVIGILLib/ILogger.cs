/*
 * Declares one call that logs an item string along with an IP string.
 */
namespace ATLVIGILLib
{
public interface ILogger 
	{
	void LogItem(string item, string ip);
	}
}
