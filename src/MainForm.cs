/*
 * Runs the settings window and one full synchronisation pass between a Google calendar and the
 * Outlook calendar. The URL, user, Outlook category and reminder flag can be saved to and loaded
 * from a small XML file; the password is never written. A sync click checks the inputs, creates
 * SyncData, loads the Google calendar and then the Outlook calendar, and lets SyncData reconcile
 * them. Items each calendar still returns are then created in the other calendar and recorded as
 * new pairs, and SyncData is saved. The six PerformStep calls match the progress bar's designer
 * Maximum of 6.
 */
using System;
using System.Windows.Forms;
using System.Xml;

namespace SyncCalendar
{
	/// <summary>
	/// main window with GUI components
	/// </summary>
	public partial class MainForm : Form
	{
		[STAThread]
		public static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			try
			{
				Application.Run(new MainForm());
			}
			catch
			{
			}
		}
		
		public MainForm()
		{
			InitializeComponent();
			try
			{
				// Reading the application base directory can raise SecurityException; the message
				// is shown and an exit is requested.
				openFileDialog.InitialDirectory = System.Threading.Thread.GetDomain().BaseDirectory;
				saveFileDialog.InitialDirectory = System.Threading.Thread.GetDomain().BaseDirectory;
			}
			catch (System.Security.SecurityException)
			{
				MessageBox.Show(this, "The program will be terminated, because of code access security!",
				                "SyncCalendar", MessageBoxButtons.OK, MessageBoxIcon.Error);
				Application.Exit();
			}
		}
		
