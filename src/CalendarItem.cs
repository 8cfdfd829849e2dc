using System;

namespace SyncCalendar
{
	/// <summary>
	/// Represents a calendar item with its properties
	/// </summary>
	public class CalendarItem
	{
		/// <summary>
		/// the short item ID as produced by the calendar that owns the item
		/// </summary>
		public string ID;
		public string Title;
		public string Body;
		public string Location;
		public DateTime Start;
		public DateTime End;
		public DateTime LastMod;
		public bool Reminder;
		public int ReminderMinutesBeforeStart;
	}
}
