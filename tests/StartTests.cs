using System.Diagnostics;
using System.IO;
using Xunit;

namespace Norvetor.PBox.Tests
{
    public class StartTests
    {
        [Fact]
        public void Start_OpensMainWindow()
        {
            var program = Process.Start(new ProcessStartInfo("mono", Path.Combine(UI.Root, "src/bin/Debug/net48/PBox.exe")) { UseShellExecute = false });
            try
            {
                Assert.True(UI.WaitFor(() =>
                {
                    var windows = Process.Start(new ProcessStartInfo("xwininfo", "-root -tree") { UseShellExecute = false, RedirectStandardOutput = true });
                    return windows.StandardOutput.ReadToEnd().Contains("\"PBox\": (");
                }, 60));
                Assert.False(program.HasExited);
            }
            finally
            {
                program.Kill();
            }
        }
    }
}
