/*
 * String constants for the device protocol and for log text. Two of them take a {0} placeholder
 * for the port name; the rest are fixed parts that are joined to other text.
 */
namespace Norvetor.PBox
{
    /// <summary>
    /// The device protocol and the texts that the serial link logs.
    /// </summary>
    public static class Resources
    {
        public const string Disconnect = "Disconnect";
        public const string Serial_Port_Name = "/DEV/TTY";
        /// <summary>
        /// string.Format(Port_Opened, "COM3") gives "Port COM3 opened."
        /// </summary>
        public const string Port_Opened = "Port {0} opened.";
        public const string Port_Error = "Error on port {0}: ";
        /// <summary>
        /// Port_Succes + "COM3" + Port_Succes_end gives "Port COM3 connected."
        /// </summary>
        public const string Port_Succes = "Port ";
        public const string Port_Succes_end = " connected.";
        public const string Device_header = "$PBOX";
        public const string Package_start = ":=";
        /// <summary>
        /// CR LF, which differs from Serial_NewLine's single LF.
        /// </summary>
        public const string Package_end = "\r\n";
        public const string Serial_NewLine = "\n";
        public const string Response_Ok = "$OK";
        public const string Protocol_Id = "PROTOCOL1";
        public const string Change_type = "TYPE";
        public const string Change_speed = "SPEED";
        public const string Change_speed_Limit = "LIMIT";
        public const string Received_data_error = "Error in received data: ";
        public const string Starting_search_on_port = "Starting search on port ";
        public const string Request_info = "Requesting information on port ";
        public const string Response_info = "Response on port ";
        public const string Found_device = "Found device on port ";
        public const string Timeout_on_port = "Timeout on port ";
    }
}
