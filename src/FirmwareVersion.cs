/*
 * Firmware variants, each named by a Description attribute.
 */
using System.ComponentModel;

namespace Norvetor.PBox
{
    public enum FirmwareVersion
    {
        [Description("Standard")]
        Standard = 0,
    }
}
