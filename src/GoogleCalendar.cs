using System;
using System.Collections.Generic;

namespace SyncCalendar
{
	/// <summary>
	/// Represents a Google calendar and offers methods to query and manipulate it
	/// </summary>
	public class GoogleCalendar
	{
		/// <summary>
		/// calendar service
		/// </summary>
		private Google.GData.Calendar.CalendarService service;
		/// <summary>
		/// URL of calendar
		/// </summary>
		private string url;
		/// <summary>
		/// indicates wheter reminders are synchronized
		/// </summary>
		private bool remind;
		/// <summary>
		/// all calendar items of Google calendar
		/// </summary>
		private Dictionary<string, Google.GData.Calendar.EventEntry> googleList;

		/// <summary>
		/// connects to a Google calendar
		/// items with start date until 4 weeks ago are loaded
		/// </summary>
		/// <param name="url">URL of calendar</param>
		/// <param name="user">user name</param>
		/// <param name="pass">password</param>
		/// <param name="remind">indicates wheter reminders are synchronized</param>
		public GoogleCalendar(string url, string user, string pass, bool remind)
		{
			this.url = url;
			this.remind = remind;
			googleList = new Dictionary<string, Google.GData.Calendar.EventEntry>();
			service = new Google.GData.Calendar.CalendarService("SyncCalendar");
			Google.GData.Calendar.EventQuery query = new Google.GData.Calendar.EventQuery();
			service.setUserCredentials(user, pass);
			query.Uri = new Uri(url);
			// only items starting from 28 days before now are loaded, so older items are neither
			// seen nor synchronised
			query.StartTime = DateTime.Now.AddDays(-28);
			Google.GData.Calendar.EventFeed calendarFeed = null;
			bool success = false;
			int count = 0;
			// the first query is retried until it succeeds; the fifth consecutive
			// GDataRequestException is rethrown, other exception types are not caught
			while (!success)
			{
				try
				{
					calendarFeed = service.Query(query);
					success = true;
				}
				catch (Google.GData.Client.GDataRequestException e)
				{
					if (++count >= 5)
					{
						throw e;
					}
				}
			}
			// pages through the feed until no further chunk is returned; only the first query is
			// retried, so a failure on a later chunk propagates to the caller
			while (calendarFeed != null && calendarFeed.Entries.Count > 0)
			{
				foreach (Google.GData.Calendar.EventEntry entry in calendarFeed.Entries)
				{
					// Add throws on a duplicate key, so two entries whose self URI ends in the
					// same segment abort the whole load
					googleList.Add(getItemID(entry), entry);
				}
				if (calendarFeed.NextChunk != null)
				{
					query.Uri = new Uri(calendarFeed.NextChunk);
					calendarFeed = service.Query(query);
				}
				else
				{
					calendarFeed = null;
				}
			}
		}

		/// <summary>
		/// checks whether the calendar item is exists
		/// </summary>
		/// <param name="googleID">ID of calendar item</param>
		/// <returns>yes or no</returns>
		public bool Exists(string googleID)
		{
			return googleList.ContainsKey(googleID);
		}

