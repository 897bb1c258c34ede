/*
 * Holds one scheduler entry: its identity, a start date with a minute offset counted from
 * midnight, sunrise or sunset, a repeat rule and an end date. ToXml and FromXml convert the entry
 * to and from an entry element. Category, hidden, locked and the next occurrence have no setters,
 * so FromXml is their only source. ToString(format) turns the same fields into column text for
 * display and into fixed-width or round-trip keys for sorting.
 */
using System;
using System.IO;
using System.Xml;
using Control4.Designer.Interfaces;

namespace jalletia
{
	/// <summary>
	/// Encapsulation of a schedule event entry
	/// </summary>
	public class ScheduledEntry : IScheduledEntry
	{
		public ScheduledEntry() {}

		/// <summary>
		/// Stores the two minute counts that the timeSorting key adds to sunrise and sunset
		/// offsets. Entries made with the parameterless constructor use zero for both.
		/// </summary>
		public ScheduledEntry(int sunriseTime, int sunsetTime)
		{
			m_sunriseTime = sunriseTime;
			m_sunsetTime = sunsetTime;
		}

		public override string ToString()
		{
			return Description;
		}

		/// <summary>
		/// Picks the text for one column by format name. An unlisted format keeps the Description,
		/// and so do "time" and "timeSorting" when OffsetType is outside the three cases. A
		/// Frequency outside the four named ones leaves the unit empty.
		/// </summary>
		public string ToString(string format)
		{
			string retVal = Description;
			const string time_format = "time";
			const string start_format = "start";
			const string end_format = "end";
			const string repeat_format = "repeat";
			const string next_format = "next";
			const string time_sorting_format = "timeSorting";
			const string start_sorting_format = "startSorting";
			const string end_sorting_format = "endSorting";
			const string next_sorting_format = "nextSorting";
            
			switch (format)
			{
				case time_format:
					switch (OffsetType)
					{
						case OffsetType.Midnight:
							// Midnight offsets are minutes past midnight: 390 is added to
							// DateTime.MinValue to give 6:30, printed in the current culture's
							// short time form.
							TimeSpan span = new TimeSpan(0, OffsetMinutes, 0);
							DateTime dt = DateTime.MinValue+span;
							retVal = dt.ToShortTimeString();
							break;

						case OffsetType.Sunrise:
							// A negative offset is shown as a positive count before the event, so
							// -15 gives "15 min before sunrise".
							if (OffsetMinutes == 0)
								retVal = "Sunrise";
							else if (OffsetMinutes > 0)
								retVal = string.Format("{0} min after sunrise", OffsetMinutes);
							else
								retVal = string.Format("{0} min before sunrise", OffsetMinutes*-1);
							break;

						case OffsetType.Sunset:
							if (OffsetMinutes == 0)
								retVal = "Sunset";
							else if (OffsetMinutes > 0)
								retVal = string.Format("{0} min after sunset", OffsetMinutes);
							else
								retVal = string.Format("{0} min before sunset", OffsetMinutes*-1);
							break;
					}
					break;

				// Sunrise and sunset entries sort by their actual minute: a sunrise of 360 with an
				// offset of -15 gives "0345", four digits so that the text sorts in time order.
				case time_sorting_format:
					switch (OffsetType)
					{
						case OffsetType.Midnight:
							// Midnight entries sort by their own minute count, so an offset of 390
							// gives "0390".
							retVal = OffsetMinutes.ToString("D4");
							break;

						case OffsetType.Sunrise:
							retVal = (OffsetMinutes+m_sunriseTime).ToString("D4");
							break;

						case OffsetType.Sunset:
							retVal = (OffsetMinutes+m_sunsetTime).ToString("D4");
							break;
					}
					break;

				case start_format:
					retVal = StartDate.ToShortDateString();
					break;

				case end_format:
					// An EndDate equal to DateTime.MinValue marks an entry with no end date. ToXml
					// keeps the same rule by leaving out end_date, and FromXml restores MinValue
					// when end_date is missing.
					retVal = (EndDate == System.DateTime.MinValue) ? "None" : EndDate.ToShortDateString();
					break;

				case start_sorting_format:
					// The round-trip "o" form puts the year first and uses fixed widths, so the
					// text sorts in date order.
					retVal = StartDate.ToString("o");
					break;

				case end_sorting_format:
					retVal = (EndDate == System.DateTime.MinValue) ? "None" : EndDate.ToString("o");
					break;

				case repeat_format:
					if (Frequency != Frequency.Never)
					{
						string freq = "";
						switch (Frequency)
						{
							case Frequency.Daily:
								freq = "day";
								break;

							case Frequency.Weekly:
								freq = "week";
								break;

							case Frequency.Monthly:
								freq = "month";
								break;

							case Frequency.Yearly:
								freq = "year";
								break;
						}

						// A weekly entry with Rate 2 reads "Every 2 weeks", and a Rate of 1 or
						// less reads "Every week".
						if (Rate > 1)
							retVal = String.Format("Every {0} {1}s", Rate, freq);
						else
							retVal = String.Format("Every {0}", freq);
					}
					else
						retVal = "Never";
					break;

				case next_format:
					// With no next occurrence the text is "expired" when Enabled is true and
					// "disabled" otherwise. A dated entry appends the stored time zone text.
					if (NextOccurrence != null)
					{
						retVal = NextOccurrence.DateTime.ToString("f");
						retVal += " " + NextOccurrence.Timezone;
					}
					else if (Enabled)
						retVal = "expired";
					else
						retVal = "disabled";
					break;

				case next_sorting_format:
					// Uses the same "o" form as the start and end keys. In ordinal order the words
					// "expired" and "disabled" come after digits, so entries with no next
					// occurrence follow dated ones.
					if (NextOccurrence != null)
						retVal = NextOccurrence.DateTime.ToString("o");	
					else if (Enabled)
						retVal = "expired";
					else
						retVal = "disabled";
					break;
			}			
			return retVal;
		}

