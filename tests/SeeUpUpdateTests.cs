/*
 * Starts the built SeeUpUpdate.exe under mono as a separate process and judges it by whether and
 * how it exits: with an argument it must still be running after five seconds, while with none or
 * an empty one it must end with code 0 within twenty seconds.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace SeeUp.Tests
{
    public class SeeUpUpdateTests
    {
        private static Process StartSeeUpUpdate(string arguments)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SeeUpUpdate.exe");
            // The path is quoted so a base directory with spaces stays one argument; callers put
            // their own leading space before arguments.
            return Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"" + arguments) { UseShellExecute = false });
        }

        [Fact]
        public void WithAnArgumentTheWindowKeepsRunning()
        {
            using (Process process = StartSeeUpUpdate(" update"))
            {
                try
                {
                    Assert.False(process.WaitForExit(5000), "SeeUpUpdate ended with code " + (process.HasExited ? process.ExitCode : 0));
                }
                finally
                {
                    // Kills the still-running window so the test leaves no process behind, even
                    // when the assertion failed.
                    if (!process.HasExited) process.Kill();
                }
            }
        }

        [Theory]
        [InlineData("")]
        [InlineData(" \"\"")]
        public void WithoutAnArgumentItEndsAtOnce(string arguments)
        {
            using (Process process = StartSeeUpUpdate(arguments))
            {
                Assert.True(process.WaitForExit(20000));
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