		/// <summary>
		/// deletes a calendar item
		/// </summary>
		/// <param name="googleID">ID of calendar item</param>
		/// <returns>success</returns>
		public bool Delete(string googleID)
		{
			Google.GData.Calendar.EventEntry entry;
			if (googleList.TryGetValue(googleID, out entry))
			{
				entry.Delete();
				// the entry is deleted on the server first, then dropped from the internal list;
				// the result only reports the list removal
				return RemoveFromList(googleID);
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// removes a calendar item from the internal list
		/// </summary>
		/// <param name="googleID">ID of calendar item</param>
		/// <returns>success</returns>
		public bool RemoveFromList(string googleID)
		{
			return googleList.Remove(googleID);
		}

		/// <summary>
		/// provides a calendar item
		/// </summary>
		/// <param name="googleID">ID of calendar item</param>
		/// <returns>calendar item</returns>
		public CalendarItem getCalendarItem(string googleID)
		{
			Google.GData.Calendar.EventEntry entry;
			if (googleList.TryGetValue(googleID, out entry))
			{
				CalendarItem calendarItem = new CalendarItem();
				calendarItem.ID = googleID;
				calendarItem.Title = entry.Title.Text;
				calendarItem.Body = entry.Content.Content;
				if (entry.Locations.Count > 0)
				{
					calendarItem.Location = entry.Locations[0].ValueString;
				}
				if (entry.Times.Count > 0)
				{
					calendarItem.Start = entry.Times[0].StartTime;
					calendarItem.End = entry.Times[0].EndTime;
				}
				calendarItem.LastMod = entry.Updated;
				// a reminder is taken over only when reminders are synchronised and the entry
				// carries a non-negative minute value; otherwise Reminder stays false
				if (remind && entry.Reminder != null && entry.Reminder.Minutes >= 0)
				{
					calendarItem.Reminder = true;
					calendarItem.ReminderMinutesBeforeStart = entry.Reminder.Minutes;
				}
				return calendarItem;
			}
			return null;
		}

		/// <summary>
		/// updates a calendar item with values from calendar item of Outlook
		/// </summary>
		/// <param name="gItem">Google calendar item</param>
		/// <param name="oItem">Outlook calendar item</param>
		/// <returns>new Google calendar item</returns>
		public CalendarItem Update(CalendarItem gItem, CalendarItem oItem)
		{
			string googleID = gItem.ID;
			Google.GData.Calendar.EventEntry entry;
			if (googleList.TryGetValue(googleID, out entry))
			{
				entry.Title.Text = oItem.Title;
				entry.Content.Content = oItem.Body;
				entry.Locations.Clear();
				// an empty location leaves the location list empty; a null location is not equal
				// to "" and is added
				if (oItem.Location != "")
				{
					entry.Locations.Add(new Google.GData.Extensions.Where("", "", oItem.Location));
				}
				Google.GData.Extensions.When newTime = new Google.GData.Extensions.When();
				newTime.StartTime = oItem.Start;
				newTime.EndTime = oItem.End;
				entry.Times.Clear();
				entry.Times.Add(newTime);
				// the reminder is replaced only when reminders are synchronised and set in Outlook;
				// otherwise the existing Google reminder is kept
				if (remind && oItem.Reminder)
				{
					entry.Reminder = new Google.GData.Extensions.Reminder();
					entry.Reminder.Minutes = oItem.ReminderMinutesBeforeStart;
				}
				// Update returns the stored entry; its Updated time becomes the new LastMod so the
				// next sync sees both sides as equal
				entry = (Google.GData.Calendar.EventEntry)entry.Update();
				gItem.LastMod = entry.Updated;
			}
			return gItem;
		}

		/// <summary>
		/// provides all calendar items from the internal list
		/// * removes these from the internal list *
		/// </summary>
		/// <returns>calendar items</returns>
		public CalendarItem[] getAllCalendarItems()
		{
			// items are read before the list is cleared; after this call Exists finds nothing, so
			// this must run after all per-item synchronisation
			CalendarItem[] clist = new CalendarItem[googleList.Count];
			int count = 0;
			foreach (string googleKey in googleList.Keys)
			{
				clist[count] = getCalendarItem(googleKey);
				count++;
			}
			// clear list
			googleList.Clear();
			return clist;
		}

		/// <summary>
		/// creates a new calendar item
		/// </summary>
		/// <param name="calendarItem">calendar item</param>
		/// <returns>new Google calendar item</returns>
		public CalendarItem Create(CalendarItem calendarItem)
		{
			Google.GData.Calendar.EventEntry newEntry = new Google.GData.Calendar.EventEntry();
			newEntry.Title.Text = calendarItem.Title;
			newEntry.Content.Content = calendarItem.Body;
			if (calendarItem.Location != "")
			{
				newEntry.Locations.Add(new Google.GData.Extensions.Where("", "", calendarItem.Location));
			} 
			Google.GData.Extensions.When newTime = new Google.GData.Extensions.When();
			newTime.StartTime = calendarItem.Start;
			newTime.EndTime = calendarItem.End;
			newEntry.Times.Add(newTime);
			if (remind && calendarItem.Reminder)
			{
				newEntry.Reminder = new Google.GData.Extensions.Reminder();
				newEntry.Reminder.Minutes = calendarItem.ReminderMinutesBeforeStart;
			}
			// the returned entry is read back so ID and LastMod reflect what the server stored
			newEntry = (Google.GData.Calendar.EventEntry)service.Insert(new Uri(url), newEntry);
			// create new calendar item
			CalendarItem gItem = new CalendarItem();
			gItem.ID = getItemID(newEntry);
			gItem.Title = newEntry.Title.Text;
			gItem.Body = newEntry.Content.Content;
			if (newEntry.Locations.Count > 0)
			{
				gItem.Location = newEntry.Locations[0].ValueString;
			}
			if (newEntry.Times.Count > 0)
			{
				gItem.Start = newEntry.Times[0].StartTime;
				gItem.End = newEntry.Times[0].EndTime;
			}
			gItem.LastMod = newEntry.Updated;
			if (remind && newEntry.Reminder != null && newEntry.Reminder.Minutes >= 0)
			{
				gItem.Reminder = true;
				gItem.ReminderMinutesBeforeStart = newEntry.Reminder.Minutes;
			}
			return gItem;
		}

		/// <summary>
		/// reduce string to the actual ID of an calendar item
		/// </summary>
		/// <param name="entry">Google Entry</param>
		/// <returns>actual ID</returns>
		private string getItemID(Google.GData.Calendar.EventEntry entry)
		{
			// the ID is the last '/'-separated segment of the self URI
			string[] split = entry.SelfUri.Content.Split(new char[] { '/' });
			return split[split.Length - 1];
		}
	}
}