		public int ID
		{
			get { return m_id; }
			set { m_id = value; }
		}

		public int CreatorID
		{
			get { return m_creator_id; }
			set { m_creator_id = value; }
		}

		public string GetDescription()
		{
			return m_description;
		}

		public string Description
		{
			get { return m_description; }
			set { m_description = value; }
		}

		public DateTime GetStartDate()
		{
			// Adds OffsetMinutes to StartDate as minutes after midnight, whatever OffsetType
			// holds. A start of 1 May with offset 390 gives 1 May 06:30, and an offset of -15
			// gives 23:45 on the day before.
			return m_startDate + new TimeSpan(0, m_offsetMinutes, 0);
		}

		public System.DateTime StartDate
		{
			get { return m_startDate; }
			set { m_startDate = value; }
		}

		public System.DateTime EndDate
		{
			get { return m_endDate; }
			set { m_endDate = value; }
		}

		public StartPeriod StartPeriod
		{
			get { return m_startPeriod; }
			set { m_startPeriod = value; }
		}

		public int StartDay
		{
			get { return m_startDay; }
			set { m_startDay = value; }
		}

		public OffsetType OffsetType
		{
			get { return m_offset; }
			set { m_offset = value; }
		}

		public int OffsetMinutes
		{
			get { return m_offsetMinutes; }
			set { m_offsetMinutes = value; }
		}

		public int RandomMinutes
		{
			get { return m_randomMinutes; }
			set { m_randomMinutes = value; }
		}

		public string GetFrequency()
		{
			return m_frequency.ToString();
		}

		public Frequency Frequency
		{
			get { return m_frequency; }
			set { m_frequency = value; }
		}

		public int Rate
		{
			get { return m_rate; }
			set { m_rate = value; }
		}

		public Days Days
		{
			get  { return m_days; }
			set  { m_days = value; }
		}

		public System.DateTime GetNextOccurance()
		{
			// Requires NextOccurrence to be set. It stays null until FromXml finds a
			// next_occurrence element, and while it is null this dereference throws
			// NullReferenceException.
			return m_nextOccurrence.DateTime;
		}

