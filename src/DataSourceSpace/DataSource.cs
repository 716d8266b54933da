/*
 * Declares, with no implementation, what a device link must provide: setting up and tearing down
 * on a named port, sending commands either normally or immediately, listing ports, and reporting
 * the connection state and port.
 */
namespace Norvetor.PBox.DataSourceSpace
{
    /// <summary>
    /// The link through which PBox_Sensor talks to the device.
    /// </summary>
    public abstract class DataSource
    {
        public abstract void Init(string port);

        public abstract void SetManualSearchOnPort(string port);

        public abstract void Cleanup();

        public abstract void SendData(DeviceCommand cmd);

        public abstract void SendDataImmediately(DeviceCommand cmd);

        public abstract string[] GetPortNames();

        public abstract bool IsConnected();

        public abstract void CloseConnection();

        public abstract string GetConnectionPortName();
    }
}
