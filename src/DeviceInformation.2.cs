using System.ComponentModel;

namespace Norvetor.PBox
{
    /// <summary>
    /// String constants let publishers and subscribers agree on the device-info change event name
    /// without sharing a type.
    /// </summary>
    public static class DeviceInformationChangeEvents
    {
        public const string DeviceInfoChanged = "DeviceInfoChanged";
    }

    public enum DeviceType
    {
        None,
        PBox
    }

    /// <summary>
    /// The Description attribute holds the display text; Standard is pinned to zero so it stays the
    /// default value.
    /// </summary>
    public enum FirmwareVersion
    {
        [Description("Standard")]
        Standard = 0,
    }
}