		public NextOccurrenceData NextOccurrence
		{
			get { return m_nextOccurrence; }
		}

		public bool Locked
		{
			get { return m_Locked; }
		}

		public bool Enabled
		{
			get { return enabled_; }
			set { enabled_ = value; }
		}

		public bool Hidden
		{
			get { return hidden_; }
		}

		public string Category
		{
			get { return category_; }
		}

		/// <summary>
		/// Builds one entry element in memory and returns its text. Dates are written as separate
		/// day, month and year fields, so any time of day on StartDate or EndDate is dropped and
		/// FromXml rebuilds them at midnight. Enums are written as their integer values. FromXml
		/// also reads hidden and next_occurrence, which this writer does not emit.
		/// </summary>
		public string ToXml()
		{
			StringWriter strwr = new StringWriter();
			XmlTextWriter writer = new XmlTextWriter(strwr);
			writer.WriteStartElement("entry");
			{
				// Event info
				writer.WriteElementString("eventid", m_id.ToString());
				writer.WriteElementString("description", m_description);
				writer.WriteElementString("category", Category);
				writer.WriteElementString("enabled", Enabled.ToString());
				writer.WriteElementString("locked", m_Locked.ToString());
				writer.WriteElementString("creatorid", m_creator_id.ToString());

				writer.WriteStartElement("start");
				{
					writer.WriteElementString("offset", ((int)OffsetType).ToString());
					writer.WriteElementString("offset_minutes", m_offsetMinutes.ToString());  
					writer.WriteStartElement("start_date");
					writer.WriteElementString("start_day", m_startDate.Day.ToString());
					writer.WriteElementString("start_month", m_startDate.Month.ToString());
					writer.WriteElementString("start_year", m_startDate.Year.ToString());
					writer.WriteElementString("start_period", ((int)m_startPeriod).ToString());
					writer.WriteElementString("start_weekday", m_startDay.ToString());
					writer.WriteEndElement();
					writer.WriteElementString("randomize", m_randomMinutes.ToString());
				}
				writer.WriteEndElement();
      
				// Repeat info				
				writer.WriteStartElement("repeat");
				{
					writer.WriteElementString("frequency", ((int)m_frequency).ToString());
					writer.WriteElementString("rate", m_rate.ToString());
					writer.WriteElementString("daymask", ((int)m_days).ToString());
					
					if (m_endDate != System.DateTime.MinValue)	
					{
						// Has an End date
						writer.WriteStartElement("end_date");
						writer.WriteElementString("end_day", m_endDate.Day.ToString());
						writer.WriteElementString("end_month", m_endDate.Month.ToString());
						writer.WriteElementString("end_year", m_endDate.Year.ToString());
						writer.WriteEndElement();
					}
					
				}
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.Close();

			return strwr.ToString();
		}
   
		/// <summary>
		/// Overwrites the fields from an entry element shaped like ToXml's output. Enabled, hidden
		/// and locked are each parsed inside their own try. An XmlException there leaves that flag
		/// at its current value, which on a new entry is true for enabled and false for the other
		/// two, and reading carries on.
		/// </summary>
		public void FromXml(XmlNode node)
		{
			// Event Info
			m_id = XmlConvert.ToInt32(node.SelectSingleNode("eventid"));
			m_creator_id = XmlConvert.ToInt32(node.SelectSingleNode("creatorid"));
			m_description = XmlConvert.ToText(node.SelectSingleNode("description"));
			{
				// Category
				category_ = XmlConvert.ToText(node.SelectSingleNode("category"));

				// Enabled/Disabled state
				try {enabled_ = XmlConvert.ToBoolean(node.SelectSingleNode("enabled"));}
				catch (XmlException) { }

				// Hidden state
				try {hidden_ = XmlConvert.ToBoolean(node.SelectSingleNode("hidden"));}
				catch (XmlException) { }

				// Locked state
				try {m_Locked = XmlConvert.ToBoolean(node.SelectSingleNode("locked"));}
				catch (XmlException) { }

				// Starting time
				m_offset = (OffsetType)XmlConvert.ToInt32(node.SelectSingleNode("start/offset"));
				m_offsetMinutes = XmlConvert.ToInt32(node.SelectSingleNode("start/offset_minutes"));

				int  day = XmlConvert.ToInt32(node.SelectSingleNode("start/start_date/start_day"));
				int  month = XmlConvert.ToInt32(node.SelectSingleNode("start/start_date/start_month"));
				int  year = XmlConvert.ToInt32(node.SelectSingleNode("start/start_date/start_year"));
				m_startDate = new DateTime(year, month, day, 0, 0, 0);
				m_randomMinutes = XmlConvert.ToInt32(node.SelectSingleNode("start/randomize"));
				// These integers are cast to their enums with no range check, so an unknown number
				// becomes an unnamed enum value.
				m_startPeriod = (StartPeriod)XmlConvert.ToInt32(node.SelectSingleNode("start/start_date/start_period"));
				m_startDay = XmlConvert.ToInt32(node.SelectSingleNode("start/start_date/start_weekday"));
        
				// Repeat info
				m_rate = XmlConvert.ToInt32(node.SelectSingleNode("repeat/rate"));
				m_frequency = (Frequency)XmlConvert.ToInt32(node.SelectSingleNode("repeat/frequency"));
				m_days = (Days)XmlConvert.ToInt32(node.SelectSingleNode("repeat/daymask"));
			
				// A missing end_date resets m_endDate to MinValue instead of keeping an earlier
				// value.
				if (node.SelectSingleNode("repeat/end_date") != null)
				{
					day	= XmlConvert.ToInt32(node.SelectSingleNode("repeat/end_date/end_day"));
					month = XmlConvert.ToInt32(node.SelectSingleNode("repeat/end_date/end_month"));
					year = XmlConvert.ToInt32(node.SelectSingleNode("repeat/end_date/end_year"));
					m_endDate = new DateTime(year, month, day, 0, 0, 0);
				}
				else
					m_endDate = System.DateTime.MinValue;
			}

			// A missing next_occurrence clears any earlier value to null, which ToString("next")
			// then shows as expired or disabled.
			XmlNode nextOcc = node.SelectSingleNode("next_occurrence");
			if (nextOcc != null)
			{
				int year = XmlConvert.ToInt32(nextOcc.SelectSingleNode("year"));
				int month = XmlConvert.ToInt32(nextOcc.SelectSingleNode("month"));
				int day = XmlConvert.ToInt32(nextOcc.SelectSingleNode("day"));
				int hour = XmlConvert.ToInt32(nextOcc.SelectSingleNode("hour"));
				int min = XmlConvert.ToInt32(nextOcc.SelectSingleNode("min"));
				string tz = XmlConvert.ToText(nextOcc.SelectSingleNode("timezone"));

				m_nextOccurrence = new NextOccurrenceData();
				m_nextOccurrence.DateTime = new DateTime(year, month, day, hour, min, 0);
				m_nextOccurrence.Timezone = tz;
			}
			else
				m_nextOccurrence = null;
		}
       
		/// <summary>
		/// Holds the next run's date and time to the minute, plus the time zone text as read from
		/// XML. ToString("next") prints both.
		/// </summary>
		public class NextOccurrenceData
		{
			public DateTime DateTime;
			public string Timezone;
		}

		private int m_sunriseTime;
		private int m_sunsetTime;
		private int m_id;
		private int m_creator_id;
		private string m_description		="";
		private System.DateTime m_startDate		=System.DateTime.MinValue;
		private System.DateTime m_endDate		=System.DateTime.MinValue;
		private StartPeriod m_startPeriod;
		private int m_startDay;
		private OffsetType m_offset;
		private int m_offsetMinutes;
		private int m_randomMinutes;
		private Frequency m_frequency;
		private int m_rate;
		private Days m_days;
		private string category_	="";
		/// <summary>
		/// A new entry counts as enabled until FromXml reads an enabled element that parses.
		/// </summary>
		private bool enabled_		=true;
		private bool m_Locked;
		private bool hidden_;
		private NextOccurrenceData m_nextOccurrence;
	}
}
