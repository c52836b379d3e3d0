/*
 * Checks that ProcessHelper's snapshot finds a child process started under a chosen executable
 * name, counted by name and by ID. The assembly attribute turns off parallel runs for the whole
 * test assembly, which Form1Tests needs because it changes the current directory and the default
 * proxy.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GliderTell.Tests
{
    public class ProcessHelperTests
    {
        // The start guard: a process named as Program.CheckGame looks for is counted and found.
        [Fact]
        public void LoadFindsARunningGameByNameAndId()
        {
            string Exe = Path.Combine(Path.GetTempPath(), "wow.exe");
            // A copy of sleep under this name makes the process name wow.exe; the argument 60
            // keeps it alive long enough.
            File.Copy("/bin/sleep", Exe, true);
            Process Game = Process.Start(Exe, "60");
            try
            {
                // Process.Start can return before the child has taken its new name.
                for (int Try = 0; Try < 500 && File.ReadAllText("/proc/" + Game.Id + "/comm") != "wow.exe\n"; Try++)
                {
                    Thread.Sleep(10);
                }
                ProcessHelper Helper = new ProcessHelper();
                // Load must run after the child is renamed, because the queries read the snapshot
                // taken here.
                Helper.Load();

                Assert.Equal(1, Helper.GetCountByEXE("wow.exe"));
                Assert.Equal(Game.Id, Helper.GetByEXE("wow.exe").ProcessID);
                Assert.Equal(1, Helper.GetCountByProcessID(Game.Id));
                Assert.Equal(0, Helper.GetCountByEXE("Launcher.exe"));
            }
            finally
            {
                // Killed and awaited before the copy is deleted, even when an assertion fails.
                Game.Kill();
                Game.WaitForExit();
                File.Delete(Exe);
            }
        }
    }
}
