/*
 * Holds the property name that device-information change events carry.
 */
namespace Norvetor.PBox
{
    public static class DeviceInformationChangeEvents
    {
        public const string DeviceInfoChanged = "DeviceInfoChanged";
    }
}
