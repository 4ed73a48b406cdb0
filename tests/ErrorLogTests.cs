/*
 * Checks ErrorLog against the real file system and call stack. The first test points TEMP at a
 * fresh folder, writes twice, and expects ErrorLog.txt there to hold only the second trace. The
 * second test expects CurrentMethodName to name the caller of the method that calls it.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using SmErrorLib;
using Xunit;

namespace SmErrorLib.Tests
{
    public class ErrorLogTests
    {
        [Fact]
        public void WriteToLogFileKeepsOnlyTheLatestTraceInTempErrorLog()
        {
            string oldTemp = Environment.GetEnvironmentVariable("TEMP");
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            // TEMP points at a unique empty folder, so earlier runs cannot affect the assertion.
            Environment.SetEnvironmentVariable("TEMP", folder);
            try
            {
                ErrorLog.WriteToLogFile(string.Empty, "first trace");
                ErrorLog.WriteToLogFile(string.Empty, "second trace");

                Assert.Equal("second trace", File.ReadAllText(Path.Combine(folder, "ErrorLog.txt")));
            }
            finally
            {
                // This runs in finally, so a failed assertion still restores TEMP before the
                // folder is deleted.
                Environment.SetEnvironmentVariable("TEMP", oldTemp);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void CurrentMethodNameNamesTheMethodThatCalledTheCatchingHelper()
        {
            // The expected string is class, "::", method, a comma, the module file name and a
            // trailing newline.
            Assert.Equal("ErrorLogTests::CurrentMethodNameNamesTheMethodThatCalledTheCatchingHelper,SmErrorLib.Tests.dll\n", CatchingHelper());
        }

        // Stands where CatchMessage(IOException) stands when it calls CurrentMethodName.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string CatchingHelper()
        {
            return ErrorLog.CurrentMethodName();
        }
    }
}
