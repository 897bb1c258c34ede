// Stand-in for the scheduler driver that runs on the home controller (a device): it keeps the
// entries in memory and answers the agent's commands as the controller does, with its
// notifications sent to the agent from a background thread. Sunrise and sunset follow a plain
// yearly curve rather than a place on the earth.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Xml;
using Control4.Common.Driver;

namespace Designer
{
	public class SchedulerDriver
	{
		private readonly AgentBase m_agent;
		private readonly XmlDocument m_doc = new XmlDocument();
		private readonly SortedDictionary<int, XmlElement> m_entries = new SortedDictionary<int, XmlElement>();
		private int m_lastID;

		/// <summary>
		/// Attaches itself to the agent, as the host does when it loads the agent.
		/// </summary>
		public SchedulerDriver(AgentBase agent)
		{
			m_agent = agent;
			agent.Driver = Handle;
		}

		public string Handle(string data)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(data);
			XmlElement command = doc.DocumentElement;
			switch (command.GetAttribute("name"))
			{
				case "GET_ALL_ENTRIES":
					StringBuilder all = new StringBuilder("<entries>");
					foreach (XmlElement stored in m_entries.Values)
						all.Append(WithNextOccurrence(stored).OuterXml);
					return all.Append("</entries>").ToString();

				case "GET_ENTRY":
					int id = int.Parse(Param(command, "EVENT_ID"));
					if (!m_entries.ContainsKey(id))
						return Failed(id);
					return "<event>" + WithNextOccurrence(m_entries[id]).InnerXml + "</event>";

				case "GET_ENTRY_OCCURRENCES":
					DateTime from = Date(command, "FROM_");
					DateTime to = Date(command, "TO_");
					StringBuilder occurrences = new StringBuilder("<occurrences>");
					foreach (XmlElement stored in m_entries.Values)
						foreach (DateTime time in Occurrences(stored))
						{
							if (time.Date > to)
								break;
							if (time.Date >= from)
								occurrences.AppendFormat("<entry>{0}{1}{2}</entry>", stored.SelectSingleNode("eventid").OuterXml,
									stored.SelectSingleNode("description").OuterXml, Time("entry_time", time));
						}
					return occurrences.Append("</occurrences>").ToString();

				case "GET_SUNRISE_SUNSET":
					DateTime day = new DateTime(int.Parse(Param(command, "year")), int.Parse(Param(command, "month")), int.Parse(Param(command, "day")));
					return string.Format("<sunrise_sunset><timezone>{0}</timezone>{1}{2}</sunrise_sunset>", TimeZoneInfo.Local.StandardName,
						Time("sunrise", day.AddMinutes(Sunrise(day))), Time("sunset", day.AddMinutes(Sunset(day))));

				case "ADD_ENTRY":
					XmlElement added = Entry(command);
					added.SelectSingleNode("eventid").InnerText = (++m_lastID).ToString();
					m_entries[m_lastID] = added;
					Notify("<entry_added>" + added.OuterXml + "</entry_added>");
					break;

				case "MODIFY_ENTRY":
					XmlElement modified = Entry(command);
					id = int.Parse(modified.SelectSingleNode("eventid").InnerText);
					if (!m_entries.ContainsKey(id))
						Notify(Failed(id));
					else
					{
						m_entries[id] = modified;
						Notify("<entry_modified>" + modified.OuterXml + "</entry_modified>");
					}
					break;

				case "DELETE_ENTRY":
					id = int.Parse(Param(command, "EVENT_ID"));
					Notify(m_entries.Remove(id) ? string.Format("<entry_deleted><eventid>{0}</eventid></entry_deleted>", id) : Failed(id));
					break;
			}
			return null;
		}

		private static string Param(XmlElement command, string name)
		{
			return command.SelectSingleNode("param[@name='" + name + "']").InnerText;
		}

