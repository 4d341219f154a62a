/*
 * Read-only contract that exposes a drive count, with the value supplied by each implementation.
 */
namespace ATLSYSTEMLib
{
    public interface ISystem
    {

        int DriveCount
        {
            get;
        }

    }

}
