using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Norvetor.PBox.Tests
{
    public class StartTests
    {
        private static int MainWindows()
        {
            var windows = Process.Start(new ProcessStartInfo("xwininfo", "-root -tree") { UseShellExecute = false, RedirectStandardOutput = true });
            return Regex.Matches(windows.StandardOutput.ReadToEnd(), "\"PBox\": \\(").Count;
        }

        [Fact]
        public void Start_OpensMainWindow()
        {
            int before = MainWindows();
            var program = Process.Start(new ProcessStartInfo("mono", Path.Combine(UI.Root, "src/bin/Debug/net48/PBox.exe")) { UseShellExecute = false });
            try
            {
                Assert.True(UI.WaitFor(() => MainWindows() > before, 60));
                Assert.False(program.HasExited);
            }
            finally
            {
                program.Kill();
            }
        }
    }
}
