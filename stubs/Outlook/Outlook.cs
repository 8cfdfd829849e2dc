// Stand-in for the Outlook object model, which cannot be had on this machine: only the members that
// OutlookCalendar.cs calls. The default calendar folder is kept in OutlookCalendar.xml in the
// working directory, so appointments last from one run to the next and can be added there by hand.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olAppointmentItem = 1 }

    public enum OlDefaultFolders { olFolderCalendar = 9 }

    public class Application
    {
        public NameSpace GetNamespace(string type) {
            return new NameSpace();
        }

        public object CreateItem(OlItemType itemType) {
            return new AppointmentItem();
        }
    }

    public class NameSpace
    {
        public MAPIFolder GetDefaultFolder(OlDefaultFolders folderType) {
            return new MAPIFolder();
        }
    }

    public class MAPIFolder
    {
        public Items Items {
            get { return new Items(AppointmentItem.Load()); }
        }
    }

    /// <summary>
    /// The appointments of the calendar folder as they were when the folder was read.
    /// </summary>
    public class Items : IEnumerable
    {
        private List<AppointmentItem> items;

        internal Items(List<AppointmentItem> items) {
            this.items = items;
        }

        public IEnumerator GetEnumerator() {
            return items.GetEnumerator();
        }
    }

    /// <summary>
    /// An appointment; Save and Delete write the calendar file at once.
    /// </summary>
    public class AppointmentItem
    {
        private const string FileName = "OutlookCalendar.xml";
        private static XmlSerializer serializer = new XmlSerializer(typeof(List<AppointmentItem>), new XmlRootAttribute("Calendar"));

        public string EntryID;
        public DateTime LastModificationTime;
        public string Subject;
        public string Body;
        public string Location;
        public DateTime Start;
        public DateTime End;
        public bool ReminderSet;
        public int ReminderMinutesBeforeStart;
        public string Categories;

        /// <summary>
        /// A new appointment gets its EntryID here; every save sets the modification time.
        /// </summary>
        public void Save() {
            List<AppointmentItem> items = Load();
            if (EntryID == null)
                EntryID = Guid.NewGuid().ToString("N");
            LastModificationTime = DateTime.Now;
            int index = items.FindIndex(item => item.EntryID == EntryID);
            if (index < 0)
                items.Add(this);
            else
                items[index] = this;
            Write(items);
        }

        public void Delete() {
            List<AppointmentItem> items = Load();
            items.RemoveAll(item => item.EntryID == EntryID);
            Write(items);
        }

        internal static List<AppointmentItem> Load() {
            if (!File.Exists(FileName))
                return new List<AppointmentItem>();
            using (Stream stream = File.OpenRead(FileName))
                return (List<AppointmentItem>)serializer.Deserialize(stream);
        }

        private static void Write(List<AppointmentItem> items) {
            using (Stream stream = File.Create(FileName))
                serializer.Serialize(stream, items);
        }
    }
}
