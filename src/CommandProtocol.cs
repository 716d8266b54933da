/*
 * Builds command lines for the device as prefix, command name, tab, value and CR LF, keeping the
 * reply flag.
 */
namespace Norvetor.PBox
{
	public class CommandProtocol
	{
		private string prefix;
		private string terminator;
		private string separator;
		public DeviceCommand Pulse;

		public CommandProtocol()
		{
			prefix = "<\t";
			terminator = "\r\n";
			separator = "\t";
			Pulse = new DeviceCommand("Pulse", false);
		}

		public string GetPrefix()
		{
			return prefix;
		}

		public string GetTerminator()
		{
			return terminator;
		}

		public DeviceCommand AssembleCommand(DeviceCommand cmd, string value)
		{
			DeviceCommand dc = new DeviceCommand();
			// For Pulse with "5" this gives "<\tPulse\t5\r\n"; cmd itself is left unchanged.
			dc.SetCommand(prefix + cmd.GetCommand() + separator + value + terminator);
			dc.SetReply(cmd.HasReply());
			return dc;
		}
	}
}
