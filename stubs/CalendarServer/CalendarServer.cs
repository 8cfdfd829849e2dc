// Stand-in for Google's calendar feed and its sign-in: a small Atom feed server on 127.0.0.1 that
// accepts one user and password (HTTP Basic) and keeps its entries in memory while it runs.
// Usage: CalendarServer PORT USER PASSWORD; a feed URL is http://127.0.0.1:PORT/calendar/feeds/USER/private/full
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace CalendarServer
{
	public static class Program
	{
		private const int PageSize = 5;
		private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
		private static readonly XNamespace Gd = "http://schemas.google.com/g/2005";
		private static List<XElement> entries = new List<XElement>();

		public static void Main(string[] args)
		{
			string authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(args[1] + ":" + args[2]));
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
			listener.Start();
			Console.WriteLine("Calendar feed server on http://127.0.0.1:" + args[0] + "/");
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					if (context.Request.Headers["Authorization"] != authorization)
					{
						context.Response.StatusCode = 401;
					}
					else
					{
						Handle(context.Request, context.Response);
					}
				}
				catch (Exception e)
				{
					context.Response.StatusCode = 400;
					Console.WriteLine(e.Message);
				}
				context.Response.Close();
			}
		}

		/// <summary>
		/// GET reads a feed page by page, POST adds an entry to a feed, PUT and DELETE change an entry at its own URL
		/// </summary>
		private static void Handle(HttpListenerRequest request, HttpListenerResponse response)
		{
			string url = request.Url.GetLeftPart(UriPartial.Path);
			int index = entries.FindIndex(entry => Path(entry) == request.Url.AbsolutePath);
			XElement answer;
			switch (request.HttpMethod)
			{
				case "GET":
					DateTime startMin = XmlConvert.ToDateTime(request.QueryString["start-min"] ?? "0001-01-01T00:00:00Z", XmlDateTimeSerializationMode.Utc);
					int start = int.Parse(request.QueryString["start-index"] ?? "1");
					List<XElement> found = entries.Where(entry => Path(entry).StartsWith(request.Url.AbsolutePath + "/")
						&& ((DateTime?)entry.Element(Gd + "when")?.Attribute("startTime"))?.ToUniversalTime() >= startMin).ToList();
					answer = new XElement(Atom + "feed", new XElement(Atom + "id", url), new XElement(Atom + "title", "Calendar"),
						new XElement(Atom + "updated", Now()), Link("self", url), found.Skip(start - 1).Take(PageSize));
					if (start - 1 + PageSize < found.Count)
					{
						answer.Add(Link("next", url + "?start-index=" + (start + PageSize)));
					}
					break;
				case "POST":
					answer = Read(request);
					url += "/" + Guid.NewGuid().ToString("N");
					answer.AddFirst(new XElement(Atom + "id", url), Link("self", url), Link("edit", url));
					entries.Add(answer);
					response.StatusCode = 201;
					break;
				case "PUT":
					answer = Read(request);
					answer.AddFirst(entries[index].Element(Atom + "id"), entries[index].Elements(Atom + "link"));
					entries[index] = answer;
					break;
				case "DELETE":
					entries.RemoveAt(index);
					return;
				default:
					throw new InvalidOperationException(request.HttpMethod);
			}
			response.ContentType = "application/atom+xml";
			using (Stream stream = response.OutputStream)
			{
				answer.Save(stream);
			}
		}

		/// <summary>
		/// reads an entry from the request and stamps it with the time of this write
		/// </summary>
		private static XElement Read(HttpListenerRequest request)
		{
			XElement entry = XElement.Load(request.InputStream);
			entry.Elements(Atom + "id").Concat(entry.Elements(Atom + "link")).Concat(entry.Elements(Atom + "updated")).Remove();
			entry.AddFirst(new XElement(Atom + "updated", Now()));
			return entry;
		}

		private static string Now()
		{
			return XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc);
		}

		private static XElement Link(string rel, string href)
		{
			return new XElement(Atom + "link", new XAttribute("rel", rel), new XAttribute("href", href));
		}

		private static string Path(XElement entry)
		{
			return new Uri(entry.Element(Atom + "id").Value).AbsolutePath;
		}
	}
}
