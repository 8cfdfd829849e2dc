namespace SyncCalendar
{
	partial class MainForm
	{
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		private System.Windows.Forms.Label labURL;
		private System.Windows.Forms.Label labUser;
		private System.Windows.Forms.Label labPass;
		private System.Windows.Forms.Label labCategory;
		private System.Windows.Forms.TextBox txtURL;
		private System.Windows.Forms.TextBox txtUser;
		private System.Windows.Forms.TextBox txtPass;
		private System.Windows.Forms.TextBox txtCategory;
		private System.Windows.Forms.CheckBox chkReminder;
		private System.Windows.Forms.Button btnSync;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnLoad;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.ToolStripStatusLabel statusLabel;
		private System.Windows.Forms.ToolStripProgressBar progressBar;
		private System.Windows.Forms.StatusStrip statusStrip;
		
		/// <summary>
		/// Disposes resources used by the form.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.labURL = new System.Windows.Forms.Label();
			this.labUser = new System.Windows.Forms.Label();
			this.labPass = new System.Windows.Forms.Label();
			this.labCategory = new System.Windows.Forms.Label();
			this.txtURL = new System.Windows.Forms.TextBox();
			this.txtUser = new System.Windows.Forms.TextBox();
			this.txtPass = new System.Windows.Forms.TextBox();
			this.txtCategory = new System.Windows.Forms.TextBox();
			this.chkReminder = new System.Windows.Forms.CheckBox();
			this.btnLoad = new System.Windows.Forms.Button();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnSync = new System.Windows.Forms.Button();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.progressBar = new System.Windows.Forms.ToolStripProgressBar();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.statusStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// labURL
			// 
			this.labURL.Location = new System.Drawing.Point(10, 10);
			this.labURL.Name = "labURL";
			this.labURL.Size = new System.Drawing.Size(100, 23);
			this.labURL.TabIndex = 9;
			this.labURL.Text = "URL:";
			this.toolTip.SetToolTip(this.labURL, "The feed URL in the following form:\r\nhttp://www.google.com/calendar/feeds/userID/private/full\r\ne.g.: http://www.google.com/calendar/feeds/someone@mail.example/private/full");
			// 
			// labUser
			// 
			this.labUser.Location = new System.Drawing.Point(10, 35);
			this.labUser.Name = "labUser";
			this.labUser.Size = new System.Drawing.Size(100, 23);
			this.labUser.TabIndex = 10;
			this.labUser.Text = "User:";
			this.toolTip.SetToolTip(this.labUser, "Username\r\ne.g.: someone@mail.example");
			// 
			// labPass
			// 
			this.labPass.Location = new System.Drawing.Point(10, 60);
			this.labPass.Name = "labPass";
			this.labPass.Size = new System.Drawing.Size(100, 23);
			this.labPass.TabIndex = 11;
			this.labPass.Text = "Pass:";
			// 
			// labCategory
			// 
			this.labCategory.Location = new System.Drawing.Point(350, 35);
			this.labCategory.Name = "labCategory";
			this.labCategory.Size = new System.Drawing.Size(100, 23);
			this.labCategory.TabIndex = 12;
			this.labCategory.Text = "Outlook category:";
			this.toolTip.SetToolTip(this.labCategory, "Only the Outlook calendar item of this category are considered.\r\nAll Google calendar item are assigned in Outlook to this category.");
			// 
			// txtURL
			// 
			this.txtURL.Location = new System.Drawing.Point(50, 6);
			this.txtURL.Name = "txtURL";
			this.txtURL.Size = new System.Drawing.Size(500, 20);
			this.txtURL.TabIndex = 0;
			this.toolTip.SetToolTip(this.txtURL, "The feed URL in the following form:\r\nhttp://www.google.com/calendar/feeds/userID/private/full\r\ne.g.: http://www.google.com/calendar/feeds/someone@mail.example/private/full");
			// 
			// txtUser
			// 
			this.txtUser.Location = new System.Drawing.Point(50, 32);
			this.txtUser.Name = "txtUser";
			this.txtUser.Size = new System.Drawing.Size(265, 20);
			this.txtUser.TabIndex = 1;
			this.toolTip.SetToolTip(this.txtUser, "Username\r\ne.g.: someone@mail.example");
			// 
			// txtPass
			// 
			this.txtPass.Location = new System.Drawing.Point(50, 58);
			this.txtPass.Name = "txtPass";
			this.txtPass.PasswordChar = '*';
			this.txtPass.Size = new System.Drawing.Size(265, 20);
			this.txtPass.TabIndex = 2;
			// 
			// txtCategory
			// 
			this.txtCategory.Location = new System.Drawing.Point(450, 32);
			this.txtCategory.Name = "txtCategory";
			this.txtCategory.Size = new System.Drawing.Size(100, 20);
			this.txtCategory.TabIndex = 3;
			this.toolTip.SetToolTip(this.txtCategory, "Only the Outlook calendar item of this category are considered.\r\nAll Google calendar item are assigned in Outlook to this category.");
			// 
			// chkReminder
			// 
			this.chkReminder.Location = new System.Drawing.Point(360, 55);
			this.chkReminder.Name = "chkReminder";
			this.chkReminder.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.chkReminder.Size = new System.Drawing.Size(104, 24);
			this.chkReminder.TabIndex = 4;
			this.chkReminder.Text = "Reminder:";
			this.chkReminder.UseVisualStyleBackColor = true;
			this.toolTip.SetToolTip(this.chkReminder, "It indicates whether the reminders are synchronized.\r\nThis functioned only if the standard Google calendar is used!");
			// 
			// btnLoad
			// 
			this.btnLoad.Location = new System.Drawing.Point(50, 100);
			this.btnLoad.Name = "btnLoad";
			this.btnLoad.Size = new System.Drawing.Size(75, 23);
			this.btnLoad.TabIndex = 5;
			this.btnLoad.Text = "Load";
			this.btnLoad.UseVisualStyleBackColor = true;
			this.btnLoad.Click += new System.EventHandler(this.BtnLoadClick);
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(132, 100);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(75, 23);
			this.btnSave.TabIndex = 6;
			this.btnSave.Text = "Save";
			this.btnSave.UseVisualStyleBackColor = true;
			this.btnSave.Click += new System.EventHandler(this.BtnSaveClick);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(215, 100);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(100, 23);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.BtnCancelClick);
			// 
			// btnSync
			// 
			this.btnSync.Location = new System.Drawing.Point(450, 100);
			this.btnSync.Name = "btnSync";
			this.btnSync.Size = new System.Drawing.Size(100, 23);
			this.btnSync.TabIndex = 8;
			this.btnSync.Text = "Sync";
			this.btnSync.UseVisualStyleBackColor = true;
			this.btnSync.Click += new System.EventHandler(this.BtnSyncClick);
			// 
			// statusStrip
			// 
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.statusLabel,
			this.progressBar});
			this.statusStrip.Location = new System.Drawing.Point(0, 148);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new System.Drawing.Size(567, 22);
			this.statusStrip.TabIndex = 13;
			// 
			// statusLabel
			// 
			this.statusLabel.AutoSize = false;
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(200, 17);
			this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// progressBar
			// 
			this.progressBar.AutoSize = false;
			this.progressBar.Maximum = 6;
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(300, 16);
			this.progressBar.Step = 1;
			// 
			// toolTip
			// 
			this.toolTip.AutoPopDelay = 5000;
			this.toolTip.InitialDelay = 250;
			this.toolTip.IsBalloon = true;
			this.toolTip.ReshowDelay = 100;
			this.toolTip.ShowAlways = true;
			this.toolTip.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
			this.toolTip.ToolTipTitle = "SyncCalendar";
			// 
			// openFileDialog
			// 
			this.openFileDialog.Filter = "XML-Document (*.xml)|*.xml|Alle data|*.*";
			// 
			// saveFileDialog
			// 
			this.saveFileDialog.Filter = "XML-Document (*.xml)|*.xml|Alle data|*.*";
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(567, 170);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.btnSync);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.btnLoad);
			this.Controls.Add(this.chkReminder);
			this.Controls.Add(this.txtCategory);
			this.Controls.Add(this.txtPass);
			this.Controls.Add(this.txtUser);
			this.Controls.Add(this.txtURL);
			this.Controls.Add(this.labCategory);
			this.Controls.Add(this.labPass);
			this.Controls.Add(this.labUser);
			this.Controls.Add(this.labURL);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SyncCalendar";
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
