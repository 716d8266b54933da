// Stand-in for avrdude, the tool that flashes the PBox's atmega328p. It takes the arguments that
// FirmwareUpdater gives, checks the Intel HEX file named by -U flash:w:"file":i record by record
// and reports how many bytes it would write to the part on -P; nothing is sent to the port.
using System;
using System.IO;

internal static class Program
{
    private static int Main(string[] args)
    {
        string port = "";
        string file = null;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "-P") port = args[i + 1];
            if (args[i] == "-U" && args[i + 1].StartsWith("flash:w:") && args[i + 1].EndsWith(":i"))
                file = args[i + 1].Substring(8, args[i + 1].Length - 10).Trim('"');
        }
        if (file == null || !File.Exists(file))
        {
            Console.Error.WriteLine("avrdude: cannot open the flash file " + file);
            return 1;
        }
        int bytes = 0;
        string[] lines = File.ReadAllLines(file);
        for (int n = 0; n < lines.Length; n++)
        {
            string line = lines[n].Trim();
            if (line.Length == 0) continue;
            byte[] record;
            try
            {
                if (line[0] != ':' || line.Length % 2 == 0) throw new FormatException();
                record = new byte[(line.Length - 1) / 2];
                for (int i = 0; i < record.Length; i++) record[i] = Convert.ToByte(line.Substring(1 + 2 * i, 2), 16);
            }
            catch (FormatException)
            {
                Console.Error.WriteLine("avrdude: " + file + ":" + (n + 1) + ": not an Intel HEX record");
                return 1;
            }
            int sum = 0;
            foreach (byte b in record) sum += b;
            if (record.Length < 5 || record[0] != record.Length - 5 || (sum & 0xFF) != 0)
            {
                Console.Error.WriteLine("avrdude: " + file + ":" + (n + 1) + ": bad record length or checksum");
                return 1;
            }
            if (record[3] == 0) bytes += record[0];
        }
        Console.WriteLine("avrdude: writing " + bytes + " bytes of flash to atmega328p on " + port);
        Console.WriteLine("avrdude: " + bytes + " bytes of flash written");
        return 0;
    }
}
