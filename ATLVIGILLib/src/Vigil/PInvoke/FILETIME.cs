/*
 * Declares a class with no fields and an empty constructor.
 */
namespace Vigil.PInvoke
{
    public class FILETIME
    {
        
        public FILETIME(){
          
        }
    }
}
