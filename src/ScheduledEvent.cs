/*
 * Holds one schedule entry's timing rules (start date, offset from midnight, sunrise or sunset,
 * repeat frequency and rate, weekday mask, optional end date) and turns them into display text or
 * an XML event element. ToString(format) renders one field per format key and falls back to the
 * description. ToXml writes the fields as nested elements with enums as integers, and FromXml
 * reads the same paths back, plus an optional next_occurence element that ToXml never writes.
 * Throughout, a DateTime.MinValue end date stands for no end.
 */
using System;
using System.IO;
using System.Xml;

namespace jalletia
{
	public class ScheduledEvent
	{
		#region Constructors and Destructor
		
		public ScheduledEvent() : base()
		{

		}
		#endregion Constructors and Destructor

		#region Public Methods
		public override string ToString()
		{
			return this.Description;
		}
		/// <summary>
		/// Each known format key renders one field as display text; an unknown key returns the
		/// description unchanged.
		/// </summary>
		public string ToString(string format)
		{
			string result = this.Description;
			switch(format)
			{
				case "time":
					switch (this.OffsetType)
					{
						case OffsetType.Midnight:
								// For Midnight the offset counts minutes from midnight, so 390
								// adds 6 h 30 min to DateTime.MinValue and prints as 6:30 in the
								// short time pattern, with only the time part shown.
								TimeSpan span = new TimeSpan(0, this.OffsetMinutes, 0);
								DateTime time = DateTime.MinValue + span;
								result = time.ToShortTimeString();
								break;
						case OffsetType.Sunrise:
								// A negative offset is before the event, so -15 prints as 15 min
								// before sunrise.
								if (this.OffsetMinutes == 0)
						result = "Sunrise";
					else if (this.OffsetMinutes > 0)
						result = string.Format("{0} min after sunrise", this.OffsetMinutes);
					else
						result = string.Format("{0} min before sunrise", this.OffsetMinutes * -1);
								break;
						case OffsetType.Sunset:
								if (this.OffsetMinutes == 0)
						result = "Sunset";
					else if (this.OffsetMinutes > 0)
						result = string.Format("{0} min after sunset", this.OffsetMinutes);
					else
						result = string.Format("{0} min before sunset", this.OffsetMinutes * -1);
								break;
					}
					break;
				case "start":
					result = this.StartDate.ToShortDateString();
					break;
				case "end":
					// DateTime.MinValue marks a missing end date, the same rule ToXml and FromXml
					// follow.
					result = (this.EndDate == DateTime.MinValue ? "None" : this.EndDate.ToShortDateString());
					break;
				case "repeat":
					if (this.Frequency == Frequency.Never)
						result = "Never";
					else
					{
						// A frequency not listed below leaves this empty.
						string timeFormat="";
						switch (this.Frequency)
						{
							case Frequency.Daily:
								   timeFormat = "day";
								   break;
							case Frequency.Weekly:
								   timeFormat = "week";
								   break;
							case Frequency.Monthly:
								  timeFormat = "month";
								  break;
							case Frequency.Yearly:
								  timeFormat = "year";
								  break;
						}
						// Rate 3 with Weekly gives Every 3 weeks; a rate of 1 or less gives Every
						// week with no number.
						if (this.Rate > 1)
							result = string.Format("Every {0} {1}s", this.Rate, timeFormat);
						else
							result = string.Format("Every {0}", timeFormat);
					}
					break;
				case "next":
					// NextOccurence is null unless FromXml found a next_occurence element; when
					// set, it prints in the full date-time pattern followed by its timezone text.
					if (this.NextOccurence != null)
						result = string.Format("{0} {1}", this.NextOccurence.DateTime.ToString("f"), this.NextOccurence.Timezone);
					else
						result = "expired";
					break;
				default:
					break;
			}
			return result;
		}
		#endregion Public Methods
		#region Public Properties
		public int ID
		{
			get
			{
				return this.m_id;
			}
			set
			{
				this.m_id = value;
			}
		}
		public string Description
		{
			get
			{
				return this.m_description;
			}
			set
			{
				this.m_description = value;
			}
		}
		public DateTime StartDate
		{
			get
			{
				return this.m_startDate;
			}
			set
			{
				this.m_startDate = value;
			}
		}
		public DateTime EndDate
		{
			get
			{
				return this.m_endDate;
			}
			set
			{
				this.m_endDate = value;
			}
		}
		public StartPeriod StartPeriod
		{
			get
			{
				return this.m_startPeriod;
			}
			set
			{
				this.m_startPeriod = value;
			}
		}
		public int StartDay
		{
			get
			{
				return this.m_startDay;
			}
			set
			{
				this.m_startDay = value;
			}
		}
		public OffsetType OffsetType
		{
			get
			{
				return this.m_offset;
			}
			set
			{
				this.m_offset = value;
			}
		}
		public int OffsetMinutes
		{
			get
			{
				return this.m_offsetMinutes;
			}
			set
			{
				this.m_offsetMinutes = value;
			}
		}
		public int RandomMinutes
		{
			get
			{
				return this.m_randomMinutes;
			}
			set
			{
				this.m_randomMinutes = value;
			}
		}
		public Frequency Frequency
		{
			get
			{
				return this.m_frequency;
			}
			set
			{
				this.m_frequency = value;
			}
		}
		public int Rate
		{
			get
			{
				return this.m_rate;
			}
			set
			{
				this.m_rate = value;
			}
		}
		public Days Days
		{
			get
			{
				return this.m_days;
			}
			set
			{
				this.m_days = value;
			}
		}
		/// <summary>
		/// Read-only: only FromXml creates or clears it.
		/// </summary>
		public NextOccurenceData NextOccurence
		{
			get
			{
				return this.m_nextOccurence;
			}
		}
		#endregion Public Properties
		#region Private Fields
		private int m_id;
		/// <summary>
		/// Empty rather than null so ToString returns text for a new event.
		/// </summary>
		private string m_description = "";
		private DateTime m_startDate = DateTime.MinValue;
		/// <summary>
		/// MinValue means the event has no end date.
		/// </summary>
		private DateTime m_endDate = DateTime.MinValue;
		private StartPeriod m_startPeriod;
		private int m_startDay;
		private OffsetType m_offset;
		private int m_offsetMinutes;
		private int m_randomMinutes;
		private Frequency m_frequency;
		private int m_rate;
		private Days m_days;
		private NextOccurenceData m_nextOccurence;
		#endregion Private Fields

