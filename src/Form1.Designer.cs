namespace GliderTell
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox IncludeConfig;
        private System.Windows.Forms.CheckBox IncludeGliderLogs;
        private System.Windows.Forms.CheckBox IncludeCombatLog;
        private System.Windows.Forms.CheckBox IncludeChat;
        private System.Windows.Forms.CheckBox IncludeProfile;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button FireIt;
        private System.Windows.Forms.ProgressBar UploadProgress;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label LabelDone;
        private System.Windows.Forms.CheckBox IncludeAddons;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.IncludeAddons = new System.Windows.Forms.CheckBox();
            this.IncludeConfig = new System.Windows.Forms.CheckBox();
            this.IncludeGliderLogs = new System.Windows.Forms.CheckBox();
            this.IncludeCombatLog = new System.Windows.Forms.CheckBox();
            this.IncludeChat = new System.Windows.Forms.CheckBox();
            this.IncludeProfile = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.FireIt = new System.Windows.Forms.Button();
            this.UploadProgress = new System.Windows.Forms.ProgressBar();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.LabelDone = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.IncludeAddons);
            this.groupBox1.Controls.Add(this.IncludeConfig);
            this.groupBox1.Controls.Add(this.IncludeGliderLogs);
            this.groupBox1.Controls.Add(this.IncludeCombatLog);
            this.groupBox1.Controls.Add(this.IncludeChat);
            this.groupBox1.Controls.Add(this.IncludeProfile);
            this.groupBox1.Location = new System.Drawing.Point(9, 81);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(2);
            this.groupBox1.Size = new System.Drawing.Size(341, 167);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Options";
            // 
            // IncludeAddons
            // 
            this.IncludeAddons.AutoSize = true;
            this.IncludeAddons.Checked = true;
            this.IncludeAddons.CheckState = System.Windows.Forms.CheckState.Checked;
            this.IncludeAddons.Location = new System.Drawing.Point(20, 117);
            this.IncludeAddons.Margin = new System.Windows.Forms.Padding(2);
            this.IncludeAddons.Name = "IncludeAddons";
            this.IncludeAddons.Size = new System.Drawing.Size(112, 17);
            this.IncludeAddons.TabIndex = 5;
            this.IncludeAddons.Text = "Include add-on list";
            this.IncludeAddons.UseVisualStyleBackColor = true;
            // 
            // IncludeConfig
            // 
            this.IncludeConfig.AutoSize = true;
            this.IncludeConfig.Checked = true;
            this.IncludeConfig.CheckState = System.Windows.Forms.CheckState.Checked;
            this.IncludeConfig.Location = new System.Drawing.Point(20, 25);
            this.IncludeConfig.Margin = new System.Windows.Forms.Padding(2);
            this.IncludeConfig.Name = "IncludeConfig";
            this.IncludeConfig.Size = new System.Drawing.Size(114, 17);
            this.IncludeConfig.TabIndex = 4;
            this.IncludeConfig.Text = "Include config files";
            this.IncludeConfig.UseVisualStyleBackColor = true;
            // 
            // IncludeGliderLogs
            // 
            this.IncludeGliderLogs.AutoSize = true;
            this.IncludeGliderLogs.Checked = true;
            this.IncludeGliderLogs.CheckState = System.Windows.Forms.CheckState.Checked;
            this.IncludeGliderLogs.Location = new System.Drawing.Point(20, 71);
            this.IncludeGliderLogs.Margin = new System.Windows.Forms.Padding(2);
            this.IncludeGliderLogs.Name = "IncludeGliderLogs";
            this.IncludeGliderLogs.Size = new System.Drawing.Size(113, 17);
            this.IncludeGliderLogs.TabIndex = 3;
            this.IncludeGliderLogs.Text = "Include Glider logs";
            this.IncludeGliderLogs.UseVisualStyleBackColor = true;
            // 
            // IncludeCombatLog
            // 
            this.IncludeCombatLog.AutoSize = true;
            this.IncludeCombatLog.Checked = true;
            this.IncludeCombatLog.CheckState = System.Windows.Forms.CheckState.Checked;
            this.IncludeCombatLog.Location = new System.Drawing.Point(20, 94);
            this.IncludeCombatLog.Margin = new System.Windows.Forms.Padding(2);
            this.IncludeCombatLog.Name = "IncludeCombatLog";
            this.IncludeCombatLog.Size = new System.Drawing.Size(116, 17);
            this.IncludeCombatLog.TabIndex = 2;
            this.IncludeCombatLog.Text = "Include combat log";
            this.IncludeCombatLog.UseVisualStyleBackColor = true;
            // 
            // IncludeChat
            // 
            this.IncludeChat.AutoSize = true;
            this.IncludeChat.Location = new System.Drawing.Point(20, 140);
            this.IncludeChat.Margin = new System.Windows.Forms.Padding(2);
            this.IncludeChat.Name = "IncludeChat";
            this.IncludeChat.Size = new System.Drawing.Size(102, 17);
            this.IncludeChat.TabIndex = 1;
            this.IncludeChat.Text = "Include chat log";
            this.IncludeChat.UseVisualStyleBackColor = true;
            this.IncludeChat.CheckedChanged += new System.EventHandler(this.IncludeChat_CheckedChanged);
            // 
            // IncludeProfile
            // 
            this.IncludeProfile.AutoSize = true;
            this.IncludeProfile.Checked = true;
            this.IncludeProfile.CheckState = System.Windows.Forms.CheckState.Checked;
            this.IncludeProfile.Location = new System.Drawing.Point(20, 48);
            this.IncludeProfile.Margin = new System.Windows.Forms.Padding(2);
            this.IncludeProfile.Name = "IncludeProfile";
            this.IncludeProfile.Size = new System.Drawing.Size(117, 17);
            this.IncludeProfile.TabIndex = 0;
            this.IncludeProfile.Text = "Include last profile: ";
            this.IncludeProfile.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(9, 7);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(341, 53);
            this.label1.TabIndex = 1;
            this.label1.Text = "Upload your configuration and log files to incidents.example\'s incident database.  S" +
                "elect options and press \"Upload\".";
            // 
            // FireIt
            // 
            this.FireIt.Location = new System.Drawing.Point(128, 261);
            this.FireIt.Margin = new System.Windows.Forms.Padding(2);
            this.FireIt.Name = "FireIt";
            this.FireIt.Size = new System.Drawing.Size(100, 24);
            this.FireIt.TabIndex = 2;
            this.FireIt.Text = "Upload";
            this.FireIt.UseVisualStyleBackColor = true;
            this.FireIt.Click += new System.EventHandler(this.FireIt_Click);
            // 
            // UploadProgress
            // 
            this.UploadProgress.Location = new System.Drawing.Point(9, 261);
            this.UploadProgress.Margin = new System.Windows.Forms.Padding(2);
            this.UploadProgress.Name = "UploadProgress";
            this.UploadProgress.Size = new System.Drawing.Size(338, 24);
            this.UploadProgress.TabIndex = 3;
            this.UploadProgress.Visible = false;
            // 
            // timer1
            // 
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // LabelDone
            // 
            this.LabelDone.BackColor = System.Drawing.Color.White;
            this.LabelDone.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.LabelDone.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LabelDone.ForeColor = System.Drawing.Color.Green;
            this.LabelDone.Location = new System.Drawing.Point(11, 49);
            this.LabelDone.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelDone.Name = "LabelDone";
            this.LabelDone.Size = new System.Drawing.Size(339, 20);
            this.LabelDone.TabIndex = 4;
            this.LabelDone.Text = "(done label)";
            this.LabelDone.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.LabelDone.Visible = false;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(358, 300);
            this.Controls.Add(this.LabelDone);
            this.Controls.Add(this.FireIt);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.UploadProgress);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.Text = "GliderTell";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
