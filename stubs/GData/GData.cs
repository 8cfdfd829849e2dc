// Stand-in for the GData client library, which no registry here serves: only the members that
// GoogleCalendar.cs calls. It speaks Atom over HTTP to the feed URL and signs every request with the
// user and password given to setUserCredentials (HTTP Basic).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace Google.GData.Client
{
	/// <summary>
	/// an answer that is not a success, or a server that cannot be reached
	/// </summary>
	public class GDataRequestException : Exception
	{
		public GDataRequestException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	public class AtomText
	{
		public string Text;
	}

	public class AtomValue
	{
		public string Content;
	}
}

namespace Google.GData.Extensions
{
	public class Where
	{
		public string ValueString;

		public Where(string rel, string label, string valueString)
		{
			ValueString = valueString;
		}
	}

	public class When
	{
		public DateTime StartTime;
		public DateTime EndTime;
	}

	/// <summary>
	/// a fresh reminder carries no minutes and is not sent
	/// </summary>
	public class Reminder
	{
		public int Minutes = -1;
	}
}

namespace Google.GData.Calendar
{
	using Google.GData.Client;
	using Google.GData.Extensions;

	public class CalendarService
	{
		private string credentials;

		public CalendarService(string applicationName)
		{
		}

		public void setUserCredentials(string user, string pass)
		{
			credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + pass));
		}

		/// <summary>
		/// loads one page of the feed; entries that start before StartTime are left out
		/// </summary>
		public EventFeed Query(EventQuery query)
		{
			string url = query.Uri.AbsoluteUri + (query.Uri.Query == "" ? "?" : "&") + "start-min="
				+ Uri.EscapeDataString(XmlConvert.ToString(query.StartTime, XmlDateTimeSerializationMode.Utc));
			return new EventFeed(this, Send("GET", new Uri(url), null));
		}

		/// <returns>the entry as the server stored it</returns>
		public EventEntry Insert(Uri uri, EventEntry entry)
		{
			return new EventEntry(this, Send("POST", uri, entry.ToXml()));
		}

		internal XElement Send(string method, Uri uri, XElement body)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
			request.Method = method;
			request.Headers[HttpRequestHeader.Authorization] = "Basic " + credentials;
			try
			{
				if (body != null)
				{
					request.ContentType = "application/atom+xml";
					using (Stream stream = request.GetRequestStream())
					{
						body.Save(stream);
					}
				}
				using (WebResponse response = request.GetResponse())
				using (Stream stream = response.GetResponseStream())
				{
					return method == "DELETE" ? null : XElement.Load(stream);
				}
			}
			catch (WebException e)
			{
				throw new GDataRequestException(method + " " + uri + ": " + e.Message, e);
			}
		}
	}

	public class EventQuery
	{
		public Uri Uri;
		public DateTime StartTime;
	}

	public class EventFeed
	{
		public List<EventEntry> Entries = new List<EventEntry>();
		/// <summary>
		/// URL of the next page, or null on the last page
		/// </summary>
		public string NextChunk;

		internal EventFeed(CalendarService service, XElement feed)
		{
			foreach (XElement entry in feed.Elements(EventEntry.Atom + "entry"))
			{
				Entries.Add(new EventEntry(service, entry));
			}
			NextChunk = EventEntry.Link(feed, "next");
		}
	}

	public class EventEntry
	{
		internal static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
		internal static readonly XNamespace Gd = "http://schemas.google.com/g/2005";

		private CalendarService service;
		private string editUri;

		public AtomText Title = new AtomText();
		public AtomValue Content = new AtomValue();
		public List<Where> Locations = new List<Where>();
		public List<When> Times = new List<When>();
		public Reminder Reminder;
		/// <summary>
		/// the server's time of the last write, as local time
		/// </summary>
		public DateTime Updated;
		public AtomValue SelfUri = new AtomValue();

		public EventEntry()
		{
		}

		internal EventEntry(CalendarService service, XElement entry)
		{
			this.service = service;
			Title.Text = (string)entry.Element(Atom + "title");
			Content.Content = (string)entry.Element(Atom + "content");
			Updated = ToTime(entry.Element(Atom + "updated").Value);
			SelfUri.Content = Link(entry, "self");
			editUri = Link(entry, "edit");
			foreach (XElement where in entry.Elements(Gd + "where"))
			{
				Locations.Add(new Where("", "", (string)where.Attribute("valueString")));
			}
			foreach (XElement when in entry.Elements(Gd + "when"))
			{
				Times.Add(new When { StartTime = ToTime((string)when.Attribute("startTime")), EndTime = ToTime((string)when.Attribute("endTime")) });
			}
			XElement reminder = entry.Element(Gd + "reminder");
			if (reminder != null)
			{
				Reminder = new Reminder { Minutes = (int)reminder.Attribute("minutes") };
			}
		}

		/// <returns>the entry as the server stored it</returns>
		public EventEntry Update()
		{
			return new EventEntry(service, service.Send("PUT", new Uri(editUri), ToXml()));
		}

		public void Delete()
		{
			service.Send("DELETE", new Uri(editUri), null);
		}

		internal XElement ToXml()
		{
			return new XElement(Atom + "entry",
				new XElement(Atom + "title", Title.Text),
				new XElement(Atom + "content", Content.Content),
				Locations.Select(where => new XElement(Gd + "where", new XAttribute("valueString", where.ValueString ?? ""))),
				Times.Select(when => new XElement(Gd + "when",
					new XAttribute("startTime", XmlConvert.ToString(when.StartTime, XmlDateTimeSerializationMode.Local)),
					new XAttribute("endTime", XmlConvert.ToString(when.EndTime, XmlDateTimeSerializationMode.Local)))),
				Reminder != null && Reminder.Minutes >= 0 ? new XElement(Gd + "reminder", new XAttribute("minutes", Reminder.Minutes)) : null);
		}

		internal static string Link(XElement element, string rel)
		{
			return element.Elements(Atom + "link").Where(link => (string)link.Attribute("rel") == rel)
				.Select(link => (string)link.Attribute("href")).FirstOrDefault();
		}

		private static DateTime ToTime(string text)
		{
			return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.Local);
		}
	}
}
