/*
 * Tab contract exposing a settable title and identifier string.
 */
namespace EasySetDroid
{
    public interface IDeviceTab
    {
        string Title { get; set; }
        string Identifier { get; set; }
    }
}
