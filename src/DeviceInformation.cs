using System;
using System.ComponentModel;
using Norvetor.PBox;

namespace Norvetor.PBox
{
    public class DeviceInformation : System.ComponentModel.INotifyPropertyChanged
    {
        // Singleton Pattern:
        private static object syncLock;

        private DeviceType deviceType;
        private string deviceFirmware;
        private bool queriedDeviceType;
        private bool isConnected;

        // An event that clients can use to be notified whenever the
        // device information changes.
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public DeviceInformation()
        {
            // Starts at the placeholder string, not null, because the DeviceFirmware setter calls
            // CompareTo on the stored value.
            deviceFirmware = AppProperties.invalid_firmware;
        }

        static DeviceInformation()
        {
            syncLock = new Object();
        }

        // Note:
        // We are using 'Lazy Instantiation' here. That means the one and
        // only instance of this class is not created until the very
        // first call to the GetInstance() method... This allows us to
        // delay the creation of our Singleton until the first time it
        // is needed...
        private static DeviceInformation theInstance = null;  // Our one-and-only instance...

        // Our public access point to get the one-and-only instance...
        public static DeviceInformation GetInstance()
        {
            // Double-checked lock: the outer test avoids locking once the instance exists, and the
            // inner test stops two threads that both saw null from each making one.
            if (theInstance == null)
            {
                lock (syncLock)
                {
                    if (theInstance == null)
                    {
                        theInstance = new DeviceInformation();
                    }
                }
            }
            return theInstance;
        }

        // Raises the PropertyChanged event for the specified property.
        protected void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Copied to a local so a handler removed on another thread between the check and the
            // call cannot leave a null to invoke.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        public bool QueriedDeviceType
        {
            get
            {
                return queriedDeviceType;
            }
            set
            {
                queriedDeviceType = value;
            }
        }

        public DeviceType DeviceType
        {
            get
            {
                return deviceType;
            }
            set
            {
                // Also runs when the type was not yet queried, so setting the same value again
                // still marks it queried and raises the change once.
                if (deviceType != value || !queriedDeviceType)
                {
                    deviceType = value;

                    // The default value of DeviceType counts as "not queried", so setting it
                    // resets the flag and the next non-default value always gets through.
                    if (value == default(DeviceType))
                    {
                        queriedDeviceType = false;
                    }
                    else
                    {
                        queriedDeviceType = true;
                    }

                    // Every real change restarts the main window's firmware update check, as the
                    // available update depends on the device type.
                    ProxyClass.GetMainForm().StartFirmwareUpdateCheckTimer();
                    OnPropertyChanged(new PropertyChangedEventArgs(ProxyClass._str_Device[18]));
                }
            }
        }

        public DeviceType GetDeviceType()
        {
            return deviceType;
        }

        public string DeviceFirmware
        {
            get
            {
                return deviceFirmware;
            }
            set
            {
                // The new value is stored before the event fires, as the other properties do, so
                // listeners read the new firmware. Throws if the value passed in is null.
                if (deviceFirmware.CompareTo(value) != 0)
                {
                    deviceFirmware = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(ProxyClass._str_Device[18]));
                    ProxyClass.GetMainForm().StartFirmwareUpdateCheckTimer();
                }
            }
        }

        public bool IsConnected
        {
            get
            {
                return isConnected;
            }
            set
            {
                if (isConnected != value)
                {
                    isConnected = value;

                    if (value == false)
                    {
                        // A disconnect drops the firmware to the placeholder before the notice
                        // below, without an event or check restart of its own. A unit connected
                        // later then counts as changed once its firmware is set.
                        deviceFirmware = AppProperties.invalid_firmware;
                    }

                    // All three properties raise the event under the same name taken from the
                    // string table, so listeners get one notice for any change.
                    OnPropertyChanged(new PropertyChangedEventArgs(ProxyClass._str_Device[18]));
                }
            }
        }
    }
}
