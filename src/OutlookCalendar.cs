/*
 * Wraps the local Outlook default calendar for syncing. The constructor loads the matching
 * appointments into a dictionary keyed by EntryID, and the other methods read, change, delete or
 * create appointments through that dictionary. Items are converted to and from CalendarItem by
 * copying the subject, body, location, times, last-modified time and reminder fields.
 * RemoveFromList and getAllCalendarItems only shrink or empty the dictionary, so once an ID has
 * left it, Exists, getCalendarItem, Update and Delete no longer see that appointment, even though
 * it stays in Outlook. Create saves a new appointment without adding it to the dictionary.
 */
using System;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Collections.Generic;

namespace SyncCalendar
{
    public class OutlookCalendar
    {
        /// <summary>
        /// Working set of appointments keyed by EntryID; entries leave it through Delete,
        /// RemoveFromList or getAllCalendarItems.
        /// </summary>
        private Dictionary<string, Outlook.AppointmentItem> outlookList;
        private Outlook.Application olApp;
        private string category;
        /// <summary>
        /// True when a non-blank category was given; only appointments carrying it are then loaded,
        /// and new ones are tagged with it.
        /// </summary>
        private bool isCategory;
        
        public OutlookCalendar(string category) {
            this.category = category.Trim();
            if (this.category.Length > 0)
                isCategory = true;
            else
                isCategory = false;
            outlookList = new Dictionary<string, Outlook.AppointmentItem>();
            
            olApp = new Outlook.Application();
            Outlook.NameSpace olNameSpace = olApp.GetNamespace("MAPI");
            Outlook.MAPIFolder cFolder = olNameSpace.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderCalendar);
            Outlook.Items olItems = cFolder.Items;
            // Categories is matched with a substring test, so a filter of "Work" also keeps an
            // item whose categories string is "Homework"; Add throws on a repeated EntryID.
            foreach (Outlook.AppointmentItem olItem in olItems)
                if (!isCategory || (olItem.Categories != null && olItem.Categories.Contains(this.category)))
                    outlookList.Add(olItem.EntryID, olItem);
        }

        public bool Exists(string outlookID) {
            return outlookList.ContainsKey(outlookID);
        }

        public bool Delete(string outlookID) {
            Outlook.AppointmentItem olAi;
            if (outlookList.TryGetValue(outlookID, out olAi))
            {
                // The appointment is removed from Outlook first; the result then reports the
                // dictionary removal, which succeeds here since the key was just found.
                olAi.Delete();
                return RemoveFromList(outlookID);
            }
            else
                return false;
        }

        public bool RemoveFromList(string outlookID) {
            return outlookList.Remove(outlookID);
        }

        public CalendarItem getCalendarItem(string outlookID) {
            Outlook.AppointmentItem olAi;
            // Returns null when the ID was never loaded or has already been dropped from the
            // working set.
            if (outlookList.TryGetValue(outlookID, out olAi))
            {
                CalendarItem calItem = new CalendarItem();
                calItem.ID = outlookID;
                calItem.Title = olAi.Subject;
                calItem.Body = olAi.Body;
                calItem.Location = olAi.Location;
                calItem.Start = olAi.Start;
                calItem.End = olAi.End;
                calItem.LastMod = olAi.LastModificationTime;
                calItem.Reminder = olAi.ReminderSet;
                calItem.ReminderMinutesBeforeStart = olAi.ReminderMinutesBeforeStart;
                return calItem;
            }
            else
                return null;
        }

        public CalendarItem Update(CalendarItem oItem, CalendarItem gItem) {
            string olItemID = oItem.ID;
            Outlook.AppointmentItem olAi;
            if (outlookList.TryGetValue(olItemID, out olAi))
            {
                olAi.Subject = gItem.Title;
                olAi.Body = gItem.Body;
                olAi.Location = gItem.Location;
                olAi.Start = gItem.Start;
                olAi.End = gItem.End;
                // OR-ing keeps an existing reminder on even if the source has none (true | false
                // stays true); the minutes are copied only when the source has a reminder.
                olAi.ReminderSet = olAi.ReminderSet | gItem.Reminder;
                if (gItem.Reminder)
                    olAi.ReminderMinutesBeforeStart = gItem.ReminderMinutesBeforeStart;
                olAi.Save();
                // Only LastMod is refreshed on the passed item, taken after the save so the caller
                // can record the new Outlook time; its other fields keep their old values. An
                // unknown ID returns oItem untouched.
                oItem.LastMod = olAi.LastModificationTime;
            }
            return oItem;
        }

        public CalendarItem[] getAllCalendarItems() {
            CalendarItem[] calItemArray = new CalendarItem[outlookList.Count];
            int currentCalItemArrayIndex = 0;
            foreach (string olItemID in outlookList.Keys)
            {
                calItemArray[currentCalItemArrayIndex] = getCalendarItem(olItemID);
                currentCalItemArrayIndex++;
            }
            // The working set is emptied after copying, so later lookups by these IDs return null
            // or false.
            outlookList.Clear();
            return calItemArray;
        }

        public CalendarItem Create(CalendarItem calendarItem) {
            // Einen neuen Termin anlegen
            Outlook.AppointmentItem olAi = (Outlook.AppointmentItem)olApp.CreateItem(Outlook.OlItemType.olAppointmentItem);
            // Grundlegende Termindetails setzen
            olAi.Subject = calendarItem.Title;
            olAi.Body = calendarItem.Body;
            olAi.Location = calendarItem.Location;
            olAi.Start = calendarItem.Start;
            olAi.End = calendarItem.End;
            olAi.ReminderSet = calendarItem.Reminder;
            olAi.ReminderMinutesBeforeStart = calendarItem.ReminderMinutesBeforeStart;

            // The new item is tagged with the filter category so a later load with the same filter
            // finds it; with no filter this is the trimmed empty category.
            olAi.Categories = category;

            // Termin speichern und bei Outlook verbuchen
            olAi.Save();

            CalendarItem rCalItem = new CalendarItem();

            // EntryID is read after Save, so the returned ID is the one a later load will use as
            // its key.
            rCalItem.ID = olAi.EntryID;
            rCalItem.Title = olAi.Subject;
            rCalItem.Body = olAi.Body;
            rCalItem.Location = olAi.Location;
            rCalItem.Start = olAi.Start;
            rCalItem.End = olAi.End;
            rCalItem.LastMod = olAi.LastModificationTime;
            rCalItem.Reminder = olAi.ReminderSet;
            rCalItem.ReminderMinutesBeforeStart = olAi.ReminderMinutesBeforeStart;

            return rCalItem;
        }
    }
}
