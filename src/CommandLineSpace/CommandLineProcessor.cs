/*
 * Reads launch arguments and sends one pulse request to the device with the parsed device id and
 * duration. Arguments are matched in upper case by substring, so "/DEVICE" and "device" both
 * count. DEVICE and DURATION take the following argument as their value, DEBUG sets a global flag,
 * and a help request shows a message box and returns before anything is logged or sent.
 */
using System;
using System.Text;
using System.Globalization;

using System.Windows.Forms;

using Norvetor.PBox.LoggerSpace;

namespace Norvetor.PBox.CommandLineSpace
{
    public class CommandLineProcessor
    {
        private MainForm mainForm;

        public CommandLineProcessor(MainForm parent)
        {
            mainForm = parent;
        }

        public
        void ProcessCommandLine(string[] args)
        {
            string device = "DEVICE";
            string duration = "DURATION";
            string debug = "DEBUG";
            string deviceId = string.Empty;

            int length = 0;

            // Starts at index 1, so the first element of args is never examined.
            for (int i = 1; i < args.Length; i++)
            {
                // DEVICE is tested before DURATION, DEBUG and help, so an argument containing
                // several keywords is handled by the first match.
                if (args[i].ToUpper().IndexOf(device) >= 0)
                {
                    if (i + 1 < args.Length)
                    {
                        deviceId = args[i + 1];
                    }
                    // Skips the consumed value so it is not read as a keyword; with no value
                    // following, this simply ends the loop.
                    i++;
                }
                else if (args[i].ToUpper().IndexOf(duration) >= 0)
                {
                    if (i + 1 < args.Length)
                    {
                        // On a parse failure TryParse sets length to 0, e.g. "2000" gives 2000 but
                        // "abc" gives 0, overwriting any earlier DURATION.
                        Int32.TryParse(args[i + 1], NumberStyles.Number, CultureInfo.InvariantCulture, out length);
                    }
                    i++;
                }
                else if (args[i].ToUpper().IndexOf(debug) >= 0)
                {
                    AppProperties.Debugging = true;
                }
                else if (NeedsHelp(args[i].ToUpper()))
                {
                    PrintHelp();
                    return;
                }
            }

            ProxyClass.GetLogger().LogMessage(string.Format("Start CommandLine : DEVICE={0}, DURATION={1}", 
                                              deviceId, length), 
                                              LogSeverity.Log_Info);

            ProxyClass.GetDevice().SendCommandLinePulse(deviceId, length);
        }

        private bool NeedsHelp(string arg)
        {
            string help = "HELP";
            string info = "/";

            // Any leftover argument containing "/", such as "/X", also counts as a help request.
            return (arg.IndexOf(help) >= 0 || (arg.IndexOf(info) >= 0));
        }

        private void PrintHelp()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Launch DEVICE or EMULATOR\nCommonGUI as a process in the background.");
            sb.AppendLine("");
            sb.AppendLine("/DEBUG Launch emulator if device disconnected");
            sb.AppendLine("/DEVICE Send pulse to device DEVICE-ID\n/DURATION Send batch of pulses lasting DURATION-ms\n");
            sb.AppendLine("Exemples:\nPBox.exe /DEVICE PBOX#2 /DURATION 2000\nPBox.exe /DEVICE PBOX#2 /DURATION 200 /DEBUG TRUE");

            MessageBox.Show(sb.ToString(), "Pbox Help :", MessageBoxButtons.OK);
        }
    }
}
