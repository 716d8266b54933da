/*
 * Finds a device on the serial ports, keeps one connection to it, and carries text commands out
 * and packets in. A 2-second search timer hands each port to its own background worker while no
 * port is open. The worker probes the port with the device header and, on a matching reply, calls
 * Connect, which opens the shared port and starts a 100 ms write timer. Queued commands go out one
 * per tick, while incoming bytes build up in a buffer that is cut into terminated packets for
 * parsing into the shared device information. Cleanup stops the timers before closing the port and
 * releasing the workers.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Text;
using System.Timers;

namespace Norvetor.PBox.SerialCommunicationSpace
{
    using DataSourceSpace;
    using LoggerSpace;

    public sealed class SerialCommunication : DataSource
    {
        // Instance of the serial port through which the communication is made.
        SerialPort theSerialPort;
        
        // The timer used to search for device
        Timer searchTimer;

        // Timer that write data to the device
        Timer writeTimer;

        // Queue used to write to device
        static ConcurrentQueue<string> SerialWrites;

        // The port on which to search.
        string searchOnPort;

        // The data that is currently received from serial port
        StringBuilder receivedData;

        // The number of threads that could be active in the same time
        int maxWorkers;

        // The threads that will check the ports.
        BackgroundWorker[] findDeviceThreads;

        // Whether the program runs on Mono, which never raises DataReceived
        static readonly bool RunsOnMono = Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// Builds 32 probe workers, one per index into the port list that SearchDevice passes in.
        /// The search timer starts at once, but the write timer is only started by Connect once a
        /// port is open.
        /// </summary>
        public SerialCommunication()
        {
            SerialWrites = new ConcurrentQueue<string>();
            receivedData = new StringBuilder();
            maxWorkers = 32;
            findDeviceThreads = new BackgroundWorker[maxWorkers];
            for (int i = 0; i < maxWorkers; i++)
            {
                findDeviceThreads[i] = new BackgroundWorker();
                findDeviceThreads[i].WorkerSupportsCancellation = true;
                findDeviceThreads[i].DoWork += FindDeviceOnPort;
            }
            writeTimer = new Timer(100);
            writeTimer.Elapsed += WriteToDevice;
            searchTimer = new Timer(2000);
            searchTimer.Elapsed += SearchDevice;
            searchTimer.Start();
            // Registered for the whole process, so the open port is closed even if Cleanup never
            // runs.
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => CloseSerialOnExit();
        }

        /// <summary>
        /// SearchDevice reads this value on every tick, so a new value takes effect on the next
        /// search without restarting anything.
        /// </summary>
        public override void SetManualSearchOnPort(string port)
        {
            searchOnPort = port;
        }

        /// <summary>
        /// Timers are stopped and unsubscribed before the port is closed, so no new tick writes to
        /// the port or starts a search for it while it is being torn down.
        /// </summary>
        public override void Cleanup()
        {
            searchTimer.Stop();
            searchTimer.Elapsed -= SearchDevice;
            searchTimer.Dispose();
            searchTimer = null;
            writeTimer.Stop();
            writeTimer.Elapsed -= WriteToDevice;
            writeTimer.Dispose();
            writeTimer = null;
            if (theSerialPort != null)
            {
                theSerialPort.DataReceived -= DataReceivedHandler;
                theSerialPort.DiscardInBuffer();
                theSerialPort.DiscardOutBuffer();
                theSerialPort.Close();
                theSerialPort.Dispose();
                theSerialPort = null;
            }
            SerialWrites = null;
            // The workers are set to null so that SpawnBackgroundWorker skips them if a search
            // tick is still running.
            for (int i = 0; i < maxWorkers; i++)
            {
                findDeviceThreads[i].CancelAsync();
                findDeviceThreads[i].DoWork -= FindDeviceOnPort;
                findDeviceThreads[i] = null;
            }
            GC.Collect();
        }

        /// <summary>
        /// Any exception from Close is swallowed, including the one raised when no port was ever
        /// created.
        /// </summary>
        private void CloseSerialOnExit()
        {
            try
            {
                theSerialPort.Close();
            }
            catch
            {
                //would have been nice to log this one...
            }
        }

        /// <summary>
        /// Stores the port to search on, which is either a port name or the Disconnect entry that
        /// means every port.
        /// </summary>
        public override void Init(string port)
        {
            searchOnPort = port;
        }

        /// <summary>
        /// Queued commands are written by WriteToDevice, one per 100 ms tick. Five queued commands
        /// therefore take about half a second to go out.
        /// </summary>
        public override void SendData(DeviceCommand cmd)
        {
            SerialWrites.Enqueue(cmd.GetCommand());
        }

        public override void SendDataImmediately(DeviceCommand cmd)
        {
            if (AppProperties.Debugging == true)
            {
                ProxyClass.GetLogger().LogMessage("Immediately Serial:" + cmd.GetCommand(), LogSeverity.Log_Debug);
            }
            // This bypasses the queue and the write timer; the lock keeps it from interleaving
            // with a queued command already being written.
            lock (theSerialPort)
            {
                theSerialPort.Write(cmd.GetCommand());
                theSerialPort.BaseStream.Flush();
            }
        }

        /// <summary>
        /// The Disconnect entry is put at index 0, ahead of the real ports. Passing it back through
        /// Init or SetManualSearchOnPort makes SearchDevice probe every port.
        /// </summary>
        public override string[] GetPortNames()
        {
            List<string> foundPorts = new List<string>();
            string[] SerialPorts = SerialPort.GetPortNames();
            for (int i = 0; i < SerialPorts.Length; i++)
            {
                foundPorts.Add(SerialPorts[i]);
            }
            foundPorts.Insert(0, Norvetor.PBox.Resources.Disconnect);
            return foundPorts.ToArray();
        }

        /// <summary>
        /// Both timers call this on every tick, so it also keeps the shared device information's
        /// connection flag in step with the real port state. The flag is assigned only when its
        /// value changes.
        /// </summary>
        public override bool IsConnected()
        {
            bool isConnected = false;
            if (theSerialPort != null )
            {
                if (theSerialPort.IsOpen == true)
                {
                    isConnected = true;
                }
            }
            if(ProxyClass.GetDeviceInformation().IsConnected != isConnected)
            {
                ProxyClass.GetDeviceInformation().IsConnected = isConnected;
            }
            return isConnected;
        }

        /// <summary>
        /// The firmware is reset together with the flag, so a later connection has to report it
        /// again through ProcessData.
        /// </summary>
        public override void CloseConnection()
        {
            if (theSerialPort != null)
            {
                if (theSerialPort.IsOpen == true)
                {
                    theSerialPort.Close();
                }
            }
            ProxyClass.GetDeviceInformation().IsConnected = false;
            ProxyClass.GetDeviceInformation().DeviceFirmware = AppProperties.invalid_firmware;
        }

        public override string GetConnectionPortName()
        {
            if (theSerialPort != null)
            {
                if (theSerialPort.IsOpen == true)
                {
                    return theSerialPort.PortName;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// When search is true the DataReceived handler is not attached, so probe ports read their
        /// reply with ReadLine and never feed the shared receive buffer.
        /// </summary>
        private void InitPort(ref SerialPort port, string portName, bool search)
        {
            //sets the fixed port parameters for serial connection
            port.StopBits = SerialProperties.SerialStopBits;
            port.Parity = SerialProperties.SerialParity;
            port.DataBits = SerialProperties.SerialDataBits;
            port.PortName = portName;
            if (search == false)
            {
                port.DataReceived -= DataReceivedHandler;
                port.DataReceived += DataReceivedHandler;
            }
            port.BaudRate = SerialProperties.SerialBaudRate;
            port.Handshake = SerialProperties.SerialHandShake;
            port.DtrEnable = SerialProperties.DtrEnable;
        }

        /// <summary>
        /// Names that do not start with the serial port prefix are turned down before any port is
        /// touched.
        /// </summary>
        private bool Connect(string port)
        {
            if (port.ToUpper().StartsWith(Norvetor.PBox.Resources.Serial_Port_Name) == false)
            {
                return false;
            }
            // One SerialPort instance is reused across reconnects. InitPort runs on every call, and
            // drops the handler it subscribed before, so DataReceivedHandler runs once per event.
            if (theSerialPort == null)
            {
                theSerialPort = new SerialPort();
            }
            if (theSerialPort != null)
            {
                InitPort(ref theSerialPort, port, false);
            }
            try
            {
                // DTR is held low while the port opens and raised straight after, so the line goes
                // from low to high on every connect.
                theSerialPort.DtrEnable = false;
                theSerialPort.Open();
                theSerialPort.DtrEnable = true;
                ProxyClass.GetLogger().LogMessage(string.Format(Norvetor.PBox.Resources.Port_Opened, theSerialPort.PortName), LogSeverity.Log_Info);
                // The device header is sent as the first write on the new connection, and then any
                // commands queued while disconnected are dropped before the write timer starts.
                theSerialPort.Write(Norvetor.PBox.Resources.Device_header);
                ClearWriteQueue();
                writeTimer.Start();
            }
            catch (TimeoutException)
            {
                //do nothing on timeout exception...
            }
            catch (Exception ex)
            {
                // The port is closed on failure, so IsConnected reports false and the next search
                // tick tries again.
                ProxyClass.GetLogger().LogMessage(string.Format(Norvetor.PBox.Resources.Port_Error + ex.Message, port), LogSeverity.Log_Info);
                theSerialPort.Close();
                return false;
            }
            Console.WriteLine(Norvetor.PBox.Resources.Port_Succes + port + Norvetor.PBox.Resources.Port_Succes_end);
            return false;
        }

        /// <summary>
        /// Incoming text builds up in receivedData across events, and only complete packets ending
        /// in Package_end are taken out of it. Each removal takes index + 2 characters, so the
        /// terminator is treated as two characters long.
        /// </summary>
        private void DataReceivedHandler(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort lport = (SerialPort)sender;
            if (lport.IsOpen == false)
            {
                return;
            }
            try
            {
                // For example, a buffer of five packet characters, the terminator, and three more
                // characters gives index 5. The first five characters go to ProcessData, seven
                // characters are removed, and the last three wait for the next event.
                receivedData.Append(lport.ReadExisting());
                string tdata = receivedData.ToString();
                int index = tdata.IndexOf(Norvetor.PBox.Resources.Package_end);
                // A terminator at the very start would leave an empty packet, so it is cut off
                // before the search is done again.
                if (index == 0)
                {
                    // The local string and the builder are trimmed together so that later indexes
                    // taken from tdata still match receivedData.
                    tdata = tdata.Remove(0, 2);
                    receivedData.Remove(0, 2);
                    index = tdata.IndexOf(Norvetor.PBox.Resources.Package_end);
                }
                if (index > 0)
                {
                    ProcessData(tdata.Substring(0, index));
                    tdata = tdata.Remove(0, index + 2);
                    receivedData.Remove(0, index + 2);
                    // The loop also takes a terminator directly after another one, which is an
                    // empty packet and is dropped, so the packets after it are not left waiting.
                    while ((index = tdata.IndexOf(Norvetor.PBox.Resources.Package_end)) >= 0)
                    {
                        if (index > 0) ProcessData(tdata.Substring(0, index));
                        tdata = tdata.Remove(0, index + 2);
                        receivedData.Remove(0, index + 2);
                    };
                }
            }
            catch (System.IO.IOException) { }
            catch (Exception ex)
            {
                ProxyClass.GetLogger().LogMessage(string.Format(Norvetor.PBox.Resources.Received_data_error + ex.Message), LogSeverity.Log_Error);
            }
        }

        /// <summary>
        /// Only packets that contain the device header or the OK response get past the first
        /// checks.
        /// </summary>
        private void ProcessData(string indata)
        {
            int index = 0;
            if (AppProperties.Debugging == true)
            {
                ProxyClass.GetLogger().LogMessage(indata, LogSeverity.Log_Debug);
            }
            if (indata.IndexOf(Norvetor.PBox.Resources.Device_header) < 0)
            {
                if (indata.IndexOf(Norvetor.PBox.Resources.Response_Ok) < 0)
                {
                    return;
                }
            }
            indata = indata.Replace(Norvetor.PBox.Resources.Serial_NewLine, "");
            // The packet is cut at the first '*'. If a packet has no '*', Substring throws here,
            // and the catch in DataReceivedHandler logs the error.
            indata = indata.Substring(0, indata.IndexOf('*'));
            index = indata.IndexOf(Norvetor.PBox.Resources.Package_start);
            // The payload starts two characters after Package_start. Packets with no start marker,
            // or with nothing after it, stop here.
            if (index < 0 || string.IsNullOrEmpty(indata.Substring(index + 2, indata.Length - index - 2)))
            {
                // Lines with no start marker are still logged at Info level when they are longer
                // than three characters.
                if (index < 0 && indata.Length > 3)
                {
                    ProxyClass.GetLogger().LogMessage(indata, LogSeverity.Log_Info);
                }
                return;
            }
            ProxyClass.GetLogger().LogMessage(indata, (indata.IndexOf(Norvetor.PBox.Resources.Change_speed_Limit) >= 0 ? LogSeverity.Log_Info : LogSeverity.Log_Debug));
            if (indata.IndexOf(Norvetor.PBox.Resources.Change_type) >= 0)
            {
                try
                {
                    // The payload after the start marker must name a DeviceType member. Any parse
                    // failure falls back to DeviceType.None.
                    ProxyClass.GetDeviceInformation().DeviceType = (DeviceType)Enum.Parse(typeof(DeviceType), indata.Substring(indata.IndexOf(Norvetor.PBox.Resources.Package_start) + 2));
                }
                catch
                {
                    ProxyClass.GetDeviceInformation().DeviceType = DeviceType.None;
                }
            }
            else if (indata.IndexOf(Norvetor.PBox.Resources.Change_speed) >= 0)
            {
                // Under this marker, the payload after the start marker is stored as the device
                // firmware.
                ProxyClass.GetDeviceInformation().DeviceFirmware = indata.Substring(indata.IndexOf(Norvetor.PBox.Resources.Package_start) + 2);
            }
        }

        /// <summary>
        /// Drains the shared queue by dequeuing until it is empty, and throws the commands away.
        /// </summary>
        private void ClearWriteQueue()
        {
            string command;
            while (SerialWrites.TryDequeue(out command))
            {
            }
        }

        private void WriteToDevice(object sender, ElapsedEventArgs e)
        {
            // Commands are never kept for a later connection, because the queue is emptied on
            // every tick while the port is closed.
            if (IsConnected() == false)
            {
                ClearWriteQueue();
                return;
            }
            try
            {
                // Mono never raises DataReceived, so the write timer hands it the waiting bytes.
                if (RunsOnMono && theSerialPort.BytesToRead > 0)
                {
                    // The lock on receivedData keeps this call from overlapping another use of the
                    // buffer that takes the same lock.
                    lock (receivedData) DataReceivedHandler(theSerialPort, null);
                }
                string command = "";
                if (SerialWrites.TryDequeue(out command) == true)
                {
                    if (AppProperties.Debugging == true)
                    {
                        ProxyClass.GetLogger().LogMessage("Serial:" + command, LogSeverity.Log_Debug);
                    }
                    // Takes the same lock as SendDataImmediately, so a queued command and an
                    // immediate one are never written at the same time.
                    lock (theSerialPort)
                    {
                        theSerialPort.Write(command);
                        theSerialPort.BaseStream.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                ProxyClass.GetLogger().LogMessage("Error while writing to serial" + ex.Message, LogSeverity.Log_Error);
            }
        }

        /// <summary>
        /// Runs every 2 seconds and does nothing while a port is open. The port's index in the list
        /// picks which worker probes it.
        /// </summary>
        private void SearchDevice(object sender, ElapsedEventArgs e)
        {
            if (IsConnected())
            {
                return;
            }
            string[] portList = SerialPort.GetPortNames();
            for (int j = 0; j < portList.Length; j++)
            {
                // If the search target is the Disconnect entry, every port is probed. Otherwise
                // only the port whose name matches exactly is probed.
                if (searchOnPort.CompareTo(Norvetor.PBox.Resources.Disconnect) == 0)
                {
                    SpawnBackgroundWorker(j, portList[j]);
                }
                else if (portList[j].CompareTo(searchOnPort) == 0)
                {
                    SpawnBackgroundWorker(j, portList[j]);
                }
            }
        }

        /// <summary>
        /// Probes one port on a worker thread, using a separate SerialPort so a reply never reaches
        /// the shared buffer. ReadLine waits up to 1500 ms for the reply line.
        /// </summary>
        private void FindDeviceOnPort(object sender, DoWorkEventArgs e)
        {
            var worker = (BackgroundWorker)sender;
            SerialPort port = new SerialPort();
            InitPort(ref port, (string)e.Argument, true);
            if (AppProperties.Debugging == true)
            {
                ProxyClass.GetLogger().LogMessage(Norvetor.PBox.Resources.Starting_search_on_port + port.PortName, LogSeverity.Log_Debug);
            }
            try
            {
                port.Open();
                // If the port is not open after the first Open, it is closed, the worker waits one
                // second, and Open is tried once more.
                if (port.IsOpen == false)
                {
                    Console.WriteLine("Second try to open Serial");
                    port.Close();
                    System.Threading.Thread.Sleep(1000);
                    port.Open();
                }
                port.ReadTimeout = 1500;
                if (AppProperties.Debugging == true)
                {
                    ProxyClass.GetLogger().LogMessage(Norvetor.PBox.Resources.Request_info + port.PortName, LogSeverity.Log_Debug);
                }
                port.Write(Norvetor.PBox.Resources.Device_header);
                string reply = port.ReadLine();
                if (AppProperties.Debugging == true)
                {
                    ProxyClass.GetLogger().LogMessage(Norvetor.PBox.Resources.Response_info + port.PortName, LogSeverity.Log_Debug);
                    ProxyClass.GetLogger().LogMessage(reply, LogSeverity.Log_Info);
                }
                // A reply is accepted if it has both the protocol id and the speed-limit marker,
                // or if it has the OK response.
                if ((
                    (reply.Contains(Norvetor.PBox.Resources.Protocol_Id) == true) &&
                    (reply.Contains(Resources.Change_speed_Limit) == true)
                    ) ||
                    (reply.Contains(Norvetor.PBox.Resources.Response_Ok) == true)
                   )
                {
                    if (AppProperties.Debugging == true)
                    {
                        ProxyClass.GetLogger().LogMessage(Norvetor.PBox.Resources.Found_device + port.PortName, LogSeverity.Log_Debug);
                    }
                    // The probe port is closed before Connect opens the same port name on the
                    // shared instance.
                    port.Close();
                    Connect(port.PortName);
                    worker.CancelAsync();
                    port.Dispose();
                    port = null;
                }
                else
                {
                    if (AppProperties.Debugging == true)
                    {
                        ProxyClass.GetLogger().LogMessage("Port is closed.", LogSeverity.Log_Debug);
                    }
                    port.Close();
                    port.Dispose();
                    port = null;
                }
            }
            catch (TimeoutException)
            {
                if (AppProperties.Debugging == true)
                {
                    ProxyClass.GetLogger().LogMessage(Norvetor.PBox.Resources.Timeout_on_port + port.PortName, LogSeverity.Log_Debug);
                }
                port.Close();
                port.Dispose();
                port = null;
            }
            catch (System.Threading.ThreadAbortException) { }
            catch (Exception)
            {
                if (AppProperties.Debugging == true)
                {
                    ProxyClass.GetLogger().LogMessage("Nu a mers de pe portu " + port.PortName, LogSeverity.Log_Debug);
                }
                port.Close();
                port.Dispose();
                port = null;
            }
        }

        /// <summary>
        /// Busy workers are skipped, so a probe that is still waiting for its reply is never
        /// restarted by the next search tick. After Cleanup the worker array entries are null, so
        /// nothing starts.
        /// </summary>
        private void  SpawnBackgroundWorker(int i, string port)
        {
            if (findDeviceThreads == null)
            {
                return;
            }
            if (findDeviceThreads[i] != null)
            {
                if (findDeviceThreads[i].IsBusy == false)
                {
                    findDeviceThreads[i].WorkerSupportsCancellation = true;
                    findDeviceThreads[i].RunWorkerAsync(port);
                }
            }
        }
    }
}