		private static DateTime Date(XmlElement command, string prefix)
		{
			return new DateTime(int.Parse(Param(command, prefix + "YEAR")), int.Parse(Param(command, prefix + "MONTH")), int.Parse(Param(command, prefix + "DAY")));
		}

		private XmlElement Entry(XmlElement command)
		{
			XmlDocumentFragment fragment = m_doc.CreateDocumentFragment();
			fragment.InnerXml = Param(command, "ENTRY_XML");
			return (XmlElement)fragment.FirstChild;
		}

		private static string Failed(int id)
		{
			return string.Format("<command_failed><reason>There is no scheduled event with ID {0}.</reason></command_failed>", id);
		}

		private void Notify(string xml)
		{
			ThreadPool.QueueUserWorkItem(delegate { m_agent.OnDataFromDriver(xml); });
		}

		private static string Time(string name, DateTime time)
		{
			return string.Format("<{0}><year>{1}</year><month>{2}</month><day>{3}</day><hour>{4}</hour><min>{5}</min><timezone>{6}</timezone></{0}>",
				name, time.Year, time.Month, time.Day, time.Hour, time.Minute, TimeZoneInfo.Local.StandardName);
		}

		private XmlElement WithNextOccurrence(XmlElement stored)
		{
			XmlElement copy = (XmlElement)stored.CloneNode(true);
			foreach (DateTime time in Occurrences(stored))
			{
				if (time < DateTime.Now)
					continue;
				XmlDocumentFragment next = m_doc.CreateDocumentFragment();
				next.InnerXml = Time("next_occurrence", time);
				copy.AppendChild(next);
				break;
			}
			return copy;
		}

		/// <summary>
		/// Minutes after midnight; between about 5:15 in June and 7:45 in December.
		/// </summary>
		private static int Sunrise(DateTime day)
		{
			return 390 + Swing(day);
		}

		private static int Sunset(DateTime day)
		{
			return 1080 - Swing(day);
		}

		private static int Swing(DateTime day)
		{
			return (int)(75 * Math.Cos(2 * Math.PI * (day.DayOfYear + 10) / 365.25));
		}

		private static int Number(XmlNode entry, string path)
		{
			return int.Parse(entry.SelectSingleNode(path).InnerText);
		}

		/// <summary>
		/// An entry's times in order: from its start date at its time (offset 0 midnight, 1 sunrise,
		/// 2 sunset, plus its minutes), every rate days, weeks, months or years by its frequency (0
		/// never, 1 to 4 daily to yearly), up to its end date. None while it is disabled.
		/// </summary>
		private static IEnumerable<DateTime> Occurrences(XmlNode entry)
		{
			bool enabled;
			if (bool.TryParse(entry.SelectSingleNode("enabled").InnerText, out enabled) && !enabled)
				yield break;
			DateTime start = new DateTime(Number(entry, "start/start_date/start_year"), Number(entry, "start/start_date/start_month"), Number(entry, "start/start_date/start_day"));
			DateTime end = DateTime.MaxValue.Date;
			if (entry.SelectSingleNode("repeat/end_date") != null)
				end = new DateTime(Number(entry, "repeat/end_date/end_year"), Number(entry, "repeat/end_date/end_month"), Number(entry, "repeat/end_date/end_day"));
			int frequency = Number(entry, "repeat/frequency");
			int rate = Math.Max(1, Number(entry, "repeat/rate"));
			int offset = Number(entry, "start/offset");
			int offsetMinutes = Number(entry, "start/offset_minutes");
			for (int k = 0; frequency != 0 || k == 0; k++)
			{
				DateTime day = frequency == 1 ? start.AddDays(k * rate) : frequency == 2 ? start.AddDays(7 * k * rate)
					: frequency == 3 ? start.AddMonths(k * rate) : start.AddYears(k * rate);
				if (day > end)
					yield break;
				int minutes = offset == 1 ? Sunrise(day) : offset == 2 ? Sunset(day) : 0;
				yield return day.AddMinutes(minutes + offsetMinutes);
			}
		}
	}
}
