/*
 * Starts the built PBox.exe under mono as a separate process and counts X windows by exact title
 * through xwininfo. Counts taken before the start are the baseline, so windows that were already
 * open don't count. Each test kills the process in finally so it never outlives the test.
 */
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Norvetor.PBox.Tests
{
    public class StartTests : IClassFixture<DeviceStandIn>
    {
        private static int Windows(string title)
        {
            var windows = Process.Start(new ProcessStartInfo("xwininfo", "-root -tree") { UseShellExecute = false, RedirectStandardOutput = true });
            // In xwininfo -root -tree output, each title is quoted and followed by ": (", so this
            // pattern counts only windows whose title is exactly the given one.
            return Regex.Matches(windows.StandardOutput.ReadToEnd(), "\"" + title + "\": \\(").Count;
        }

        private static Process StartProgram(string arguments = "")
        {
            // The arguments are appended straight after the path, so each one must begin with a
            // space.
            return Process.Start(new ProcessStartInfo("mono", Path.Combine(UI.Root, "src/bin/Debug/net48/PBox.exe") + arguments) { UseShellExecute = false });
        }

        [Fact]
        public void Start_OpensMainWindow()
        {
            int before = Windows("PBox");
            var program = StartProgram();
            try
            {
                Assert.True(UI.WaitFor(() => Windows("PBox") > before, 60));
                Assert.False(program.HasExited);
            }
            finally
            {
                program.Kill();
            }
        }

        [Fact]
        public void PulseOnPortWithNoDevice_ExitsWhileUpdateDialogIsOpen()
        {
            int before = Windows("PBox update");
            // A pulse aimed at SilentPort should open the "PBox update" window, and the program
            // should still exit on its own within 60 seconds.
            var program = StartProgram(" /DEVICE " + DeviceStandIn.SilentPort + " /DURATION 100");
            try
            {
                Assert.True(UI.WaitFor(() => Windows("PBox update") > before, 60));
                Assert.True(program.WaitForExit(60000));
            }
            finally
            {
                // Kill is called only on a running process, because Process.Kill throws once the
                // process has exited.
                if (!program.HasExited) program.Kill();
            }
        }
    }
}
