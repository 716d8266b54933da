/*
 * A static access point to the program's shared objects. The getters forward to each class's
 * GetInstance, and the main form is whatever SetMainForm last stored.
 */
using Norvetor.PBox.LoggerSpace;
using Norvetor.PBox.PBox_SensorSpace;

namespace Norvetor.PBox
{
    /// <summary>
    /// One place from which every part reaches the program's shared objects.
    /// </summary>
    public static class ProxyClass
    {
        /// <summary>
        /// Has 19 slots; the static constructor fills only index 18, and the rest stay null.
        /// </summary>
        public static readonly string[] _str_Device = new string[19];
        /// <summary>
        /// Null until the MainForm constructor calls SetMainForm.
        /// </summary>
        private static MainForm mainForm;

        static ProxyClass()
        {
            _str_Device[18] = DeviceInformationChangeEvents.DeviceInfoChanged;
        }

        public static Logger GetLogger()
        {
            return Logger.GetInstance();
        }

        public static PBox_Sensor GetDevice()
        {
            return PBox_Sensor.GetInstance();
        }

        public static DeviceInformation GetDeviceInformation()
        {
            return DeviceInformation.GetInstance();
        }

        public static MainForm GetMainForm()
        {
            return mainForm;
        }

        public static void SetMainForm(MainForm form)
        {
            mainForm = form;
        }
    }
}
