/*
 * UI tests of the agent's panes, driven through the host form, the configuration view and the
 * navigation pane. Each test owns an agent and a Form that hosts the view, and xUnit calls Dispose
 * after each test to free the form. Private controls are reached by field name with Ui.Field,
 * protected handlers are called with Ui.Raise, and the dialogs that clicks open are answered in
 * turn by the steps given to Ui.WithDialogs. Mouse points are computed from the schedule's layout:
 * a 24-pixel header, a grid of cells, and appointment lines Font.Height + 2 pixels high below each
 * cell's date.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Control4.Common.Driver;
using Control4.Designer.Interfaces;
using Designer;
using Janus.Windows.Schedule;
using jalletia;
using Xunit;

namespace Tests
{
	public class PaneTests : IDisposable
	{
		readonly Agent m_agent = Ui.Connected();
		readonly Form m_form = new Form();

		public void Dispose()
		{
			m_form.Dispose();
		}

		ScheduledEntry[] Entries()
		{
			return m_agent.GetArrayOfEntries().Cast<ScheduledEntry>().ToArray();
		}

		ViewControl View()
		{
			// Showing the form creates the view's handles and gives the schedule the real size
			// that the click points below are computed from.
			ViewControl view = (ViewControl)m_agent.CreateControl(DriverControlType.Configuration);
			m_form.Controls.Add(view);
			m_form.Show();
			return view;
		}

		static string[] Names(ListView list)
		{
			return list.Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
		}

		/// <summary>
		/// An entry whose XML is an ordinary 06:40 "Alarm" with the locked flag switched on, so
		/// tests can add a locked entry.
		/// </summary>
		class Locked : IScheduledEntry
		{
			public string ToXml()
			{
				// The match leaves out the closing tag, so it switches the opening of the locked
				// element only.
				return Ui.Entry("Alarm", OffsetType.Midnight, 400, DateTime.Today).ToXml().Replace("<locked>False", "<locked>True");
			}
		}

		[Fact]
		public void TheHostOpensEveryPaneAndTheCalendarDrivesTheSchedule()
		{
			m_agent.AddEntryCmd(Ui.Entry("Porch", OffsetType.Sunset, 0, DateTime.Today));
			using (HostForm host = new HostForm(m_agent))
			{
				Assert.Equal("Scheduler", host.Text);
				TabControl tabs = host.Controls.OfType<TabControl>().Single();
				Assert.Equal(new[] { "Schedule", "Conditionals", "Variables" }, tabs.TabPages.Cast<TabPage>().Select(page => page.Text));
				ViewControl view = host.Controls.OfType<ViewControl>().Single();
				Label sunset = Ui.Field<Label>(view, "m_sunsetLabel");
				// The label shows the sunset time for today after seven leading spaces, and its
				// tooltip names the date.
				Assert.Equal("       " + m_agent.GetSunriseSunset(DateTime.Now)[1], sunset.Text);
				Assert.Equal("Sunset on " + DateTime.Now.ToShortDateString(), Ui.Field<ToolTip>(view, "m_tooltip").GetToolTip(sunset));
				Calendar calendar = Ui.Field<Calendar>(host.Controls.OfType<NavigationControl>().Single(), "m_calendar");
				Schedule schedule = Ui.Field<Schedule>(view, "m_schedule");
				Assert.Same(schedule, calendar.Schedule);

				DateTime day = new DateTime(2027, 3, 3);
				// Picking two days moves the schedule's Date to the first one and makes its
				// selected days end at the second.
				calendar.SelectedDates = new[] { day, day.AddDays(1) };
				Assert.Equal(day, schedule.Date);
				Assert.Equal(day.AddDays(1), schedule.SelectedDays.End);
				Ui.Raise(Ui.Field<Button>(host.Controls.OfType<NavigationControl>().Single(), "m_todayButton"), "OnClick", EventArgs.Empty);
				Assert.Equal(DateTime.Today, schedule.Date);

				host.Show();
				tabs.SelectedIndex = 1;
				Application.DoEvents();
				// The Conditionals tab lists one event text per entry, and the Variables tab lists
				// none.
				Assert.Equal(new[] { "When scheduled event 'Porch' executes" }, tabs.TabPages[1].Controls[0].Controls.OfType<ListBox>().Single().Items.Cast<string>());
				tabs.SelectedIndex = 2;
				Application.DoEvents();
				Assert.Empty(tabs.TabPages[2].Controls[0].Controls.OfType<ListBox>().Single().Items);
			}
		}

		[Fact]
		public void ColumnsSortByTheirValues()
		{
			m_agent.AddEntryCmd(Ui.Entry("Late", OffsetType.Midnight, 1200, new DateTime(2027, 2, 1)));
			m_agent.AddEntryCmd(Ui.Entry("Dawn", OffsetType.Sunrise, 0, new DateTime(2026, 11, 15)));
			m_agent.AddEntryCmd(Ui.Entry("Early", OffsetType.Midnight, 90, new DateTime(2027, 1, 10)));
			ListView list = Ui.Field<ListView>(View(), "m_list");
			Assert.Equal(3, list.Items.Count);

			// The first click on column 1 sorts by the actual time: Early at 01:30, then Dawn at
			// sunrise, then Late at 20:00. Dawn lands in the middle only because its sunrise is
			// turned into a real minute and not sorted by its zero offset; a second click reverses
			// the order.
			Ui.Raise(list, "OnColumnClick", new ColumnClickEventArgs(1));
			Assert.Equal(new[] { "Early", "Dawn", "Late" }, Names(list));
			Ui.Raise(list, "OnColumnClick", new ColumnClickEventArgs(1));
			Assert.Equal(new[] { "Late", "Dawn", "Early" }, Names(list));
			// Column 2 order follows the start dates: 15 November 2026, 10 January 2027, then 1
			// February 2027.
			Ui.Raise(list, "OnColumnClick", new ColumnClickEventArgs(2));
			Assert.Equal(new[] { "Dawn", "Early", "Late" }, Names(list));
		}

		[Fact]
		public void CalendarViewsShowOccurrencesAndAddOrEditOnClicks()
		{
			// 600 minutes gives 10:00 each day, and starting 30 days back puts an occurrence on
			// every day the week or month views can show.
			ScheduledEntry daily = Ui.Entry("Porch", OffsetType.Midnight, 600, DateTime.Today.AddDays(-30));
			m_agent.AddEntryCmd(daily);
			ViewControl view = View();
			Schedule schedule = Ui.Field<Schedule>(view, "m_schedule");
			Ui.Click(view, "m_leftToolBar", "WeekButton");
			Assert.True(Ui.Field<ToolBarButton>(view, "WeekButton").Pushed);
			Assert.Equal(7, schedule.Appointments.Count);
			for (int i = 0; i < 7; i++)
				Assert.Equal(schedule.DateRange.Start.AddDays(i).AddHours(10), ((EventOccurrence)schedule.Appointments[i].Tag).DateTime);

			Ui.Click(view, "m_leftToolBar", "DayButton");
			Assert.Single(schedule.Appointments);
			Ui.Click(view, "m_leftToolBar", "MonthButton");
			// The month view shows 5 weeks, 35 days, so 35 daily occurrences.
			Assert.Equal(35, schedule.Appointments.Count);

			int lineHeight = schedule.Font.Height + 2;
			// The x falls in the second column and the y falls 3 pixels above the bottom of the
			// first row, below that cell's only appointment line, so the click selects the day
			// after DateRange.Start and no appointment; New then starts the entry on that day.
			Point emptySpot = new Point(schedule.Width / 7 + 5, 24 + (schedule.Height - 24) / 5 - 3);
			Ui.WithDialogs(() =>
			{
				Ui.Raise(schedule, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, emptySpot.X, emptySpot.Y, 0));
				Ui.Click(view, "m_rightToolBar", "NewButton");
			}, Ui.Type("Walk", "m_okButton"));
			ScheduledEntry walk = Entries().Single(entry => entry.Description == "Walk");
			Assert.Equal(schedule.DateRange.Start.AddDays(1), walk.StartDate);

			// The first appointment line of the first cell starts lineHeight below its top at 24,
			// so this point hits the appointment of DateRange.Start.
			Point appointment = new Point(5, 24 + lineHeight + 3);
			Ui.Raise(schedule, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, appointment.X, appointment.Y, 0));
			Assert.True(Ui.Field<ToolBarButton>(view, "EditButton").Enabled);
			// The double click is raised on button-up, so the edit dialog opens inside OnMouseUp
			// and is answered there with the new name.
			MouseEventArgs twice = new MouseEventArgs(MouseButtons.Left, 2, appointment.X, appointment.Y, 0);
			Ui.Raise(schedule, "OnMouseDown", twice);
			Ui.WithDialogs(() => Ui.Raise(schedule, "OnMouseUp", twice),
				Ui.Type("Porch light", "m_okButton"));
			Assert.Equal("Porch light", Entries().Single(entry => entry.ID != walk.ID).Description);
		}

		[Fact]
		public void DeleteAsksFirstAndLockedEntriesCannotChange()
		{
			m_agent.AddEntryCmd(Ui.Entry("Porch", OffsetType.Midnight, 60, DateTime.Today));
			m_agent.AddEntryCmd(new Locked());
			m_agent.AddEntryCmd(Ui.Entry("Garage", OffsetType.Midnight, 120, DateTime.Today));
			ViewControl view = View();
			ListView list = Ui.Field<ListView>(view, "m_list");
			ToolBarButton edit = Ui.Field<ToolBarButton>(view, "EditButton");
			ToolBarButton delete = Ui.Field<ToolBarButton>(view, "DeleteButton");
			ToolStripItem deleteItem = Ui.Field<ToolStripItem>(view, "deleteToolStripMenuItem");
			// Nothing is selected yet, so neither Edit nor Delete is enabled.
			Assert.False(edit.Enabled || delete.Enabled);
			ContextMenuStrip menu = Ui.Field<ContextMenuStrip>(view, "contextMenuStrip1");
			// The second row is the locked Alarm, so Edit, Delete and the menu's delete item all
			// stay disabled while it is selected.
			list.Items[1].Selected = true;
			Ui.Raise(menu, "OnOpening", new System.ComponentModel.CancelEventArgs());
			Assert.False(edit.Enabled || delete.Enabled || deleteItem.Enabled);
			list.Items[1].Selected = false;
			list.Items[0].Selected = true;
			Assert.True(edit.Enabled && delete.Enabled);
			Ui.Raise(menu, "OnOpening", new System.ComponentModel.CancelEventArgs());
			list.Items[0].Selected = false;
			// With no row selected, the menu's delete item is clicked and no dialog is answered,
			// and all three entries remain.
			Ui.WithDialogs(deleteItem.PerformClick);
			list.Items[0].Selected = true;

			// Answering No to the delete question keeps all three entries.
			Ui.WithDialogs(() => Ui.Click(view, "m_rightToolBar", "DeleteButton"), Ui.Answer(DialogResult.No));
			Assert.Equal(3, Entries().Length);

			Ui.Click(view, "m_leftToolBar", "DayButton");
			Schedule schedule = Ui.Field<Schedule>(view, "m_schedule");
			int lineHeight = schedule.Font.Height + 2;
			// In the day view the appointments are sorted by start time: Porch at 01:00, Garage at
			// 02:00, then Alarm at 06:40. This y lies in the second line, 24 + 2 * lineHeight, so
			// Garage is the one deleted.
			Ui.Raise(schedule, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 24 + 2 * lineHeight + 3, 0));
			Ui.WithDialogs(() => Ui.Click(view, "m_rightToolBar", "DeleteButton"), Ui.Answer(DialogResult.Yes));
			Assert.Equal(new[] { "Porch", "Alarm" }, Entries().Select(entry => entry.Description));

			Ui.Click(view, "m_leftToolBar", "ListButton");
			// Waits for the list view to show the two remaining entries before a row is picked.
			Ui.Until(() => list.Items.Count == 2);
			list.Items[0].Selected = true;
			Ui.WithDialogs(() => Ui.Click(view, "m_rightToolBar", "DeleteButton"), Ui.Answer(DialogResult.Yes));
			Assert.Equal("Alarm", Entries().Single().Description);
		}

		[Fact]
		public void NavigationAddsForADayOrARange()
		{
			// The User control type gives the navigation pane that holds the calendar and the New
			// button.
			NavigationControl navigation = (NavigationControl)m_agent.CreateControl(DriverControlType.User);
			Calendar calendar = Ui.Field<Calendar>(navigation, "m_calendar");
			DateTime day = new DateTime(2027, 4, 5);
			calendar.SelectedDates = new[] { day };
			// A double click on a single day adds an entry that never repeats and has no end date.
			Ui.WithDialogs(() => Ui.Raise(calendar, "OnDoubleClick", EventArgs.Empty), Ui.Type("Once", "m_okButton"));
			calendar.SelectedDates = new[] { day, day.AddDays(1), day.AddDays(2) };
			// New with three days picked adds a daily entry, at rate 1, that starts on the first
			// day and ends on the last.
			Ui.WithDialogs(() => Ui.Raise(Ui.Field<Button>(navigation, "m_newButton"), "OnClick", EventArgs.Empty), Ui.Type("Range", "m_okButton"));

			ScheduledEntry once = Entries().Single(entry => entry.Description == "Once");
			Assert.Equal(day, once.StartDate);
			Assert.Equal(Frequency.Never, once.Frequency);
			Assert.Equal(DateTime.MinValue, once.EndDate);
			ScheduledEntry range = Entries().Single(entry => entry.Description == "Range");
			Assert.Equal(day, range.StartDate);
			Assert.Equal(day.AddDays(2), range.EndDate);
			Assert.Equal(Frequency.Daily, range.Frequency);
			Assert.Equal(1, range.Rate);
		}

		[Fact]
		public void TheDialogRefusesAnEmptyOrTakenName()
		{
			m_agent.AddEntryCmd(Ui.Entry("Porch", OffsetType.Midnight, 60, DateTime.Today));
			ViewControl view = View();
			// A blank name and the taken name Porch are each refused with a message box answered
			// OK; Garage is then cancelled, so Porch stays the only entry.
			Ui.WithDialogs(() => Ui.Click(view, "m_rightToolBar", "NewButton"),
				Ui.Type(" ", "m_okButton"), Ui.Answer(DialogResult.OK),
				Ui.Type("Porch", "m_okButton"), Ui.Answer(DialogResult.OK),
				Ui.Type("Garage", "m_cancelButton"));
			Assert.Single(Entries());
		}
	}
}
