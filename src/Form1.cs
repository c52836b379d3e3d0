/*
 * Collects the checked configuration files, logs and an add-on folder listing into one text
 * buffer. It posts that buffer to an incident service on a background thread and saves a local
 * copy named after the reply. FireIt_Click builds BigLog on the UI thread, then starts
 * UploadThread. That thread reports back only through the UploadPercent, IncidentID and ErrorText
 * fields, which timer1_Tick polls every 500 ms. ProcessHelper and ProcessEntry take a snapshot of
 * running processes by executable name for the startup check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Xml;
using System.Runtime.InteropServices;

namespace GliderTell
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Each upload is one POST to this address, and the whole response body is taken as the
        /// incident ID.
        /// </summary>
        private const string DEST_URL = "https://www.incidents.example/Incident.aspx";

        /// <summary>
        /// Worker running UploadThread; that thread sets it back to null when it finishes, and
        /// Form1_FormClosing reads it to decide whether to wait.
        /// </summary>
        private Thread BG;
        /// <summary>
        /// Upload payload in which each entry is a "----- " header line, then content, then a blank
        /// line. It is rebuilt on each click and read again by SaveFile for the local copy.
        /// </summary>
        private StringBuilder BigLog;
        /// <summary>
        /// Profile path as stored in the config, not stripped; it stays null if the config could
        /// not be read, and then the profile option adds nothing.
        /// </summary>
        private string LastProfileName;
        /// <summary>
        /// Written by the worker and copied to the progress bar on each tick.
        /// </summary>
        private int UploadPercent;
        /// <summary>
        /// Non-null signals success to timer1_Tick and also names the saved copy.
        /// </summary>
        private string IncidentID;
        /// <summary>
        /// Set once a result box has been shown so later ticks skip it; nothing clears it.
        /// </summary>
        private bool Popped;
        /// <summary>
        /// Message plus stack trace from the worker; non-null signals failure to the tick handler.
        /// </summary>
        private string ErrorText;

        // Constructor
        public Form1()
        {
            InitializeComponent();

            // Calling GetLastProfileName here also fills LastProfileName before any click can use
            // it.
            IncludeProfile.Text += GetLastProfileName();
        }

        // Return last profile name
        private string GetLastProfileName()
        {
            // File names here are relative to the process working directory, as are all files read
            // and written in this class.
            string BaseDir = ".\\";

            try
            {
                XmlDocument Doc = new XmlDocument();
                Doc.Load(BaseDir + "Glider.config.xml");
                // A missing file, bad XML or absent node all land in the catch. For an absent node
                // SelectSingleNode gives null, so InnerText throws before LastProfileName is
                // assigned.
                XmlNode LastProfileNode = Doc.SelectSingleNode("/GliderConfig/LastProfile");
                this.LastProfileName = LastProfileNode.InnerText;
                return (StripPath(this.LastProfileName));
            }
            catch (Exception)
            {
                // Caption text only; LastProfileName stays null.
                return "(could not find last profile!)";
            }
        }

        // Strip leading path and return filename only
        private string StripPath(string Filename)
        {
            // Splits on the host's separators: "Profiles/Mine.xml" gives "Mine.xml", and so does
            // "Profiles\Mine.xml" on Windows. A bare name is kept.
            return (Path.GetFileName(Filename));
        }

        #region Events

        // Bail.
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // You forgot to check that one box.
        private void FireIt_Click(object sender, EventArgs e)
        {
            // A fresh buffer per click, so a second upload never carries files from the first.
            BigLog = new StringBuilder();

            // A checked group adds its entries even for missing files, because AddFile always
            // writes a header.
            if (IncludeConfig.Checked) 
            {
                AddFile("Glider.config.xml");
                AddFile("Keys.xml");
                AddFile("Debuffs.xml");
            }
            // Opens the stored path, not the stripped name shown in the checkbox caption.
            if (IncludeProfile.Checked && LastProfileName != null) 
            { 
                AddFile(LastProfileName);
            }
            if (IncludeGliderLogs.Checked)
            {
                AddFile("Glider.log");
                AddFile("Glider.LastRun.log");
            }
            if (IncludeCombatLog.Checked) 
            {
                AddFile("Combat.log");
            }
            if (IncludeChat.Checked) { AddFile("Chat.log"); }
            // Adds add-on folder names only, never their contents.
            if (IncludeAddons.Checked) { GrabAddons(); }

            // Empty when no option appended anything: for example all boxes unchecked, or only the
            // profile box checked with no profile found.
            if (BigLog.Length == 0)
            {
                MessageBox.Show(this, "Please select at least one file to upload.", "GliderTell", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // Polling runs alongside the worker and keeps running after it ends. Hiding the button
            // leaves no way to start a second upload from this form.
            timer1.Enabled = true;
            BG = new Thread(new ThreadStart(UploadThread));
            BG.Start();

            UploadProgress.Visible = true;
            FireIt.Visible = false;
        }

        /// <summary>
        /// Appends one "----- AddOn: name" entry per subfolder of the game's Interface\AddOns
        /// folder. If the game path or that folder cannot be found, it appends a single explanatory
        /// entry instead.
        /// </summary>
        private void GrabAddons()
        {
            // Get local game path.
            string Path = GetGamePath();
            if (Path == null) { BigLog.Append("----- Could not get addon data, unable to find game path from registry (!?)\r\n\r\n"); return; }

            // Ensures a separator, so "D:\Game" becomes "D:\Game\Interface\AddOns".
            if (!Path.EndsWith("\\")) { Path += "\\"; }
            Path += @"Interface\AddOns"; 

            // Get directory.
            if (!System.IO.Directory.Exists(Path)) { BigLog.Append("----- Could not get addon data, no add-on folder at " + Path + "\r\n\r\n"); return; }
            // Only subfolders are listed; loose files in the folder are ignored.
            string[] AddonPaths = System.IO.Directory.GetDirectories(Path);

            // Build list of addon filenames
            string Filename;
            // Folders with the built-in prefix are dropped by a case-insensitive test; the rest
            // are appended in enumeration order.
            foreach (string AddonPath in AddonPaths)
            {
                // Keeps just the folder name, whichever separator the entry was joined with.
                Filename = System.IO.Path.GetFileName(AddonPath);

                // Skip blizzard built-in names
                if (Filename.ToLower().StartsWith("blizzard_")) { continue; }

                BigLog.Append("----- AddOn: " + Filename + "\r\n\r\n");
            }
        }

        /// <summary>
        /// Reads the install path value from the game's key under HKEY_LOCAL_MACHINE, returning
        /// null if the key or the value is absent.
        /// </summary>
        private string GetGamePath()
        {
            RegistryKey Key = Registry.LocalMachine;
            Key = Key.OpenSubKey(@"Software\Blizzard Entertainment\World of Warcraft");
            if (Key == null) { return null; }

            object Val = Key.GetValue("InstallPath");
            // The key is closed on both the found and the null-value paths.
            Key.Close();
            if (Val == null) { return null; }
            return Val.ToString();
        }

        // Add this file's contents to BigLog.
        private void AddFile(string Filename)
        {
            // The header goes first, so the entry appears even when the file is absent or the read
            // fails.
            BigLog.Append("----- " + Filename + "\r\n");

            if (System.IO.File.Exists(Filename))
            {
                try
                {
                    // Read contents and append.
                    String Contents = System.IO.File.ReadAllText(Filename);
                    BigLog.Append(Contents);
                }
                catch (Exception e)
                {
                    // A read error is recorded in the payload instead of stopping the upload.
                    BigLog.Append("* Exception: " + e.Message + e.StackTrace);
                }
            }
            else
            {
                BigLog.Append("(no such file)");
            }
            // Every outcome ends with a blank line separating it from the next entry.
            BigLog.Append("\r\n\r\n");
        }

        /// <summary>
        /// Runs on BG and never touches controls; it reaches the UI only through the fields it
        /// sets.
        /// </summary>
        private void UploadThread()
        {
            try
            {
                // An interrupt from Form1_FormClosing ends here silently, with no ErrorText set.
                UploadFile(BigLog.ToString());
            }
            catch (ThreadInterruptedException)
            {
                // Ignore
            }
            catch (Exception Exception)
            {
                // Shown by the next timer tick.
                ErrorText = Exception.Message + "\r\n" + Exception.StackTrace;
            }

            // Clearing this tells Form1_FormClosing there is nothing left to wait for.
            BG = null;
        }

        // Update the graphical status bar.
        private void timer1_Tick(object sender, EventArgs e)
        {
            UploadProgress.Value = UploadPercent;

            // The error is checked first, and whichever branch runs sets Popped, so one tick shows
            // at most one box.
            if (ErrorText != null && !Popped)
            {
                // Popped is set before the modal box because the timer keeps ticking while the box
                // is open; later ticks then skip this branch.
                Popped = true;
                LabelDone.Text = "Exception during upload.";
                MessageBox.Show(this, "Exception during upload: \r\n\r\n" + ErrorText, "GliderTell", MessageBoxButtons.OK, MessageBoxIcon.Error);
                LabelDone.Visible = true;
            }

            if (IncidentID != null && !Popped)
            {
                Popped = true;
                MessageBox.Show(this, "Upload complete!  Please note the following incident number to refer to this upload.\r\n\r\nIncident ID: " + IncidentID, "GliderTell Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
                LabelDone.Text = "Upload complete, incident id: " + IncidentID;
                LabelDone.Visible = true;
            }
        }

        // Don't leave the thread dangling.
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Interrupt only takes effect once the thread blocks or waits. Join can therefore hold
            // the close until the upload ends.
            // UploadThread can set BG to null at any moment, so work on a copy.
            Thread Worker = BG;
            if (Worker != null)
            {
                Worker.Interrupt();
                Worker.Join();
            }
        }

        /// <summary>
        /// Sends Contents as ASCII bytes in one request with a declared length. The body is written
        /// in 4096-byte pieces so the percentage can advance, then the full reply is read as the
        /// incident ID.
        /// </summary>
        private void UploadFile(string Contents)
        {
            byte[] Buffer = Encoding.ASCII.GetBytes(Contents);

            WebResponse Response;
            HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(DEST_URL);
            Request.Method = "POST";
            Request.Accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, application/pdf, text/xml, application/octet-stream";
            Request.UserAgent = "GliderTell/1.0";
            // Set before the request stream is opened; the bytes written must total exactly this.
            Request.ContentLength = Buffer.Length;

            // Upload in chunks of 4096 bytes
            int CountUp = 0;
            Stream Upload = Request.GetRequestStream();
            // An empty buffer would skip the loop, but FireIt_Click never starts an upload with
            // one.
            while (CountUp < Buffer.Length)
            {
                int Sending = Buffer.Length - CountUp;
                if (Sending > 4096) { Sending = 4096; }
                Upload.Write(Buffer, CountUp, Sending);
                // Counts the bytes written before this piece. For 10000 bytes the three writes
                // report 0, 40 and 81, and 100 is set only after the reply.
                this.UploadPercent = (int)(100.0 * ((double)CountUp / Buffer.Length));
                CountUp += Sending;
            }
            Upload.Close();

            string Answer;
            // The reply is read whole and untrimmed into the incident ID.
            using (Response = Request.GetResponse())
            using (StreamReader Reader = new StreamReader(Response.GetResponseStream()))
            {
                Answer = Reader.ReadToEnd();
            }

            // Set before SaveFile, which names the copy from it; a tick may report success before
            // the copy is written.
            this.IncidentID = Answer;
            SaveFile();
            this.UploadPercent = 100;
        }

        private void IncludeChat_CheckedChanged(object sender, EventArgs e)
        {
            if (IncludeChat.Checked)
            {
                DialogResult Result = MessageBox.Show(this, "This option will upload your last chat logs from Glider, which will include any whispers, guild chat, party chat, or other messages you received in-game.  Do not enable this option unless you are reporting an issue specific to how Glider is handling chat.\r\n\r\nAre you sure you want to include your chat log?", "GliderTell", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                // Unchecking re-raises this event, but the unchecked branch does nothing, so it
                // does not loop.
                if (Result != DialogResult.Yes) { IncludeChat.Checked = false; }
            }
        }
        #endregion

        /// <summary>
        /// Writes the uploaded payload to Incidents\&lt;id&gt;.txt under the working directory. It
        /// writes nothing if the resolved path falls outside that folder, and it ignores write
        /// errors.
        /// </summary>
        private void SaveFile()
        {
            // This runs outside the try, so a failure here reaches UploadThread. The tick then
            // shows it as an upload error, even though IncidentID is already set.
            if (!Directory.Exists("Incidents")) { Directory.CreateDirectory("Incidents"); }

            try
            {
                // The trailing separator stops a sibling folder such as "IncidentsX" from passing
                // the prefix test below.
                string IncidentDir = Path.GetFullPath("Incidents").TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // GetFullPath collapses ".." in the reply, so an ID of "..\x" resolves outside
                // IncidentDir and fails the check below.
                string Target = Path.GetFullPath(Path.Combine(IncidentDir, this.IncidentID + ".txt"));
                if (!Target.StartsWith(IncidentDir, StringComparison.OrdinalIgnoreCase)) { return; }
                File.WriteAllText(Target, BigLog.ToString());
            }
            catch (Exception)
            {
                // Ignore
            }
        }
    }


    /// <summary>
    /// Lists running processes through a Toolhelp snapshot. Load fills Processes, and until it runs
    /// the lookups return 0 or null.
    /// </summary>
    public class ProcessHelper
    {
        // Get toolhelp32 functions from kernel32.dll.
        [DllImport("kernel32", EntryPoint = "CloseHandle")]
        private static extern bool CloseHandle(IntPtr hObject);

        [DllImport("kernel32.dll", EntryPoint = "CreateToolhelp32Snapshot", SetLastError = true)]
        static extern IntPtr CreateToolhelp32Snapshot(uint dwFlags, uint th32ProcessID);

        [DllImport("KERNEL32.DLL")]
        private static extern int Process32First(IntPtr handle, ref PROCESSENTRY32 pe);

        [DllImport("KERNEL32.DLL")]
        private static extern int Process32Next(IntPtr handle, ref PROCESSENTRY32 pe);

        // TH32CS_SNAPPROCESS - take a snapshot of all running processes.
        private const int TH32CS_SNAPPROCESS = 0x2;

        // Structure used to pass and receive data from kernel32.dll.
        private struct PROCESSENTRY32
        {
            public uint dwSize;
            public uint cntUsage;
            public uint th32ProcessID;
            public IntPtr th32DefaultHeapID;
            public uint th32ModuleID;
            public uint cntThreads;
            public uint th32ParentProcessID;
            public Int32 pcPriClassBase;
            public uint dwFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public String szExeFile;
        };

        // Cached process list.
        public ProcessEntry[] Processes;

        public ProcessHelper()
        {
            // Don't snapshot yet
            this.Processes = null;
        }

        // Load/re-load current process list.
        public void Load()
        {
            // Take a snapshot of all running processes.
            IntPtr handle = CreateToolhelp32Snapshot(TH32CS_SNAPPROCESS, 0);
            // Throws rather than returning an empty list, so callers can tell "nothing running"
            // from "could not check". Failure is INVALID_HANDLE_VALUE (-1), not zero.
            if (handle == new IntPtr(-1)) { throw new Exception("CreateToolhelp32Snapshot failed!"); }

            ArrayList List = new ArrayList();
            PROCESSENTRY32 pe = new PROCESSENTRY32();

            // pe.dwSize must contain the length of the structure.
            pe.dwSize = (uint)Marshal.SizeOf(typeof(PROCESSENTRY32));

            // Get process info for first running process.
            int result = Process32First(handle, ref pe);

            // Loop through them all.
            while (result != 0)
            {
                // Only the ID and executable name are kept, because pe is overwritten by each
                // Process32Next call.
                ProcessEntry Entry = new ProcessEntry((int)pe.th32ProcessID, pe.szExeFile);
                List.Add(Entry);

                // Zero means no further entry, which ends the loop.
                result = Process32Next(handle, ref pe);
            }

            // Release handle of current process list.
            CloseHandle(handle);

            // Save results.
            this.Processes = (ProcessEntry[])List.ToArray(typeof(ProcessEntry));
        }

        /// <summary>
        /// Case-insensitive exact match on the executable name without a path.
        /// </summary>
        public int GetCountByEXE(string Exename)
        {
            if (this.Processes == null) { return 0; }

            int Count = 0;
            foreach (ProcessEntry Entry in this.Processes)
            {
                if (String.Compare(Entry.Name, Exename, true) == 0) { Count++; }
            }
            return Count;
        }

        /// <summary>
        /// Counts entries with this ID in the last snapshot, or returns 0 before Load.
        /// </summary>
        public int GetCountByProcessID(int ProcessID)
        {
            if (this.Processes == null) { return 0; }

            int Count = 0;
            foreach (ProcessEntry Entry in this.Processes)
            {
                if (Entry.ProcessID == ProcessID) { Count++; }
            }
            return Count;
        }

        /// <summary>
        /// Returns the first case-insensitive match in snapshot order, or null when there is none
        /// or before Load.
        /// </summary>
        public ProcessEntry GetByEXE(string Exename)
        {
            if (this.Processes == null) { return null; }

            foreach (ProcessEntry Entry in this.Processes)
            {
                if (String.Compare(Entry.Name, Exename, true) == 0) { return Entry; }
            }
            return null;            

        }
    }
    /// <summary>
    /// Holder for one snapshot row, with public mutable fields.
    /// </summary>
    public class ProcessEntry
    {
        public int ProcessID;
        public string Name;

        public ProcessEntry(int ProcessID, string Name)
        {
            this.ProcessID = ProcessID;
            this.Name = Name;
        }
    }
}
