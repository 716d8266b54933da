/*
 * Holds constant serial-port settings that form the common 8N1 frame: 8 data bits, no parity and
 * one stop bit, with no handshaking and DTR off.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using Ionic.Crc;

namespace Norvetor.PBox.SerialCommunicationSpace
{
    public static class SerialProperties
    {
        /// <summary>
        /// With one start bit, 8 data bits and one stop bit, each byte takes 10 bits, so 38400 baud
        /// carries at most about 3840 bytes per second.
        /// </summary>
        public const Int32 SerialBaudRate = 38400;
        public const Parity SerialParity = Parity.None;
        public const StopBits SerialStopBits = StopBits.One;
        public const Int32 SerialDataBits = 8;
        public const Handshake SerialHandShake = Handshake.None;
        public const string AutoDetectName = "AutoDetect";
        public const bool DtrEnable = false;
    }
}
