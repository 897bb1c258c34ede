/*
 * Tests the Agent's scheduling side without the panes, except where a pane has to react. Each test
 * gets its own connected agent from Ui.Connected, because xUnit builds a new instance of the class
 * for every test. Entries go in through AddEntryCmd and are read back through GetArrayOfEntries,
 * GetEntry, GetEvents and GetEventOccurrences. CountCommands wraps the agent's Driver delegate so
 * that a test can check whether a notification or a call sent anything on to the driver.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Control4.Common.Driver;
using Control4.Common.Driver.Events;
using jalletia;
using Xunit;

namespace Tests
{
	public class AgentTests
	{
		/// <summary>
		/// A fresh instance per test means m_agent and the zero in m_commands are never shared
		/// between tests.
		/// </summary>
		readonly Agent m_agent = Ui.Connected();
		int m_commands;

		/// <summary>
		/// Counts the commands that reach the driver from here on.
		/// </summary>
		void CountCommands()
		{
			// The current delegate is captured before it is replaced, so every command still
			// reaches the previous driver; calling this twice would count each command twice.
			Func<string, string> driver = m_agent.Driver;
			m_agent.Driver = delegate(string data) { m_commands++; return driver(data); };
		}

		/// <summary>
		/// Returns the agent's own copy of the new entry, which carries the ID the agent gave it,
		/// found by its description; the first match wins if names repeat, and null comes back if
		/// none matches.
		/// </summary>
		ScheduledEntry Add(string name, int minutes, DateTime start)
		{
			m_agent.AddEntryCmd(Ui.Entry(name, OffsetType.Midnight, minutes, start));
			foreach (ScheduledEntry entry in m_agent.GetArrayOfEntries())
				if (entry.Description == name)
					return entry;
			return null;
		}

		[Fact]
		public void GetEventsHasOneEventPerEntry()
		{
			Add("Porch", 60, DateTime.Today);
			ScheduledEntry garage = Add("Garage", 120, DateTime.Today);
			// The events are expected in the order the entries were added, so the second one
			// belongs to Garage.
			DriverEvent[] events = m_agent.GetEvents().ToArray();
			Assert.Equal(2, events.Length);
			Assert.Equal(garage.ID, events[1].Id);
			Assert.Equal("scheduledEvent" + garage.ID, events[1].Name);
			Assert.Equal("When scheduled event 'Garage' executes", events[1].Description);
		}

		[Fact]
		public void DriverNotificationsRefreshThePanes()
		{
			EventsControl pane = (EventsControl)m_agent.CreateControl(DriverControlType.Schedule);
			pane.CreateControl();
			ListView list = Ui.Field<ListView>(pane, "m_list");
			Add("Porch", 60, DateTime.Today);
			// Waits for the pane to show the added entry before counting starts, so the pane's own
			// refresh is not counted.
			Ui.Until(() => list.Items.Count == 1);

			CountCommands();
			// A deletion notice for id -1 is expected to send nothing, while one for id 5 must
			// send at least one command on to the driver.
			m_agent.OnDataFromDriver("<entry_deleted><eventid>-1</eventid></entry_deleted>");
			Assert.Equal(0, m_commands);
			m_agent.OnDataFromDriver("<entry_deleted><eventid>5</eventid></entry_deleted>");
			Assert.NotEqual(0, m_commands);

			m_commands = 0;
			string shown = null;
			// The failure notice must open a dialog titled "Error!", which is closed with OK, and
			// must also send a command.
			Ui.WithDialogs(() => m_agent.OnDataFromDriver("<command_failed><reason>No entry</reason></command_failed>"),
				form => { shown = form.Text; form.DialogResult = DialogResult.OK; });
			Assert.Equal("Error!", shown);
			Assert.NotEqual(0, m_commands);

			// Console.Error is swapped for a StringWriter and restored in the finally block, so a
			// failure here cannot leave the error stream redirected for later tests.
			StringWriter errors = new StringWriter();
			TextWriter old = Console.Error;
			Console.SetError(errors);
			try
			{
				// The XML is cut off after its opening tags, so it cannot be parsed and the agent
				// is expected to write its parse error to Console.Error.
				m_agent.OnDataFromDriver("<entry_added><entry>");
			}
			finally
			{
				Console.SetError(old);
			}
			Assert.Contains("Error parsing DataFromDriver", errors.ToString());
		}

		[Fact]
		public void CreateDefaultEntry()
		{
			CountCommands();
			// An empty name is refused before any command reaches the driver.
			Assert.False(m_agent.CreateDefaultEntry(""));
			Assert.Equal(0, m_commands);

			Assert.True(m_agent.CreateDefaultEntry("Porch"));
			ScheduledEntry entry = (ScheduledEntry)Assert.Single(m_agent.GetArrayOfEntries());
			Assert.Equal("Porch", entry.Description);
			Assert.Equal(Frequency.Daily, entry.Frequency);
			Assert.Equal(1, entry.Rate);
			Assert.Equal(OffsetType.Midnight, entry.OffsetType);
			// 0 to 719 minutes after midnight means the default time falls before noon.
			Assert.InRange(entry.OffsetMinutes, 0, 719);
			Assert.Equal(DateTime.Today, entry.StartDate);
		}

		[Fact]
		public void DeleteAndGetEntry()
		{
			ScheduledEntry porch = Add("Porch", 60, DateTime.Today);
			ScheduledEntry garage = Add("Garage", 120, DateTime.Today.AddDays(1));

			ScheduledEntry read = m_agent.GetEntry(garage.ID);
			Assert.Equal(garage.ToXml(), read.ToXml());
			// 120 minutes after midnight on tomorrow's date gives tomorrow at 02:00.
			Assert.Equal(DateTime.Today.AddDays(1).AddHours(2), read.NextOccurrence.DateTime);

			m_agent.DeleteEvent(porch);
			Assert.Null(m_agent.GetEntry(porch.ID));
			Assert.Equal(garage.ID, ((ScheduledEntry)Assert.Single(m_agent.GetArrayOfEntries())).ID);
		}

		[Fact]
		public void OccurrencesFollowTheEntry()
		{
			// 1 March 2027 is a Monday, so the range below runs from Monday to Sunday, 7 March.
			DateTime monday = new DateTime(2027, 3, 1);
			// Starting on 20 February, nine days earlier, makes the daily entry already running;
			// its 90 minutes put each occurrence at 01:30.
			ScheduledEntry daily = Add("Porch", 90, monday.AddDays(-9));
			ArrayList week = m_agent.GetEventOccurrences(monday, monday.AddDays(6));
			Assert.Equal(7, week.Count);
			for (int i = 0; i < 7; i++)
			{
				EventOccurrence occurrence = (EventOccurrence)week[i];
				Assert.Equal(daily.ID, occurrence.EventID);
				Assert.Equal(monday.AddDays(i).AddMinutes(90), occurrence.DateTime);
			}

			// Every third day from 20 February gives 23 and 26 February, then 1, 4 and 7 March;
			// the end date of 5 March drops the 7th, so 1 and 4 March remain in the week.
			daily.Rate = 3;
			daily.EndDate = monday.AddDays(4);
			m_agent.EditEntryCmd(daily);
			Assert.Equal(2, m_agent.GetEventOccurrences(monday, monday.AddDays(6)).Count);

			// Monthly from a start of 20 February gives one occurrence in March, on the 20th, ten
			// minutes before that day's sunset.
			daily.Frequency = Frequency.Monthly;
			daily.Rate = 1;
			daily.EndDate = DateTime.MinValue;
			daily.OffsetType = OffsetType.Sunset;
			daily.OffsetMinutes = -10;
			m_agent.EditEntryCmd(daily);
			EventOccurrence march = (EventOccurrence)Assert.Single(m_agent.GetEventOccurrences(monday, monday.AddDays(30)));
			// Index 1 of the returned pair is the sunset, in minutes after midnight.
			int[] sun = m_agent.GetSunriseSunsetInMunites(new DateTime(2027, 3, 20));
			Assert.Equal(new DateTime(2027, 3, 20).AddMinutes(sun[1] - 10), march.DateTime);

			// A disabled entry has no occurrences at all, even in a range where it had one.
			daily.Enabled = false;
			m_agent.EditEntryCmd(daily);
			Assert.Empty(m_agent.GetEventOccurrences(monday, monday.AddDays(30)));
		}

		[Fact]
		public void SunriseAndSunsetFollowTheDate()
		{
			string[] june = m_agent.GetSunriseSunset(new DateTime(2027, 6, 21));
			int[] juneMinutes = m_agent.GetSunriseSunsetInMunites(new DateTime(2027, 6, 21));
			int[] december = m_agent.GetSunriseSunsetInMunites(new DateTime(2027, 12, 21));
			// Index 0 is sunrise and 1 sunset, shown as short times; the string form adds a third
			// item, the local standard time zone name.
			Assert.Equal(new DateTime(2027, 6, 21).AddMinutes(juneMinutes[0]).ToShortTimeString(), june[0]);
			Assert.Equal(new DateTime(2027, 6, 21).AddMinutes(juneMinutes[1]).ToShortTimeString(), june[1]);
			Assert.Equal(TimeZoneInfo.Local.StandardName, june[2]);
			Assert.True(juneMinutes[0] < december[0] && juneMinutes[1] > december[1]);
		}

		[Fact]
		public void PickingAnEntryInTheSchedulePaneNamesItsEvent()
		{
			Add("Porch", 60, DateTime.Today);
			ScheduledEntry garage = Add("Garage", 120, DateTime.Today);
			EventsControl pane = (EventsControl)m_agent.CreateControl(DriverControlType.Schedule);
			pane.CreateControl();
			pane.RefreshEventList();
			int id = 0;
			string text = null;
			pane.EventItemChanged += delegate(int eventID, string description) { id = eventID; text = description; };
			// Selecting the second row must raise EventItemChanged with Garage's id and the event
			// text that GetEvents gives it.
			Ui.Field<ListView>(pane, "m_list").Items[1].Selected = true;
			Assert.Equal(garage.ID, id);
			Assert.Equal("When scheduled event 'Garage' executes", text);
		}
	}
}
