/*
 * Holds a device path together with a readable description.
 */
namespace SELBERO.DTM.USB
{
    public class HIDDeviceInfo
    {
        public string Path { get; set;}

        public string Description { get; set; }
    }
}
