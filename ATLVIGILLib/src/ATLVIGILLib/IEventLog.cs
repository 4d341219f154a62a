/*
 * Declares one call that logs a message with a numeric category and event ID.
 */
namespace ATLVIGILLib
{
public interface IEventLog  
	{
	void LogItem(string strMessage, int Category, int EventID);
	}
}
