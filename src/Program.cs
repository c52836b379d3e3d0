/*
 * Refuses to start while the game or its launcher is running, then runs the main form.
 */
using System;
using System.Windows.Forms;

namespace GliderTell
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            CheckGame();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }

        /// <summary>
        /// Exits before any window is created if either executable is found; a failed snapshot
        /// throws out of Main instead.
        /// </summary>
        private static void CheckGame()
        {
            ProcessHelper Helper = new ProcessHelper();
            Helper.Load();

            if (Helper.GetCountByEXE("wow.exe") > 0 || Helper.GetCountByEXE("Launcher.exe") > 0)
            {
                MessageBox.Show(null, "Stop all copies of the game before running GliderTell.", "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                Environment.Exit(0);
            }
        }
    }
}
