/*
 * Tests drive the SyncCalendar window end to end: Run starts MainForm.Main on an STA thread, runs
 * a script on the UI thread once the window is idle, and answers modal dialogs from a timer with
 * answers queued by Click. One feed server is shared by the whole test process. Each test instance
 * gets its own feed path and its own temporary working directory, which holds SyncData.xml,
 * OutlookCalendar.xml and any settings files. Tests run one at a time because the current
 * directory and Application.OpenForms are process-wide. The helpers read and write both calendars
 * directly, through CalendarService and AppointmentItem, so tests can set up and check each side
 * outside the window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Google.GData.Calendar;
using Google.GData.Extensions;
using Outlook = Microsoft.Office.Interop.Outlook;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyncCalendar.Tests
{
	/// <summary>
	/// Drives the window that MainForm.Main opens, against the calendar feed server and the Outlook
	/// stand-in, each test with a feed and a working directory of its own.
	/// </summary>
	public class MainFormTests
	{
		private const string User = "someone@mail.example";
		private const string Pass = "secret";
		/// <summary>
		/// A static initializer, so the server starts once, on first use of the class, and is
		/// shared by every test.
		/// </summary>
		private static readonly int port = StartServer();
		/// <summary>
		/// The GUID takes the user segment. The server lists only entries whose path starts with
		/// this feed path plus "/", so entries from other tests never show up here.
		/// </summary>
		private readonly string url = "http://127.0.0.1:" + port + "/calendar/feeds/" + Guid.NewGuid().ToString("N") + "/private/full";
		private readonly CalendarService google = new CalendarService("tests");
		private readonly Queue<string> answers = new Queue<string>();
		private readonly List<string> messages = new List<string>();
		/// <summary>
		/// Set on the UI thread in Run and read by the script there; it is the main window, never a
		/// dialog.
		/// </summary>
		private Form form;

		public MainFormTests()
		{
			// xUnit creates a new instance for each test, so every test starts in a new, empty
			// directory. All relative file names used below resolve against it.
			Directory.SetCurrentDirectory(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName);
			google.setUserCredentials(User, Pass);
		}

		private static int StartServer()
		{
			// Binding port 0 lets the system pick a free port; the probe is stopped again so the
			// server can bind that port.
			TcpListener probe = new TcpListener(System.Net.IPAddress.Loopback, 0);
			probe.Start();
			int free = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			// A background thread, because Program.Main loops forever and must not keep the test
			// process alive.
			new Thread(() => CalendarServer.Program.Main(new[] { free.ToString(), User, Pass })) { IsBackground = true }.Start();
			// Polls until a connection succeeds. After 50 failed tries, 100 ms apart, the next
			// SocketException escapes the filter and fails the type initializer.
			for (int tries = 0; ; tries++)
			{
				try
				{
					new TcpClient("127.0.0.1", free).Close();
					return free;
				}
				catch (SocketException) when (tries < 50)
				{
					Thread.Sleep(100);
				}
			}
		}

		/// <summary>
		/// runs the script in the open window; each dialog that opens is recorded and answered with
		/// the next queued answer ("button" or "button|file name"), or closed when none is left
		/// </summary>
		private void Run(Action script)
		{
			// Stays set if the Idle handler never runs, so Run still fails when no window opened.
			ExceptionDispatchInfo error = ExceptionDispatchInfo.Capture(new Exception("the window did not open"));
			Thread thread = new Thread(() =>
			{
				EventHandler idle = null;
				idle = (sender, e) =>
				{
					// The handler removes itself, so the script runs once, on the first idle after
					// the window's message loop starts.
					Application.Idle -= idle;
					form = Application.OpenForms[0];
					// A WinForms timer ticks on the UI thread. While the script waits in a modal
					// dialog's nested message loop, ticks still fire, and AnswerDialog can answer
					// that dialog.
					System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
					timer.Tick += delegate { AnswerDialog(); };
					timer.Start();
					error = null;
					try
					{
						script();
					}
					catch (Exception ex)
					{
						error = ExceptionDispatchInfo.Capture(ex);
					}
					// The timer is stopped and the window closed whether the script passed or
					// threw.
					timer.Stop();
					form.Close();
				};
				Application.Idle += idle;
				MainForm.Main(new string[0]);
			});
			// WinForms and its file dialogs need a single-threaded apartment.
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			// Rethrows a script failure on the test thread and keeps its original stack trace.
			error?.Throw();
		}

		private void AnswerDialog()
		{
			Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(open => open != form && open.Visible);
			if (dialog == null)
			{
				return;
			}
			// Records every private string field of the dialog, joined by "|"; tests then look for
			// message text with Contains.
			messages.Add(string.Join("|", dialog.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
				.Where(field => field.FieldType == typeof(string)).Select(field => field.GetValue(dialog))));
			if (answers.Count == 0)
			{
				// With no answer queued, the dialog is closed, which cancels it.
				dialog.Close();
				return;
			}
			string[] answer = answers.Dequeue().Split('|');
			if (answer.Length > 1)
			{
				// The file name goes into the first editable combo box. The exact-type check skips
				// controls derived from ComboBox.
				dialog.Controls.OfType<ComboBox>().First(box => box.GetType() == typeof(ComboBox) && box.DropDownStyle == ComboBoxStyle.DropDown).Text = answer[1];
			}
			// Picks the button by its caption, for example "Open", "Save", "OK", "No" or "Cancel".
			dialog.Controls.OfType<Button>().First(button => button.Text == answer[0]).PerformClick();
		}

		private void Click(string button, params string[] dialogAnswers)
		{
			// Answers must be queued before the click, because a modal dialog opened by the click
			// keeps PerformClick from returning until the dialog closes.
			foreach (string answer in dialogAnswers)
			{
				answers.Enqueue(answer);
			}
			((Button)form.Controls[button]).PerformClick();
		}

		private void Fill(string url, string user, string pass, string category, bool reminder)
		{
			form.Controls["txtURL"].Text = url;
			form.Controls["txtUser"].Text = user;
			form.Controls["txtPass"].Text = pass;
			form.Controls["txtCategory"].Text = category;
			((CheckBox)form.Controls["chkReminder"]).Checked = reminder;
		}

		/// <summary>
		/// Each call opens a new window, so between calls only the files in the working directory
		/// carry state.
		/// </summary>
		private void Sync(string category, bool reminder = false, params string[] dialogAnswers)
		{
			Run(() =>
			{
				Fill(url, User, Pass, category, reminder);
				Click("btnSync", dialogAnswers);
			});
		}

		private ToolStripItem Status(string name)
		{
			return ((StatusStrip)form.Controls["statusStrip"]).Items[name];
		}

		private EventEntry AddGoogle(string title, int days, int reminder = -1)
		{
			EventEntry entry = new EventEntry();
			entry.Title.Text = title;
			// The entry starts the given number of days from now (negative means in the past) and
			// lasts one hour.
			entry.Times.Add(new When { StartTime = DateTime.Now.AddDays(days), EndTime = DateTime.Now.AddDays(days).AddHours(1) });
			// The default of -1 sends no gd:reminder element at all, since ToXml writes one only
			// for minutes of 0 or more.
			entry.Reminder = new Reminder { Minutes = reminder };
			return google.Insert(new Uri(url), entry);
		}

		private List<EventEntry> GoogleEntries()
		{
			List<EventEntry> entries = new List<EventEntry>();
			// start-min is one year back, so an entry 30 days in the past is still listed.
			EventQuery query = new EventQuery { Uri = new Uri(url), StartTime = DateTime.Now.AddYears(-1) };
			EventFeed feed = google.Query(query);
			entries.AddRange(feed.Entries);
			// The server pages by 5. With 8 entries, the first page holds 5 and a next link with
			// start-index=6; the second holds 3 and has no next link.
			while (feed.NextChunk != null)
			{
				query.Uri = new Uri(feed.NextChunk);
				feed = google.Query(query);
				entries.AddRange(feed.Entries);
			}
			return entries;
		}

		private EventEntry GoogleEntry(string title)
		{
			// Single fails unless exactly one entry has this title.
			return GoogleEntries().Single(entry => entry.Title.Text == title);
		}

		private static Outlook.AppointmentItem AddOutlook(string subject, string categories, int reminder = 0)
		{
			// Starts two days ahead. A reminder of 0 leaves ReminderSet false.
			Outlook.AppointmentItem item = new Outlook.AppointmentItem { Subject = subject, Categories = categories, Start = DateTime.Now.AddDays(2), End = DateTime.Now.AddDays(2).AddHours(1), ReminderSet = reminder > 0, ReminderMinutesBeforeStart = reminder };
			item.Save();
			return item;
		}

		private static List<Outlook.AppointmentItem> OutlookItems()
		{
			// Every call rereads OutlookCalendar.xml, so it sees what the window wrote.
			return new Outlook.Application().GetNamespace("MAPI").GetDefaultFolder(Outlook.OlDefaultFolders.olFolderCalendar).Items.Cast<Outlook.AppointmentItem>().ToList();
		}

		private static Outlook.AppointmentItem OutlookItem(string subject)
		{
			return OutlookItems().Single(item => item.Subject == subject);
		}

		private static int Pairs()
		{
			// Counts the stored pairs in SyncData.xml; throws if the file does not exist.
			return XDocument.Load("SyncData.xml").Root.Elements("Google_Outlook").Count();
		}

		[Fact]
		public void MainOpensTheWindow()
		{
			Run(() =>
			{
				Assert.Equal("SyncCalendar", form.Text);
				Assert.NotNull(form.Icon);
				foreach (string name in new[] { "txtURL", "txtUser", "txtPass", "txtCategory", "chkReminder", "btnLoad", "btnSave", "btnCancel", "btnSync" })
				{
					Assert.True(form.Controls[name].Visible, name);
				}
				ToolTip toolTip = (ToolTip)typeof(MainForm).GetField("toolTip", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
				Assert.Contains("/private/full", toolTip.GetToolTip(form.Controls["txtURL"]));
			});
		}

		[Fact]
		public void SaveWritesTheSettingsWithoutThePassword()
		{
			Run(() =>
			{
				Fill(url, User, Pass, "Work", true);
				// The name has no extension, and the test expects settings.xml to be written.
				Click("btnSave", "Save|" + Path.GetFullPath("settings"));
			});
			XElement settings = XElement.Load("settings.xml");
			// The expected values in order: URL, user, group and reminder flag.
			Assert.Equal(new[] { url, User, "Work", "True" }, settings.Elements().Select(element => element.Value));
			Assert.DoesNotContain(Pass, File.ReadAllText("settings.xml"));
		}

		[Fact]
		public void LoadFillsTheFieldsOrResetsThemOnAWrongFormat()
		{
			// The URL is padded with spaces, and the test expects Load to trim them.
			File.WriteAllText("settings.xml", "<SyncCalendar><URL> " + url + " </URL><User>" + User + "</User><Group>Work</Group><Reminder>True</Reminder></SyncCalendar>");
			File.WriteAllText("wrong.xml", "<SyncCalendar><User>" + User + "</User></SyncCalendar>");
			Run(() =>
			{
				Click("btnLoad", "Open|" + Path.GetFullPath("settings.xml"));
				Assert.Equal(new[] { url, User, "Work" }, new[] { "txtURL", "txtUser", "txtCategory" }.Select(name => form.Controls[name].Text));
				Assert.True(((CheckBox)form.Controls["chkReminder"]).Checked);
				form.Controls["txtPass"].Text = Pass;
				Click("btnLoad", "Open|" + Path.GetFullPath("wrong.xml"), "OK");
				Assert.All(new[] { "txtURL", "txtUser", "txtPass", "txtCategory" }, name => Assert.Equal("", form.Controls[name].Text));
				Assert.False(((CheckBox)form.Controls["chkReminder"]).Checked);
			});
			// messages[0] and messages[1] are the two Open dialogs; messages[2] is the error box
			// answered with "OK".
			Assert.Contains("Wrong file format!", messages[2]);
		}

		[Fact]
		public void CancelEmptiesTheFields()
		{
			Run(() =>
			{
				Fill(url, User, Pass, "Work", true);
				Click("btnCancel");
				Assert.All(new[] { "txtURL", "txtUser", "txtPass", "txtCategory" }, name => Assert.Equal("", form.Controls[name].Text));
				Assert.False(((CheckBox)form.Controls["chkReminder"]).Checked);
			});
		}

		[Fact]
		public void SyncAsksForAMissingField()
		{
			Run(() =>
			{
				// Each row holds the URL, user and password to fill, the control that should get
				// focus, and the expected message.
				foreach (string[] check in new[] { new[] { "", User, Pass, "txtURL", "Please enter a URL!" }, new[] { url, "", Pass, "txtUser", "Please enter a user!" }, new[] { url, User, "", "txtPass", "Please enter a password!" } })
				{
					Fill(check[0], check[1], check[2], "", false);
					Click("btnSync", "OK");
					Assert.Contains(check[4], messages.Last());
					Assert.Same(form.Controls[check[3]], form.ActiveControl);
				}
			});
			Assert.False(File.Exists("SyncData.xml"));
		}

		[Fact]
		public void SyncWithAWrongPasswordStopsWithAnError()
		{
			AddGoogle("Meeting", 1);
			Run(() =>
			{
				Fill(url, User, "wrong", "", false);
				Click("btnSync", "OK");
				Assert.Equal("Error!", Status("statusLabel").Text);
			});
			Assert.Contains("Cannot connect to google calendar!", messages.Single());
			Assert.False(File.Exists("SyncData.xml"));
			Assert.Empty(OutlookItems());
		}

		[Fact]
		public void FirstRunCopiesNewItemsBothWays()
		{
			// Together with "Old" these make 8 entries, more than one page of 5.
			for (int day = 0; day < 7; day++)
			{
				AddGoogle("Google " + day, day);
			}
			AddGoogle("Old", -30);
			AddOutlook("Work item", "Work, Private");
			AddOutlook("Home item", "Home");
			Run(() =>
			{
				// The category is padded with spaces. "Work, Private" matches it and "Home" does
				// not, and "Old" is expected to stay out of Outlook.
				Fill(url, User, Pass, " Work ", false);
				Click("btnSync");
				Assert.Equal("Done!", Status("statusLabel").Text);
				Assert.Equal(6, ((ToolStripProgressBar)Status("progressBar")).Value);
			});
			Assert.Empty(messages);
			Assert.Equal(Enumerable.Range(0, 7).Select(day => "Google " + day), OutlookItems().Where(item => item.Categories == "Work").Select(item => item.Subject).OrderBy(subject => subject));
			Assert.Equal(new[] { "Google 0", "Google 1", "Google 2", "Google 3", "Google 4", "Google 5", "Google 6", "Old", "Work item" }, GoogleEntries().Select(entry => entry.Title.Text).OrderBy(title => title));
			// Eight pairs: seven from Google entries and "Work item" from Outlook.
			Assert.Equal(8, Pairs());
		}

		[Fact]
		public void LaterRunCarriesChangesAndDeletions()
		{
			AddGoogle("Changed in Google", 1);
			AddGoogle("Deleted in Google", 1);
			AddGoogle("Deleted in Outlook", 1);
			AddGoogle("Unchanged", 1);
			AddOutlook("Changed in Outlook", "Work");
			Sync(" Work ");
			EventEntry entry = GoogleEntry("Changed in Google");
			entry.Title.Text = "New in Google";
			entry.Update();
			GoogleEntry("Deleted in Google").Delete();
			OutlookItem("Deleted in Outlook").Delete();
			Outlook.AppointmentItem item = OutlookItem("Changed in Outlook");
			item.Subject = "New in Outlook";
			item.Save();
			Sync(" Work ");
			Assert.Empty(messages);
			Assert.Equal(new[] { "New in Google", "New in Outlook", "Unchanged" }, OutlookItems().Select(outlook => outlook.Subject).OrderBy(subject => subject));
			Assert.Equal(new[] { "New in Google", "New in Outlook", "Unchanged" }, GoogleEntries().Select(google => google.Title.Text).OrderBy(title => title));
			// The pairs of both deleted items are expected to be gone.
			Assert.Equal(3, Pairs());
		}

		[Fact]
		public void BothSidesChangedAsksUntilAnswered()
		{
			AddGoogle("Meeting", 1);
			Sync("");
			EventEntry entry = GoogleEntry("Meeting");
			entry.Title.Text = "Google's meeting";
			entry.Update();
			Outlook.AppointmentItem item = OutlookItem("Meeting");
			item.Subject = "Outlook's meeting";
			item.Save();
			// Cancel leaves both sides as they are, and the conflict is asked again on the next
			// run.
			Sync("", false, "Cancel");
			Assert.Equal("Google's meeting", GoogleEntries().Single().Title.Text);
			Assert.Equal("Outlook's meeting", OutlookItems().Single().Subject);
			Sync("", false, "No");
			Assert.Equal("Outlook's meeting", GoogleEntries().Single().Title.Text);
			// One conflict message from the Cancel run and one from the No run.
			Assert.Equal(2, messages.Count(message => message.Contains("Both calendars are modified!")));
			Sync("");
			// Once answered, the third run shows no dialog.
			Assert.Equal(2, messages.Count);
		}

		[Fact]
		public void EmptyCategoryTakesAllAppointments()
		{
			AddOutlook("Work item", "Work");
			AddOutlook("Home item", "Home");
			AddOutlook("No category", null);
			Sync("");
			Assert.Equal(new[] { "Home item", "No category", "Work item" }, GoogleEntries().Select(entry => entry.Title.Text).OrderBy(title => title));
		}

		[Fact]
		public void RemindersCrossOnlyWhenChecked()
		{
			AddGoogle("Google", 1, 25);
			AddOutlook("Outlook", "", 30);
			// With the box checked, reminders cross both ways: 25 minutes into Outlook and 30
			// minutes into Google.
			Sync("", true);
			Assert.True(OutlookItem("Google").ReminderSet);
			Assert.Equal(25, OutlookItem("Google").ReminderMinutesBeforeStart);
			Assert.Equal(30, GoogleEntry("Outlook").Reminder.Minutes);
			Outlook.AppointmentItem item = OutlookItem("Google");
			item.Body = "changed";
			item.Save();
			// Only the body changed and the box is unchecked. The body is expected to cross, while
			// Google's 25-minute reminder stays.
			Sync("", false);
			EventEntry entry = GoogleEntry("Google");
			Assert.Equal("changed", entry.Content.Content);
			Assert.Equal(25, entry.Reminder.Minutes);
		}
	}
}