		/// <summary>
		/// loads the configuration from an XML file
		/// </summary>
		void BtnLoadClick(Object sender, EventArgs e)
		{
			if (openFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				XmlTextReader reader = new XmlTextReader(openFileDialog.FileName);
				try
				{
					// A null resolver stops the reader from fetching external DTDs or entities
					// named in the file.
					reader.XmlResolver = null;
					// The file must hold exactly URL, User, Group and Reminder inside
					// SyncCalendar, in that order, matching what BtnSaveClick writes; Group fills
					// the category field.
					reader.ReadStartElement("SyncCalendar");
					reader.ReadStartElement("URL");
					txtURL.Text = reader.ReadString().Trim();
					reader.ReadEndElement();
					reader.ReadStartElement("User");
					txtUser.Text = reader.ReadString().Trim();
					reader.ReadEndElement();
					reader.ReadStartElement("Group");
					txtCategory.Text = reader.ReadString().Trim();
					reader.ReadEndElement();
					reader.ReadStartElement("Reminder");
					// bool.Parse accepts only "True" or "False" in any letter case, which is the
					// form BtnSaveClick writes.
					chkReminder.Checked = bool.Parse(reader.ReadString().Trim());
					reader.ReadEndElement();
					reader.ReadEndElement();
				}
				catch (XmlException)
				{
					// Clearing every field leaves no partly loaded settings behind after a
					// malformed file.
					BtnCancelClick(null, null);
					MessageBox.Show(this, "Wrong file format!",
					                "SyncCalendar", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				finally
				{
					// the file is released whether or not it was read completely
					reader.Close();
				}
			}
		}
		
		/// <summary>
		/// saves the configuration to an XML file
		/// </summary>
		void BtnSaveClick(Object sender, EventArgs e)
		{
			if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				XmlDocument doc = new XmlDocument();
				doc.AppendChild(doc.CreateXmlDeclaration("1.0", null, null));
				XmlElement sc = doc.CreateElement("SyncCalendar");
				doc.AppendChild(sc);
				XmlElement url = doc.CreateElement("URL");
				url.AppendChild(doc.CreateTextNode(txtURL.Text));
				XmlElement user = doc.CreateElement("User");
				user.AppendChild(doc.CreateTextNode(txtUser.Text));
				XmlElement group = doc.CreateElement("Group");
				group.AppendChild(doc.CreateTextNode(txtCategory.Text));
				XmlElement reminder = doc.CreateElement("Reminder");
				reminder.AppendChild(doc.CreateTextNode(chkReminder.Checked.ToString()));
				sc.AppendChild(url);
				sc.AppendChild(user);
				sc.AppendChild(group);
				sc.AppendChild(reminder);
				// FilterIndex is one-based, so 1 is the XML filter; "settings" becomes
				// "settings.xml", while "a.XML" is left unchanged.
				if (saveFileDialog.FilterIndex == 1 && !saveFileDialog.FileName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
				{
					saveFileDialog.FileName += ".xml";
				}
				doc.Save(saveFileDialog.FileName);
			}
		}
		
		/// <summary>
		/// resets all fields
		/// </summary>
		void BtnCancelClick(Object sender, EventArgs e)
		{
			txtURL.Text = "";
			txtUser.Text = "";
			txtPass.Text = "";
			txtCategory.Text = "";
			chkReminder.Checked = false;
		}
		
		/// <summary>
		/// main method to synchronize Google and Outlook calendar
		/// </summary>
		void BtnSyncClick(Object sender, EventArgs e)
		{
			// The fields are checked in the order URL, user, password; the first empty one gets
			// focus and nothing is synchronised. The category may be empty.
			if (txtURL.Text == "")
			{
				MessageBox.Show(this, "Please enter a URL!",
				                "SyncCalendar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				txtURL.Select();
			}
			else if (txtUser.Text == "")
			{
				MessageBox.Show(this, "Please enter a user!",
				                "SyncCalendar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				txtUser.Select();
			}
			else if (txtPass.Text == "")
			{
				MessageBox.Show(this, "Please enter a password!",
				                "SyncCalendar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				txtPass.Select();
			}
			else
			{
				Cursor = Cursors.WaitCursor;
				statusLabel.Text = "Load Data!";
				progressBar.Value = 0;
				// The whole sync runs on the UI thread, so Refresh repaints the status before each
				// blocking stage.
				Refresh();
				// synchronization data
				SyncData syncData = new SyncData(this);
				statusLabel.Text = "Load Google!";
				progressBar.PerformStep();
				Refresh();
				// google calendar
				GoogleCalendar gCalendar = null;
				try
				{
					// The constructor logs in and loads the events; any failure resets the bar and
					// ends the click before Outlook is touched.
					gCalendar = new GoogleCalendar(txtURL.Text, txtUser.Text, txtPass.Text, chkReminder.Checked);
				}
				catch (Exception)
				{
					statusLabel.Text = "Error!";
					progressBar.Value = 0;
					MessageBox.Show(this, "Cannot connect to google calendar!",
				                	"SyncCalendar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
					Cursor = Cursors.Default;
					return;
				}
				statusLabel.Text = "Load Outlook!";
				progressBar.PerformStep();
				Refresh();
				// outlook calendar
				OutlookCalendar oCalendar = new OutlookCalendar(txtCategory.Text);
				statusLabel.Text = "Synchronize Data!";
				progressBar.PerformStep();
				Refresh();
				// synchronize calendar
				syncData.Synchronize(gCalendar, oCalendar);
				statusLabel.Text = "Synchronize Google!";
				progressBar.PerformStep();
				Refresh();
				// synchronize Outlook to Google calendar
				CalendarItem[] gList = gCalendar.getAllCalendarItems();
				foreach (CalendarItem gItem in gList)
				{
					CalendarItem oItem = oCalendar.Create(gItem);
					syncData.Add(gItem.ID, gItem.LastMod, oItem.ID, oItem.LastMod);
				}
				statusLabel.Text = "Synchronize Outlook!";
				progressBar.PerformStep();
				Refresh();
				// synchronize Google to Outlook calendar
				CalendarItem[] oList = oCalendar.getAllCalendarItems();
				foreach (CalendarItem oItem in oList)
				{
					// Each Outlook item returned here gets a new Google event, and the resulting
					// pair is recorded the same way.
					CalendarItem gItem = gCalendar.Create(oItem);
					syncData.Add(gItem.ID, gItem.LastMod, oItem.ID, oItem.LastMod);
				}
				statusLabel.Text = "Done!";
				progressBar.PerformStep();
				Refresh();
				// The pairs are saved only after both copy passes have finished.
				syncData.Save();
				Cursor = Cursors.Default;
			}
		}
	}
}
