using System;
using System.IO;
using Xunit;

namespace Start_GamingAPP
{
    public class Class_INI_Tests
    {
        /// <summary>
        /// Two starts' log lines, written as App writes them, stand in order in a folder that
        /// did not exist.
        /// </summary>
        [Fact]
        public void StartLogKeepsEveryLineOfEveryStart()
        {
            string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string LogFile = Path.Combine(Folder, "PELRAVEL", "GamingApp", "GamingApp.txt");
            string[] Start = { "---   SGaming start   ---", "   ", "start Normal Mode", "---   SGaming End   ---", "   " };
            try
            {
                for (int Run = 0; Run < 2; Run++)
                {
                    Class_INI class_ini = new Class_INI(LogFile);
                    foreach (string Line in Start)
                        class_ini.IniWriteValue("Log", "string", Line);
                }

                string[] Expected = new string[Start.Length * 2];
                Start.CopyTo(Expected, 0);
                Start.CopyTo(Expected, Start.Length);
                Assert.Equal(Expected, File.ReadAllLines(LogFile));
            }
            finally
            {
                if (Directory.Exists(Folder))
                    Directory.Delete(Folder, true);
            }
        }

        /// <summary>
        /// A log path that cannot be written does not stop the start.
        /// </summary>
        [Fact]
        public void UnwritablePathDoesNotThrow()
        {
            string Blocker = Path.GetTempFileName();
            try
            {
                // A file stands where the log's folder should be.
                new Class_INI(Path.Combine(Blocker, "GamingApp.txt")).IniWriteValue("Log", "string", "---   SGaming start   ---");
                Assert.True(File.Exists(Blocker));
            }
            finally
            {
                File.Delete(Blocker);
            }
        }
    }
}
