/*
 * Device kinds; None, the first member, is the enum's default value.
 */
namespace Norvetor.PBox
{
    public enum DeviceType
    {
        None,
        PBox
    }
}
