/*
 * Acts as a scheduler agent that builds driver commands, sends them to its driver and turns the
 * XML replies into schedule entries, event occurrences and sunrise/sunset times. Queries use
 * DataToDriverEx and parse the string it returns; add, modify and delete use DataToDriver, and
 * replies come back through OnDataFromDriver. OnDataFromDriver raises EntryListChanged so that
 * open views can reload the list through GetArrayOfEntries. The edit methods open EditEntryForm
 * modally and send an add or modify command only when the dialog returns OK. HasControl and
 * CreateControl give the designer its user, configuration, schedule, conditionals and variables
 * panes.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using Control4.Common;
using Control4.Common.Driver;
using Control4.Common.Driver.Collections;
using Control4.Common.Driver.Events;
using Control4.Designer.Interfaces;
using Janus.Windows.Schedule;
namespace jalletia
{
	/// <summary>
	/// Scheduler agent: driver commands, XML reply parsing and the designer panes for this driver.
	/// </summary>
	public class Agent : AgentBase, ISchedulerAgent
	{
		/// <summary>
		/// Raised by RegisterScheduleControl so subscribers receive the Janus Schedule control
		/// passed in.
		/// </summary>
		internal event ScheduleControlRegisteredEventHandler ScheduleControlRegistered;
		/// <summary>
		/// Raised when a driver notification means the entry list may be out of date; handlers are
		/// expected to query the list again.
		/// </summary>
		internal event EntryListChangedHandler EntryListChanged;

		private static readonly IConfiguredLogger log = Control4.Common.C4SystemHelper.GetLogger(
																		System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Holds the result of the last GetArrayOfEntries call; each call replaces it with a new
		/// list.
		/// </summary>
		private ArrayList entries_;

		public Agent()
			: base("100", "Scheduler", "jalletia")
		{
		}

        public override DriverEventList GetEvents()
        {
            DriverEventList ev = new DriverEventList();
            
            // Each call queries the driver for the full entry list, so the event set follows the
            // driver's current entries; an entry with ID 7 yields event 7 named "scheduledEvent7".
            foreach (ScheduledEntry entry in this.GetArrayOfEntries())
                ev.Add(new DriverEvent(entry.ID, String.Format("scheduledEvent{0}", entry.ID), string.Format("When scheduled event '{0}' executes", entry.Description)));
      
            return ev; 
        }

		#region Register schedule control

		internal void RegisterScheduleControl(Schedule schedule)
		{
			// With no subscribers, the call is a no-op.
			if (ScheduleControlRegistered != null)
				ScheduleControlRegistered(schedule);
		}

		public void SendData(string data)
		{
			// Passes the string to the driver unchanged, with no command wrapping.
			base.DataToDriver(data);
		}
		#endregion Register schedule control

		/// <summary>
		/// Parse xml data that came from device
		/// </summary>
		/// <param name="xml">xml data</param>
		public override void OnDataFromDriver(string xml)
		{
            // Null or empty payloads are dropped before parsing, so LoadXml is never given an
            // empty string.
            if ( (null == xml) || (xml == "") )
                return;

			// Any parse failure or missing node, such as a reply with no eventid or reason
			// element, ends up in the catch and is only logged.
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(xml);

				// FirstChild is the first node of the document; it is the root element only when
				// no declaration or comment comes before it, and a name that matches no case is
				// ignored.
				string firstNode = doc.FirstChild.Name;
				switch (firstNode)
				{
					case "entry_added":
					{
						// The listener is notified only when the message carries an entry element.
						XmlNode entryNode = doc.SelectSingleNode(@"//entry");
						if (entryNode != null)
						{
							ScheduledEntry entry = new ScheduledEntry();
							entry.FromXml(entryNode);

							if (EntryListChanged != null) 
								EntryListChanged();
						}
					}
						break;
					case "entry_modified":
					{
						XmlNode entryNode = doc.SelectSingleNode(@"//entry");
						if (entryNode != null)
						{
							ScheduledEntry entry = new ScheduledEntry();
							entry.FromXml(entryNode);

							if (EntryListChanged != null) 
								EntryListChanged();
						}					
					}
						break;
					case "entry_deleted":
					{
						// XmlConvert.ToInt32 throws on non-numeric text, which the catch below
						// logs.
						int eventID = XmlConvert.ToInt32(doc.SelectSingleNode(@"//eventid").InnerText);
						//didn't get the special event ID of -1 (device restart)
						if ((eventID != -1) && (EntryListChanged != null)) 
							EntryListChanged();
					}
						break;
					case "command_failed":
					{
						// If the entitylist window is open, re-get the list (to sync with the driver)
						if (EntryListChanged != null)
						{
							// The refresh runs before the modal message box, so the list is
							// reloaded before the user dismisses the error.
							EntryListChanged();
						}

						// Grab the error reason
						MessageBox.Show(doc.SelectSingleNode(@"//reason").InnerText, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
						break;

				}
			}
			catch(Exception ex)
			{
				log.Error("Error parsing DataFromDriver", ex);
			}
		}

		#region schedule methods

		/// <summary>
		/// Get sunrise and sunset for given day
		/// </summary>
		/// <param name="date">date</param>
		public string[] GetSunriseSunset(DateTime date)
		{
			// Slots are sunrise, sunset and time zone; if the driver sends nothing back, all three
			// stay null.
			string[] ss = new string[3];

			DriverCommand getSunSetCmd = new DriverCommand(0, "GET_SUNRISE_SUNSET", "");
			getSunSetCmd.AddStaticParameter("day", "INT", date.Day.ToString());
			getSunSetCmd.AddStaticParameter("month", "INT", date.Month.ToString());
			getSunSetCmd.AddStaticParameter("year", "INT", date.Year.ToString());
			// The reply must be a sunrise_sunset element with timezone, sunrise/hour, sunrise/min,
			// sunset/hour and sunset/min; a missing node throws a NullReferenceException, and the
			// exception is not caught here.
			string data = DataToDriverEx(getSunSetCmd.Data);
			if( (null != data) && (data != "") )
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(data);

				string timeZone = doc.SelectSingleNode("sunrise_sunset/timezone").InnerText;

				int sunrise_hour = Int32.Parse(doc.SelectSingleNode("sunrise_sunset/sunrise/hour").InnerText);
				int sunrise_min = Int32.Parse(doc.SelectSingleNode("sunrise_sunset/sunrise/min").InnerText);
				
				int sunset_hour = Int32.Parse(doc.SelectSingleNode("sunrise_sunset/sunset/hour").InnerText);
				int sunset_min = Int32.Parse(doc.SelectSingleNode("sunrise_sunset/sunset/min").InnerText);

				// The driver's hour and minute are combined with the requested date; hours outside
				// 0–23 or minutes outside 0–59 make the DateTime constructor throw.
				DateTime sunrise = new DateTime(date.Year, date.Month, date.Day, 
									sunrise_hour, sunrise_min, 0);

				// Formatted with the current culture's short time pattern.
				ss[0] = sunrise.ToShortTimeString();

				DateTime sunset = new DateTime(date.Year, date.Month, date.Day, 
									sunset_hour, sunset_min, 0);

				ss[1] = sunset.ToShortTimeString();

				ss[2] = timeZone;
			}
			return ss;
		}

		/// <summary>
		/// Get sunrise and sunset in minutes since midnight for given day
		/// </summary>
		/// <param name="date">date</param>
		public int[] GetSunriseSunsetInMunites(DateTime date)
		{
			// Sends the same GET_SUNRISE_SUNSET request as GetSunriseSunset but returns minutes
			// since midnight; both stay 0 when there is no reply.
			int[] ss = new int[2];

			DriverCommand getSunSetCmd = new DriverCommand(0, "GET_SUNRISE_SUNSET", "");
			getSunSetCmd.AddStaticParameter("day", "INT", date.Day.ToString());
			getSunSetCmd.AddStaticParameter("month", "INT", date.Month.ToString());
			getSunSetCmd.AddStaticParameter("year", "INT", date.Year.ToString());
			string data = DataToDriverEx(getSunSetCmd.Data);
			if( (null != data) && (data != "") )
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(data);

				string timeZone = doc.SelectSingleNode("sunrise_sunset/timezone").InnerText;

				int sunrise_hour = Int32.Parse(doc.SelectSingleNode("sunrise_sunset/sunrise/hour").InnerText);
				int sunrise_min = Int32.Parse(doc.SelectSingleNode("sunrise_sunset/sunrise/min").InnerText);
				
				int sunset_hour = Int32.Parse(doc.SelectSingleNode("sunrise_sunset/sunset/hour").InnerText);
				int sunset_min = Int32.Parse(doc.SelectSingleNode("sunrise_sunset/sunset/min").InnerText);

				DateTime sunrise = new DateTime(date.Year, date.Month, date.Day, 
					sunrise_hour, sunrise_min, 0);

				// For example, a sunrise at 06:45 gives 45 + 6*60 = 405, and a sunset at 19:30
				// gives 1170.
				ss[0] = sunrise.Minute + sunrise.Hour*60;

				DateTime sunset = new DateTime(date.Year, date.Month, date.Day, 
					sunset_hour, sunset_min, 0);

				ss[1] = sunset.Minute + sunset.Hour*60;
			}
			return ss;
		}

		/// <summary>
		/// Get list of scheduled entries
		/// </summary>
		public ArrayList GetArrayOfEntries()
		{
			// The list is replaced, not cleared, so a list returned by an earlier call is left
			// unchanged.
			entries_ = new ArrayList();

			DriverCommand getAllEntricesCmd = new DriverCommand(0, "GET_ALL_ENTRIES", "");
			string data = DataToDriverEx(getAllEntricesCmd.Data);
			
			if( (null != data) && (data != "") )
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(data);

				// A second driver round trip supplies today's sunrise and sunset minutes, which
				// every entry receives through its constructor whatever date it is scheduled for.
				int[] ss = GetSunriseSunsetInMunites(DateTime.Now);
                
                // The XPath matches entry elements at any depth in the reply.
                XmlNodeList nodes = doc.SelectNodes(@"//entry");
				foreach (XmlNode node in nodes)
				{
					ScheduledEntry entry = new ScheduledEntry(ss[0], ss[1]);
					entry.FromXml(node);
					entries_.Add(entry);
				}
			}

			return entries_;
		}

		/// <summary>
		/// Get scheduled entry with specified ID
		/// </summary>
		public ScheduledEntry GetEntry(int eventID)
		{
			// Returns null when the driver sends nothing or the reply has no event element.
			ScheduledEntry entry = null;

			DriverCommand getEntryCmd = new DriverCommand(0, "GET_ENTRY", "");
			getEntryCmd.AddStaticParameter("EVENT_ID", "INT", eventID.ToString());
			string data = DataToDriverEx(getEntryCmd.Data);
			if( (null != data) && (data != "") )
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(data);

				// This reply uses an event element, unlike the entry elements in the list replies.
				XmlNode eventNode = doc.SelectSingleNode(@"//event");
				if (eventNode != null)
				{
					entry = new ScheduledEntry();
					entry.FromXml(eventNode);
				}
			}

			return entry;
		}

		/// <summary>
		/// Get entry occurrences for given peroid of time
		/// </summary>
		/// <param name="fromDate">Start date</param>
		/// <param name="toDate">End date</param>
		public ArrayList GetEventOccurrences(DateTime fromDate, DateTime toDate)
		{
			ArrayList occurrences = new ArrayList();

			// Only year, month and day go to the driver, so the time of day in fromDate and toDate
			// is ignored.
			DriverCommand getEntryOccurrenciesCmd = new DriverCommand("GET_ENTRY_OCCURRENCES");
			getEntryOccurrenciesCmd.AddStaticParameter("FROM_YEAR", "INT", fromDate.Year.ToString());
			getEntryOccurrenciesCmd.AddStaticParameter("FROM_MONTH", "INT", fromDate.Month.ToString());
			getEntryOccurrenciesCmd.AddStaticParameter("FROM_DAY", "INT", fromDate.Day.ToString());
			getEntryOccurrenciesCmd.AddStaticParameter("TO_YEAR", "INT", toDate.Year.ToString());
			getEntryOccurrenciesCmd.AddStaticParameter("TO_MONTH", "INT", toDate.Month.ToString());
			getEntryOccurrenciesCmd.AddStaticParameter("TO_DAY", "INT", toDate.Day.ToString());

			string data = DataToDriverEx(getEntryOccurrenciesCmd.Data);

			if ((null != data) && (data != ""))
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(data);

				XmlNodeList nodes = doc.SelectNodes(@"//entry");
				foreach (XmlNode node in nodes)
				{
					EventOccurrence eo = new EventOccurrence();
					eo.FromXml(node);
					occurrences.Add(eo);
				}

			}

			return occurrences;
		}

        /// <summary>
        /// Delete event
        /// </summary>
        /// <param name="schedEvent">
        /// Scheduled event to be deleted.
        /// </param>
        public void DeleteEvent(ScheduledEntry schedEvent)
        {
            // Sent without waiting for a reply; only the entry's ID goes to the driver.
            DriverCommand deleteEntryCmd = new DriverCommand(0, "DELETE_ENTRY", "");
            deleteEntryCmd.AddStaticParameter("EVENT_ID", "INT", schedEvent.ID.ToString());
            DataToDriver(deleteEntryCmd.Data);
        }

        /// <summary>
        /// Add a new entry
        /// </summary>
        public bool CreateDefaultEntry(string description)
        {
            // Null or empty descriptions are rejected with false and nothing is sent.
            if (string.IsNullOrEmpty(description))
            {
                return false;
            }

            Random random = new Random();
            
            ScheduledEntry entry = new ScheduledEntry();

            entry.ID = 0;
            entry.CreatorID = 0;
            entry.Description = description;
            entry.Rate = 1;
            entry.Frequency = Frequency.Daily;
            entry.OffsetType = OffsetType.Midnight;
            
            //choose random time 00:00 - 12:00
            entry.OffsetMinutes = random.Next(719);
            
            entry.StartDate = DateTime.Now;
            entry.Days = Days.None;
            
            // Returns true once the command has been sent, without any confirmation from the
            // driver.
            this.AddEntryCmd(entry);

            return true;            
        }

        /// <summary>
		/// Add a new entry
		/// </summary>
        public void AddEntryCmd(IScheduledEntry schedEvent)
        {
			DriverCommand cmd = new DriverCommand(0, "ADD_ENTRY", "");
			// The whole entry is serialized by ToXml and passed as one XML parameter.
			cmd.AddStaticParameter("ENTRY_XML", "XML", schedEvent.ToXml());
			DataToDriver(cmd.Data);
        }

		/// <summary>
		/// Add a new entry
		/// </summary>
		public void AddEntry(DateRange dateRange, bool useTime)
		{
			EditEntryForm entryFormEdit = new EditEntryForm();
		    // The form receives a freshly queried entry list, which costs one driver round trip
		    // per dialog.
		    entryFormEdit.ScheduledEntries = this.GetArrayOfEntries();

			// When useTime is false the start is cut to midnight of the range's start day; for
			// example, 14:30 on a date becomes 00:00 on that date.
			entryFormEdit.StartDate = useTime ? dateRange.Start : dateRange.Start.Date;
			entryFormEdit.Rate = 1;
			entryFormEdit.Frequency = Frequency.Daily;
			entryFormEdit.EndDate = dateRange.End;
			entryFormEdit.UpdateUIState();

			// Cancelling sends nothing, and the form is disposed on both paths.
			if (entryFormEdit.ShowDialog() == DialogResult.OK)
			{
			    this.AddEntryCmd(entryFormEdit.Entry);
			}

			entryFormEdit.Dispose();
		}

        /// <summary>
        /// Add a new entry
        /// </summary>
        public void AddEntry(DateTime date)
        {
            EditEntryForm entryFormEdit = new EditEntryForm();
            // Only the start date is preset here; the other fields keep the form's defaults.
            entryFormEdit.ScheduledEntries = this.GetArrayOfEntries();

            entryFormEdit.StartDate = date;
            entryFormEdit.UpdateUIState();

            if (entryFormEdit.ShowDialog() == DialogResult.OK)
            {
                ScheduledEntry entry = entryFormEdit.Entry;
				// Builds the same ADD_ENTRY command as AddEntryCmd.
				DriverCommand cmd = new DriverCommand(0, "ADD_ENTRY", "");
                cmd.AddStaticParameter("ENTRY_XML", "XML", entry.ToXml());
				DataToDriver(cmd.Data);
            }

            entryFormEdit.Dispose();
        }

        /// <summary>
        /// Send a modified entry to the driver
        /// </summary>
        public void EditEntryCmd(IScheduledEntry entry)
        {
            // Identical to AddEntryCmd except for the command name.
            DriverCommand cmd = new DriverCommand(0, "MODIFY_ENTRY", "");
            cmd.AddStaticParameter("ENTRY_XML", "XML", entry.ToXml());
            DataToDriver(cmd.Data);
        }


		/// <summary>
		/// Edit an existing entry
		/// </summary>
		public void EditEntry(ScheduledEntry entry)
		{
			EditEntryForm entryFormEdit = new EditEntryForm();
		    entryFormEdit.ScheduledEntries = this.GetArrayOfEntries();
			// The form is given the existing entry, and whatever its Entry property returns after
			// OK is sent as the modification.
			entryFormEdit.Entry = entry;

			if (entryFormEdit.ShowDialog() == DialogResult.OK)
			{
			    EditEntryCmd(entryFormEdit.Entry);
			}
			
			entryFormEdit.Dispose();
		}

		#endregion schedule methods

		#region Device Group Methods
		/// <summary>
		/// Determines if the this driver type can have user-added instances.
		/// </summary>
		public override bool AllowUserToAdd
		{
			get { return true; }
		}

		/// <summary>
		/// Determines if this driver type can have instances deleted. [example: you can
		/// delete a peer control]
		/// </summary>
		public override bool AllowUserToDelete
		{
			get { return false; }
		}

		/// <summary>
		/// This give the path for the agent's image.
		/// </summary>
		public override string SmallImage
		{
			get { return @"devices_sm\c4.gif"; }
		}

		/// <summary>
		/// Get the large icon for this agent
		/// </summary>
		public override string LargeImage
		{
			get { return @"devices_sm\c4.gif"; }
		}

		/// <summary>
		/// Determines if the agent has the specified type of control
		/// </summary>
		/// <param name="controlType"> the type of control we'll ask for </param>
		/// <returns> True on yes, False on no </returns>
		public override bool HasControl(DriverControlType controlType)
		{
			bool ret = false;
			// These are the five types that CreateControl builds a pane for; keep the two switches
			// in step.
			switch (controlType)
			{
				case DriverControlType.User:
					ret = true;
					break;
				case DriverControlType.Configuration:
					ret = true;
					break;
				case DriverControlType.Schedule:
					ret = true;
					break;
				case DriverControlType.Conditionals:
					ret = true;
					break;
				case DriverControlType.Variables:
					ret = true;
					break;
				default:
					ret = false;
					break;
			}
			return ret;
		}

		/// <summary>
		/// Get the specified type of control. [will be called to get UI elements--like
		/// the configuration pane--for us to display]
		/// </summary>
		/// <param name="controlType"> the control type we're asking for </param>
		/// <returns> The Windows Forms control </returns>
		public override Control CreateControl(DriverControlType controlType)
		{
			Control ret = null;
			switch (controlType)
			{
				case DriverControlType.User:
					ret = new NavigationControl(this); 
					break;
				case DriverControlType.Configuration:
					ret = new ViewControl(this); 
					break;
				case DriverControlType.Conditionals:
					// Conditionals and Variables share ConditionalsControl and differ only in the
					// CodeItemType they pass.
					ret = new ConditionalsControl(this, CodeItemType.EVENT);
					break;
				case DriverControlType.Variables:
					ret = new ConditionalsControl(this, CodeItemType.VARIABLE);
					break;
				case DriverControlType.Schedule:
					ret = new EventsControl(this);
					break;
				default:
					// Types not listed produce no control.
					ret = null;
					break;
			}
			return ret;
		}
		#endregion Device Group Methods
	}
}
