/*
 * Declares an empty abstract base and one empty video subclass.
 */
namespace DeviceStorage
{
    public abstract class FW500CodesModel
    {
       
    }

    public class FW500VideoCodesModel : FW500CodesModel
    {
    }
}
