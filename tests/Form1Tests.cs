/*
 * Drives Form1 windows in xUnit tests, each inside a fresh temporary folder that is made the
 * current directory. A test writes the input files it needs there, sets the check boxes and
 * presses buttons. Message boxes are answered by a WinForms timer that sets DialogResult on any
 * other open form and counts it in Boxes. Uploads go through WebRequest.DefaultWebProxy to a local
 * IncidentServer run under mono, which stores each body as Server/<ID>.txt. StartServer must run
 * before any successful Upload, and Dispose stops the server, leaves the folder and deletes it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace GliderTell.Tests
{
    // Each test runs Form1 in a folder of its own, as the program runs in the bot's folder.
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// The add-on test creates this key under HKLM with InstallPath set and deletes the whole
        /// tree afterwards, so its second upload finds no game path.
        /// </summary>
        private const string GameKey = @"Software\Blizzard Entertainment\World of Warcraft";

        private readonly string OldDir = Directory.GetCurrentDirectory();
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so each test instance gets a folder
        /// name of its own.
        /// </summary>
        private readonly string Dir = Path.Combine(Path.GetTempPath(), "GliderTell.Tests." + Guid.NewGuid().ToString("N"));
        private Process Server;
        /// <summary>
        /// Counts every box answered by any Answer timer of this test instance; tests assert it to
        /// prove exactly how many boxes opened.
        /// </summary>
        private int Boxes;

        public Form1Tests()
        {
            Directory.CreateDirectory(Dir);
            Directory.SetCurrentDirectory(Dir);
        }

        public void Dispose()
        {
            // Server is null unless StartServer ran; waiting for exit makes sure the process has
            // ended before the folder it writes to is deleted.
            if (Server != null) { Server.Kill(); Server.WaitForExit(); }
            // Leaves Dir before deleting it recursively.
            Directory.SetCurrentDirectory(OldDir);
            Directory.Delete(Dir, true);
        }

        [Fact]
        public void MainWindowNamesTheLastProfileOrAPlaceholder()
        {
            // The fresh folder has no Glider.config.xml, so the placeholder is expected; once
            // LastProfile is set, only its file name is expected, "Profiles/Mine.xml" giving
            // "Mine.xml".
            Assert.Equal("Include last profile: (could not find last profile!)", Find<CheckBox>(new Form1(), "IncludeProfile").Text);

            File.WriteAllText("Glider.config.xml", "<GliderConfig><LastProfile>Profiles/Mine.xml</LastProfile></GliderConfig>");
            Assert.Equal("Include last profile: Mine.xml", Find<CheckBox>(new Form1(), "IncludeProfile").Text);
        }

        [Fact]
        public void ChatLogStaysCheckedOnlyWhenTheUserSaysYes()
        {
            Form1 Form = Open();
            CheckBox Chat = Find<CheckBox>(Form, "IncludeChat");

            // Checking the box is expected to ask first: No must uncheck it again, Yes must keep
            // it, and Boxes equal to 2 shows one question each time.
            using (Answer(DialogResult.No)) { Chat.Checked = true; }
            Assert.False(Chat.Checked);
            using (Answer(DialogResult.Yes)) { Chat.Checked = true; }
            Assert.True(Chat.Checked);
            Assert.Equal(2, Boxes);
        }

        [Fact]
        public void EmptySelectionIsToldAndStartsNoUpload()
        {
            Form1 Form = OpenWith();

            // With all five boxes unchecked, FireIt is expected to show one box and neither start
            // the progress bar nor hide the button.
            using (Answer(DialogResult.OK)) { Find<Button>(Form, "FireIt").PerformClick(); }

            Assert.Equal(1, Boxes);
            Assert.False(Find<ProgressBar>(Form, "UploadProgress").Visible);
            Assert.True(Find<Button>(Form, "FireIt").Visible);
        }

        [Fact]
        public void UploadSendsTheCheckedFilesAndShowsTheIncidentId()
        {
            File.WriteAllText("Glider.config.xml", "<GliderConfig><LastProfile>Profiles/Mine.xml</LastProfile></GliderConfig>");
            Directory.CreateDirectory("Profiles");
            File.WriteAllText("Profiles/Mine.xml", "<Profile>mine</Profile>");
            File.WriteAllText("Glider.log", "started");
            StartServer();

            string ID = Upload(OpenWith("IncludeConfig", "IncludeProfile", "IncludeGliderLogs", "IncludeCombatLog"));

            // Seven sections in this order, each a "----- " header, the content and a blank line;
            // a missing file reads "(no such file)". The unchecked chat log adds no section.
            string Report = "----- Glider.config.xml\r\n" + File.ReadAllText("Glider.config.xml") + "\r\n\r\n"
                + "----- Keys.xml\r\n(no such file)\r\n\r\n"
                + "----- Debuffs.xml\r\n(no such file)\r\n\r\n"
                + "----- Profiles/Mine.xml\r\n<Profile>mine</Profile>\r\n\r\n"
                + "----- Glider.log\r\nstarted\r\n\r\n"
                + "----- Glider.LastRun.log\r\n(no such file)\r\n\r\n"
                + "----- Combat.log\r\n(no such file)\r\n\r\n";
            Assert.Equal(Report, File.ReadAllText(Path.Combine("Server", ID + ".txt")));
            // The same report is expected both on the server and in the program's own Incidents
            // folder under the returned ID.
            Assert.Equal(Report, File.ReadAllText(Path.Combine("Incidents", ID + ".txt")));
        }

        [Fact]
        public void FailedUploadIsTold()
        {
            // Nothing listens at the proxy's port.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + FreePort());

            // The port was free a moment ago, so connecting to the proxy is expected to fail and
            // the form to show this text.
            Assert.Equal("Exception during upload.", Press(Open()));
        }

        [Fact]
        public void AddOnListSkipsTheGamesOwnAndTellsAMissingGamePath()
        {
            Directory.CreateDirectory("Game/Interface/AddOns/MyAddon");
            Directory.CreateDirectory("Game/Interface/AddOns/Blizzard_Foo");
            StartServer();

            // Dir is absolute, so InstallPath is too; the Blizzard_ folder is expected to be left
            // out of the list.
            Registry.LocalMachine.CreateSubKey(GameKey).SetValue("InstallPath", Path.Combine(Dir, "Game"));
            string ID;
            try
            {
                ID = Upload(OpenWith("IncludeAddons"));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(GameKey);
            }
            Assert.Equal("----- AddOn: MyAddon\r\n\r\n", File.ReadAllText(Path.Combine("Incidents", ID + ".txt")));

            ID = Upload(OpenWith("IncludeAddons"));
            Assert.Equal("----- Could not get addon data, unable to find game path from registry (!?)\r\n\r\n", File.ReadAllText(Path.Combine("Incidents", ID + ".txt")));
        }

        // Opens Form1 with only the given boxes checked (the chat log box stays unchecked).
        private static Form1 OpenWith(params string[] Checked)
        {
            Form1 Form = Open();
            foreach (string Name in new[] { "IncludeConfig", "IncludeProfile", "IncludeGliderLogs", "IncludeCombatLog", "IncludeAddons" })
            {
                // Each of the five boxes is set explicitly, so one checked by default ends
                // unchecked unless it is named.
                Find<CheckBox>(Form, Name).Checked = Array.IndexOf(Checked, Name) >= 0;
            }
            return Form;
        }

        private static Form1 Open()
        {
            Form1 Form = new Form1();
            // Showing the form is needed for the Visible checks, since a child control reads as
            // not visible while its form is hidden.
            Form.Show();
            return Form;
        }

        private static T Find<T>(Form Form, string Name) where T : Control
        {
            // Searches nested controls too; no match throws on [0], and a control of another type
            // fails the cast.
            return (T)Form.Controls.Find(Name, true)[0];
        }

        // Answers every message box that opens while the result is not disposed.
        private System.Windows.Forms.Timer Answer(DialogResult Result)
        {
            // A WinForms timer ticks only while messages are pumped, such as inside a modal box's
            // own loop or Application.DoEvents, so it can answer a box that blocks PerformClick.
            System.Windows.Forms.Timer Timer = new System.Windows.Forms.Timer { Interval = 50 };
            Timer.Tick += delegate
            {
                // Copied first because answering a box closes it and changes OpenForms; the None
                // check keeps a box from being counted twice before it closes.
                foreach (Form Open in new System.Collections.ArrayList(Application.OpenForms))
                {
                    if (!(Open is Form1) && Open.DialogResult == DialogResult.None)
                    {
                        Open.DialogResult = Result;
                        Boxes++;
                    }
                }
            };
            Timer.Start();
            return Timer;
        }

        // Presses Upload and pumps messages, so timer1 ticks, until the form shows the result; the
        // box that tells it is answered. Returns what LabelDone says.
        private string Press(Form1 Form)
        {
            using (Answer(DialogResult.OK))
            {
                Find<Button>(Form, "FireIt").PerformClick();
                // Gives up after 30 seconds and then returns whatever LabelDone holds; the short
                // sleep keeps the loop from spinning.
                DateTime Until = DateTime.Now.AddSeconds(30);
                while (!Find<Label>(Form, "LabelDone").Visible && DateTime.Now < Until)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }
            return Find<Label>(Form, "LabelDone").Text;
        }

        // Uploads through the form and returns the incident ID it shows.
        private string Upload(Form1 Form)
        {
            string Done = Press(Form);
            Assert.StartsWith("Upload complete, incident id: ", Done);
            // For example "Upload complete, incident id: 3" gives "3".
            return Done.Substring("Upload complete, incident id: ".Length);
        }

        // Starts the incident server stand-in from stubs/ and sends the uploads to it as a proxy.
        private void StartServer()
        {
            int Port = FreePort();
            // Four levels up from the test output folder; both paths are quoted in case they hold
            // spaces.
            string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/IncidentServer.exe");
            Server = Process.Start(new ProcessStartInfo("mono", "\"" + Exe + "\" " + Port + " \"" + Path.Combine(Dir, "Server") + "\"") { UseShellExecute = false });
            // This is process-wide state; the assembly-wide DisableTestParallelization keeps tests
            // from racing on it and on the current directory.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + Port);

            DateTime Until = DateTime.Now.AddSeconds(30);
            while (true)
            {
                try
                {
                    // Refused until the server listens; retries every 100 ms and rethrows the last
                    // SocketException after 30 seconds.
                    new TcpClient("127.0.0.1", Port).Close();
                    return;
                }
                catch (SocketException)
                {
                    if (DateTime.Now > Until) { throw; }
                    Thread.Sleep(100);
                }
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the system choose; once the listener stops, the port is free again,
            // though another process could take it first.
            TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);
            Listener.Start();
            int Port = ((IPEndPoint)Listener.LocalEndpoint).Port;
            Listener.Stop();
            return Port;
        }
    }
}
