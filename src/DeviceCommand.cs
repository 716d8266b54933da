/*
 * Pairs a command string with whether the device answers it; the empty constructor gives an empty
 * command and no reply.
 */
namespace Norvetor.PBox
{
	public class DeviceCommand
	{
		private string command;
		private bool reply;

		public DeviceCommand()
		{
			command = string.Empty;
		}

		public DeviceCommand(string cmd, bool reply)
		{
			command = cmd;
			this.reply = reply;
		}

		public string GetCommand()
		{
			return command;
		}

		public void SetCommand(string cmd)
		{
			command = cmd;
		}

		public bool HasReply()
		{
			return reply;
		}

		public void SetReply(bool st)
		{
			reply = st;
		}
	}
}