		#region XML Methods

		/// <summary>
		/// Builds the event element in a StringWriter. Enums are written as integers and each date
		/// as separate day, month and year elements, so any time of day is dropped. The end_date
		/// group is written only when EndDate is set. The writer is closed before the string is
		/// read so every open element is ended and flushed.
		/// </summary>
		public string  ToXml() 
		{	 
			StringWriter	stWriter	= new StringWriter();
			XmlTextWriter	xWriter		= new XmlTextWriter(stWriter);
			
			xWriter.WriteStartElement("event");
			xWriter.WriteElementString("eventid", ID.ToString());
			xWriter.WriteElementString("description", Description);
			// The start group holds offset, offset_minutes, the nested start_date group and
			// randomize; FromXml reads them back by these same paths.
			xWriter.WriteStartElement("start");
			xWriter.WriteElementString("offset", ((int) OffsetType).ToString());
			xWriter.WriteElementString("offset_minutes", OffsetMinutes.ToString());
			xWriter.WriteStartElement("start_date");
			xWriter.WriteElementString("start_day", StartDate.Day.ToString());
			xWriter.WriteElementString("start_month", StartDate.Month.ToString());
			xWriter.WriteElementString("start_year", StartDate.Year.ToString());
			xWriter.WriteElementString("start_period", ((int) StartPeriod).ToString());
			xWriter.WriteElementString("start_weekday", StartDay.ToString());
			xWriter.WriteEndElement();
			xWriter.WriteElementString("randomize", RandomMinutes.ToString());
			xWriter.WriteEndElement();
			xWriter.WriteStartElement("repeat");
			xWriter.WriteElementString("frequency", ((int) Frequency).ToString());
			xWriter.WriteElementString("rate", Rate.ToString());
			xWriter.WriteElementString("daymask", ((int) Days).ToString());
			if (EndDate != DateTime.MinValue)
			{
				xWriter.WriteStartElement("end_date");
				xWriter.WriteElementString("end_day", EndDate.Day.ToString());
				xWriter.WriteElementString("end_month", EndDate.Month.ToString());
				xWriter.WriteElementString("end_year", EndDate.Year.ToString());
				xWriter.WriteEndElement();
			}
			xWriter.WriteEndElement();
			xWriter.WriteEndElement();
			xWriter.Close();

			return stWriter.ToString();
		}
 
		
		/// <summary>
		/// Expects the event element as ToXml writes it, with every path relative to it. Dates are
		/// rebuilt at midnight. A missing end_date resets EndDate to MinValue and a missing
		/// next_occurence resets NextOccurence to null, so values from an earlier load do not
		/// linger.
		/// </summary>
		public void FromXml(XmlNode node)
		{
			m_id = XmlConvert.ToInt32(node.SelectSingleNode("eventid"));
			m_description = XmlConvert.ToText(node.SelectSingleNode("description"));
			m_offset = (OffsetType) XmlConvert.ToInt32(node.SelectSingleNode("start/offset"));
			m_offsetMinutes = XmlConvert.ToInt32(node.SelectSingleNode("start/offset_minutes"));
			int day, month, year;
			day = XmlConvert.ToInt32(node.SelectSingleNode("start/start_date/start_day"));
			month = XmlConvert.ToInt32(node.SelectSingleNode("start/start_date/start_month"));
			year = XmlConvert.ToInt32(node.SelectSingleNode("start/start_date/start_year"));
			m_startDate = new DateTime(year, month, day, 0, 0, 0);
			m_randomMinutes = XmlConvert.ToInt32(node.SelectSingleNode("start/randomize"));
			// start_period and start_weekday sit inside start_date, matching the nesting in ToXml.
			m_startPeriod = (StartPeriod) XmlConvert.ToInt32(node.SelectSingleNode("start/start_date/start_period"));
			m_startDay = XmlConvert.ToInt32(node.SelectSingleNode("start/start_date/start_weekday"));
			m_rate = XmlConvert.ToInt32(node.SelectSingleNode("repeat/rate"));
			m_frequency = (Frequency) XmlConvert.ToInt32(node.SelectSingleNode("repeat/frequency"));
			m_days = (Days) XmlConvert.ToInt32(node.SelectSingleNode("repeat/daymask"));
			XmlNode end = node.SelectSingleNode("repeat/end_date");
			if (end != null)
			{
				day = XmlConvert.ToInt32(node.SelectSingleNode("repeat/end_date/end_day"));
				month = XmlConvert.ToInt32(node.SelectSingleNode("repeat/end_date/end_month"));
				year = XmlConvert.ToInt32(node.SelectSingleNode("repeat/end_date/end_year"));
				m_endDate = new DateTime(year, month, day, 0, 0, 0);
			}
			else
				m_endDate = DateTime.MinValue;

			// next_occurence carries year, month, day, hour, min and timezone children; the
			// seconds are set to zero.
			XmlNode occurence = node.SelectSingleNode("next_occurence");
			if (occurence != null)
			{
				int year2, month2, day2, hour, min;
				year2 = XmlConvert.ToInt32(occurence.SelectSingleNode("year"));
				month2 = XmlConvert.ToInt32(occurence.SelectSingleNode("month"));
				day2 = XmlConvert.ToInt32(occurence.SelectSingleNode("day"));
				hour = XmlConvert.ToInt32(occurence.SelectSingleNode("hour"));
				min = XmlConvert.ToInt32(occurence.SelectSingleNode("min"));
				string timezone = XmlConvert.ToText(occurence.SelectSingleNode("timezone"));
				m_nextOccurence = new NextOccurenceData();
				this.NextOccurence.DateTime = new DateTime(year2, month2, day2, hour, min, 0);
				this.NextOccurence.Timezone = timezone;
			}
			else
				m_nextOccurence = null;
		}
		#endregion

		#region Other Classes
		/// <summary>
		/// Holds the next run time and its timezone label, which the next format prints.
		/// </summary>
		public class NextOccurenceData
		{
			public DateTime DateTime;
			public string Timezone;

			public NextOccurenceData():base()
			{}
		}

		#endregion
	}
}
