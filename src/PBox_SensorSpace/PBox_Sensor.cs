/*
 * Keeps one shared sensor object that sends pulse commands through a DataSource and validates
 * incoming sentences by an XOR checksum. GetInstance creates it lazily, and the constructor opens
 * a SerialCommunication on the main form's selected port. Cleanup releases the source and clears
 * the shared instance, so a later GetInstance builds a fresh one. ProcessTicket, IsValid and
 * GetChecksum form the validation chain. SendCommandLinePulse swaps in a source bound to a given
 * port, polls for a connection and sends a single pulse.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;

using Norvetor.PBox;
using Norvetor.PBox.DataSourceSpace;
using Norvetor.PBox.SerialCommunicationSpace;
using Norvetor.PBox.LoggerSpace;

namespace Norvetor.PBox.PBox_SensorSpace
{
    public class PBox_Sensor
    {
        private static object syncLock = new object();
        private static PBox_Sensor theInstance;
        private DataSource theSource;
        private CommandProtocol theProtocol;
        
        public static PBox_Sensor GetInstance()
        {
            // The outer check avoids locking once the instance exists; the inner check stops two
            // threads that both passed the outer check from each constructing one.
            if (theInstance == null)
            {
                lock (syncLock)
                {

                    if (theInstance == null)
                    {
                        theInstance = new PBox_Sensor();
                    }
                };
            }

            return theInstance;
        }
        
        /// <summary>
        /// Needs the main form to be set in ProxyClass, since its selected port is read during
        /// construction.
        /// </summary>
        private PBox_Sensor()
        {
            theProtocol = new CommandProtocol();
            theSource = new SerialCommunication();
            theSource.Init(ProxyClass.GetMainForm().GetSelectedPort());
        }

        public void Cleanup()
        {
            if (theSource != null)
            {
                theSource.Cleanup();
            }
            theSource = null;
            // Clearing the instance makes the next GetInstance rerun the constructor and read the
            // currently selected port again.
            theInstance = null;
        }

        public bool ProcessTicket(string ticket)
        {
            // A sentence failing the checksum is logged at debug level and rejected before any
            // field scanning.
            if (!IsValid(ticket))
            {
                ProxyClass.GetLogger().LogMessage(String.Format("Message == {0} !", ticket), LogSeverity.Log_Debug);
                return false;
            }

            // fieldIndex counts the commas seen so far, so field N starts just after the Nth
            // comma; the last handled field ends at '*' instead of a comma.
            int fieldIndex = 0;
            if (ticket.IndexOf("$GPAAM") > -1)
            {
                for (int i = 0; i < ticket.Length; i++)
                {
                    if (ticket[i] != ',')
                    {
                        continue;
                    }
                    fieldIndex++;
                    if (fieldIndex == 2 || fieldIndex == 6 || fieldIndex == 10 || fieldIndex == 14)
                    {
                        ticket.Substring(i + 1, ticket.IndexOf(',', i + 1) - i - 1).Replace("4150", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                    }
                    else if (fieldIndex == 17)
                    {
                        ticket.Substring(i + 1, ticket.IndexOf('*', i + 1) - i - 1).Replace("4150", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                    }
                }
            }
            else if (ticket.IndexOf("$PBOX") > -1)
            {
                for (int i = 0; i < ticket.Length; i++)
                {
                    if (ticket[i] != ',')
                    {
                        continue;
                    }
                    fieldIndex++;
                    if (fieldIndex == 2 || fieldIndex == 4)
                    {
                        ticket.Substring(i + 1, ticket.IndexOf(',', i + 1) - i - 1).Replace("4150", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                    }
                    else if (fieldIndex == 6)
                    {
                        ticket.Substring(i + 1, ticket.IndexOf('*') - i - 1).Replace("4150", NumberFormatInfo.CurrentInfo.NumberDecimalSeparator);
                    }
                }
            }
            // Any sentence that passes the checksum returns true, whatever its prefix.
            return true;
        }

        public static string GetChecksum(string sentence)
        {
            // XORs every character after '$' up to '*' and prints the result as two uppercase hex
            // digits, e.g. "$AB*" gives 0x41 ^ 0x42 = 0x03, so "03"; without '*' only the first
            // character counts.
            int checksum = Convert.ToByte(sentence[sentence.IndexOf('$') + 1]);
            int start = sentence.IndexOf('$') + 2;
            for (int i = start; i < sentence.IndexOf('*'); i++)
            {
                checksum = checksum ^ Convert.ToByte(sentence[i]);
            }
            return checksum.ToString("X2");
        }

        public static bool IsValid(string sentence)
        {
            // Takes the text between '*' and the final character, which is excluded: for
            // "$AB*03\r" (length 7) start is 4, end is 6, giving "03".
            int start = sentence.IndexOf("*") + 1;

            int end = sentence.Length - 1;

            // The comparison is case-sensitive, so the transmitted checksum must use uppercase hex
            // like GetChecksum.
            if (sentence.Substring(start, end - start).Equals(GetChecksum(sentence)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void StartPulse(int duration)
        {
            if (AppProperties.Debugging) ProxyClass.GetLogger().LogMessage("Starting pulse...", LogSeverity.Log_Debug);

            // Needs a live source, so after Cleanup a new instance must be fetched first.
            theSource.SendData(theProtocol.AssembleCommand(theProtocol.Pulse, duration.ToString()));
        }

        public void CloseConnection()
        {
            if (theSource != null)
            {
                theSource.CloseConnection();
            }
        }

        public string GetConnectionPortName()
        {
            if (theSource != null)
            {
                return theSource.GetConnectionPortName();
            }
            return String.Empty;
        }

        public string[] GetPortNames()
        {
            // Unlike its neighbours, this has no null check on the source.
            return theSource.GetPortNames();
        }

        public void SendCommandLinePulse(string comPort, int duration)
        {
            if (theSource != null)
            {
                theSource.Cleanup();
            }
            // The replacement source is bound with SetManualSearchOnPort rather than Init.
            theSource = new SerialCommunication();
            theSource.SetManualSearchOnPort(comPort);

            // Allows 11 connection checks one second apart: the count goes from 10 down, and the
            // failure at 0 drops it to -1.
            int retryConnection = 10;
            while (retryConnection >= 0)
            {
                if (theSource.IsConnected())
                {
                    Thread.Sleep(2000);
                    StartPulse(duration);
                    // Blocks the calling thread for duration milliseconds after the pulse starts.
                    Thread.Sleep(duration);
                    // Any negative value ends the loop after the single pulse.
                    retryConnection = -10;
                }
                else
                {
                    Thread.Sleep(1000);
                    retryConnection--;
                    if (retryConnection < 0)
                    {
                        ProxyClass.GetLogger().LogMessage(String.Format("Could not connect to {0}", comPort), LogSeverity.Log_Error);
                        // Application.Exit is called once the retries run out, and the loop then
                        // ends because the count is negative.
                        Application.Exit();
                    }
                }
            }
        }
    }
}
