// Stand-in for the commercial schedule controls (Janus.Windows.Schedule). Only what the agent's
// panes use: a plain schedule that lists the appointments of its visible days, a month calendar
// that drives it, and the settings the panes' designer code makes, which are kept as set.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Janus.Windows.Schedule
{
	public enum ScheduleView { Day, Week, Month }
	public enum BoldDatesMode { AllData }
	public enum BorderStyle { None }
	public enum CalendarDayOfWeek { Monday }
	public enum OfficeColorScheme { Beige }
	public enum CalendarSelectionStyle { Multiple }
	public enum VisualStyle { Office2003, Flat }
	public enum AddNewMode { Drag }
	public enum AllowAppointmentDrag { None }
	public enum ClockStyle { Edit }
	public enum TimeHintOnAppointments { StartingTime }

	[Flags]
	public enum ScheduleDayOfWeek { Sun = 1, Mon = 2, Tue = 4, Wed = 8, Thu = 16, Fri = 32, Sat = 64 }

	public class FormatStyle
	{
		public Color BackColor { get; set; }
	}

	public class VisualStyleAreas
	{
		public VisualStyle AllDayAreaStyle { get; set; }
		public VisualStyle AppointmentsBorder { get; set; }
		public VisualStyle ControlBorderStyle { get; set; }
		public VisualStyle GridLineStyle { get; set; }
		public VisualStyle HeadersStyle { get; set; }
		public VisualStyle TimeNavigatorStyle { get; set; }
	}

	/// <summary>
	/// Days from Start to End, both included.
	/// </summary>
	public class DateRange
	{
		public DateRange(DateTime start, DateTime end)
		{
			Start = start;
			End = end;
		}

		public DateTime Start { get; private set; }
		public DateTime End { get; private set; }
	}

	public class ScheduleAppointment
	{
		public ScheduleAppointment(DateTime startTime, DateTime endTime, string text)
		{
			StartTime = startTime;
			EndTime = endTime;
			Text = text;
		}

		public DateTime StartTime { get; private set; }
		public DateTime EndTime { get; private set; }
		public string Text { get; private set; }
		public object Tag { get; set; }
	}

	public class AppointmentEventArgs : EventArgs
	{
		public AppointmentEventArgs(ScheduleAppointment appointment)
		{
			Appointment = appointment;
		}

		public ScheduleAppointment Appointment { get; private set; }
	}

	public delegate void AppointmentEventHandler(object sender, AppointmentEventArgs e);

	/// <summary>
	/// Shows its visible days (one for Day, a week for Week, Weeks weeks for Month, each week
	/// from the culture's first day) as cells listing their appointments. A click on an
	/// appointment selects it; a click on an empty spot selects that day and no appointment.
	/// </summary>
	public class Schedule : Control, ISupportInitialize
	{
		private const int HeaderHeight = 24;
		private ScheduleView m_view;
		private DateTime m_date = DateTime.Today;
		private int m_weeks = 5;
		private DateRange m_selectedDays = new DateRange(DateTime.Today, DateTime.Today);
		private ScheduleAppointment m_doubleClicked;

		public Schedule()
		{
			AlternatingMonthDaysFormatStyle = new FormatStyle();
			AppointmentsFormatStyle = new FormatStyle();
			MonthDaysFormatStyle = new FormatStyle();
			VisualStyleAreas = new VisualStyleAreas();
			Appointments = new ObservableCollection<ScheduleAppointment>();
			SelectedAppointments = new List<ScheduleAppointment>();
			Appointments.CollectionChanged += delegate
			{
				SelectedAppointments.RemoveAll(delegate(ScheduleAppointment a) { return !Appointments.Contains(a); });
				Invalidate();
			};
			BackColor = SystemColors.Window;
			DoubleBuffered = true;
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		public event AppointmentEventHandler AppointmentDoubleClick;
		public event EventHandler ViewChanged;
		public event EventHandler SelectedAppointmentsChanged;
		public event EventHandler DatesChanged;

		public AddNewMode AddNewMode { get; set; }
		public AllowAppointmentDrag AllowAppointmentDrag { get; set; }
		public bool AllowDelete { get; set; }
		public bool AllowDragInNonWorkingTime { get; set; }
		public bool AllowEdit { get; set; }
		public FormatStyle AlternatingMonthDaysFormatStyle { get; private set; }
		public FormatStyle AppointmentsFormatStyle { get; private set; }
		public BorderStyle BorderStyle { get; set; }
		public ClockStyle ClockStyle { get; set; }
		public string CustomDateFormat { get; set; }
		public bool DayNavigationButtons { get; set; }
		public TimeSpan FirstVisibleTime { get; set; }
		public FormatStyle MonthDaysFormatStyle { get; private set; }
		public bool MultiSelect { get; set; }
		public string NewAppointmentText { get; set; }
		public bool ShowAllDayArea { get; set; }
		public TimeHintOnAppointments ShowTimeHintOnAppointments { get; set; }
		public VisualStyle VisualStyle { get; set; }
		public VisualStyleAreas VisualStyleAreas { get; private set; }
		public ScheduleDayOfWeek WorkWeek { get; set; }

		public ObservableCollection<ScheduleAppointment> Appointments { get; private set; }
		public List<ScheduleAppointment> SelectedAppointments { get; private set; }

		public ScheduleView View
		{
			get { return m_view; }
			set
			{
				m_view = value;
				Invalidate();
				if (ViewChanged != null)
					ViewChanged(this, EventArgs.Empty);
			}
		}

		public DateTime Date
		{
			get { return m_date; }
			set
			{
				m_date = value;
				Invalidate();
				if (DatesChanged != null)
					DatesChanged(this, EventArgs.Empty);
			}
		}

		public int Weeks
		{
			get { return m_weeks; }
			set
			{
				m_weeks = value;
				Invalidate();
			}
		}

		public DateRange SelectedDays
		{
			get { return m_selectedDays; }
			set
			{
				m_selectedDays = value;
				Invalidate();
			}
		}

		public DateRange DateRange
		{
			get
			{
				DateTime start = m_date.Date;
				if (m_view == ScheduleView.Day)
					return new DateRange(start, start);
				start = start.AddDays(-(((int)start.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7));
				return new DateRange(start, start.AddDays(DayCount - 1));
			}
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		private int DayCount
		{
			get { return m_view == ScheduleView.Day ? 1 : m_view == ScheduleView.Week ? 7 : 7 * m_weeks; }
		}

		private Rectangle Cell(int index)
		{
			int columns = m_view == ScheduleView.Day ? 1 : 7;
			int height = (ClientSize.Height - HeaderHeight) / (DayCount / columns);
			return new Rectangle(index % columns * ClientSize.Width / columns, HeaderHeight + index / columns * height, ClientSize.Width / columns, height);
		}

		private Rectangle Line(Rectangle cell, int index)
		{
			int height = Font.Height + 2;
			return new Rectangle(cell.X + 2, cell.Y + (index + 1) * height, cell.Width - 4, height);
		}

		private List<ScheduleAppointment> AppointmentsOf(DateTime day)
		{
			List<ScheduleAppointment> list = new List<ScheduleAppointment>();
			foreach (ScheduleAppointment appointment in Appointments)
				if (appointment.StartTime.Date == day)
					list.Add(appointment);
			list.Sort(delegate(ScheduleAppointment a, ScheduleAppointment b) { return a.StartTime.CompareTo(b.StartTime); });
			return list;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			DateRange range = DateRange;
			TextRenderer.DrawText(e.Graphics, string.Format("{0:D} - {1:D}", range.Start, range.End), Font,
				new Rectangle(4, 0, ClientSize.Width, HeaderHeight), ForeColor, TextFormatFlags.VerticalCenter);
			for (int i = 0; i < DayCount; i++)
			{
				DateTime day = range.Start.AddDays(i);
				Rectangle cell = Cell(i);
				if (day >= m_selectedDays.Start.Date && day <= m_selectedDays.End.Date)
					e.Graphics.FillRectangle(SystemBrushes.Info, cell);
				else if (m_view == ScheduleView.Month)
					using (Brush brush = new SolidBrush((day.Month % 2 == 0 ? AlternatingMonthDaysFormatStyle : MonthDaysFormatStyle).BackColor))
						e.Graphics.FillRectangle(brush, cell);
				e.Graphics.DrawRectangle(SystemPens.ControlDark, cell);
				TextRenderer.DrawText(e.Graphics, day.ToString(CustomDateFormat ?? "d"), Font, new Point(cell.X + 2, cell.Y + 1), ForeColor);
				List<ScheduleAppointment> list = AppointmentsOf(day);
				for (int j = 0; j < list.Count; j++)
				{
					bool selected = SelectedAppointments.Contains(list[j]);
					using (Brush brush = new SolidBrush(selected ? SystemColors.Highlight : AppointmentsFormatStyle.BackColor))
						e.Graphics.FillRectangle(brush, Line(cell, j));
					TextRenderer.DrawText(e.Graphics, list[j].Text, Font, Line(cell, j), selected ? SystemColors.HighlightText : ForeColor,
						TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			for (int i = 0; i < DayCount; i++)
			{
				Rectangle cell = Cell(i);
				if (!cell.Contains(e.Location))
					continue;
				DateTime day = DateRange.Start.AddDays(i);
				List<ScheduleAppointment> list = AppointmentsOf(day);
				ScheduleAppointment hit = null;
				for (int j = 0; j < list.Count; j++)
					if (Line(cell, j).Contains(e.Location))
						hit = list[j];
				if (e.Clicks == 2 && hit != null)
				{
					m_doubleClicked = hit;
					return;
				}
				SelectedAppointments.Clear();
				if (hit != null)
					SelectedAppointments.Add(hit);
				else
					SelectedDays = new DateRange(day, day);
				Invalidate();
				if (SelectedAppointmentsChanged != null)
					SelectedAppointmentsChanged(this, EventArgs.Empty);
				return;
			}
		}

		/// <summary>
		/// Raises the double-click once the button is up: a dialog opened while it is down takes
		/// the button-up, and the control would count every later click as a double-click.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			ScheduleAppointment hit = m_doubleClicked;
			m_doubleClicked = null;
			if (hit != null && AppointmentDoubleClick != null)
				AppointmentDoubleClick(this, new AppointmentEventArgs(hit));
		}
	}

	/// <summary>
	/// A month calendar. Once Schedule is set, picking days moves that schedule to them.
	/// </summary>
	public class Calendar : MonthCalendar, ISupportInitialize
	{
		private CalendarDayOfWeek m_firstDayOfWeek;
		private CalendarSelectionStyle m_selectionStyle;
		private bool m_doubleClicked;

		public Calendar()
		{
			HeadersFormatStyle = new FormatStyle();
		}

		public BoldDatesMode BoldDatesMode { get; set; }
		public BorderStyle BorderStyle { get; set; }
		public FormatStyle HeadersFormatStyle { get; private set; }
		public OfficeColorScheme OfficeColorScheme { get; set; }
		public bool ShowTrailingDays { get; set; }
		public VisualStyle VisualStyle { get; set; }
		public DateTime FirstMonth { get; set; }
		public DateTime CurrentDate { get; set; }
		public Schedule Schedule { get; set; }

		public new CalendarDayOfWeek FirstDayOfWeek
		{
			get { return m_firstDayOfWeek; }
			set
			{
				m_firstDayOfWeek = value;
				base.FirstDayOfWeek = (Day)Enum.Parse(typeof(Day), value.ToString());
			}
		}

		/// <summary>
		/// Multiple lets a range of days be picked.
		/// </summary>
		public CalendarSelectionStyle SelectionStyle
		{
			get { return m_selectionStyle; }
			set
			{
				m_selectionStyle = value;
				MaxSelectionCount = 366;
			}
		}

		public DateTime[] SelectedDates
		{
			get
			{
				List<DateTime> dates = new List<DateTime>();
				for (DateTime day = SelectionStart.Date; day <= SelectionEnd.Date; day = day.AddDays(1))
					dates.Add(day);
				return dates.ToArray();
			}
			set { SetSelectionRange(value[0], value[value.Length - 1]); }
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		protected override void OnDateChanged(DateRangeEventArgs e)
		{
			base.OnDateChanged(e);
			if (Schedule != null)
			{
				Schedule.SelectedDays = new DateRange(e.Start, e.End);
				Schedule.Date = e.Start;
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			m_doubleClicked = e.Clicks == 2 && HitTest(e.Location).HitArea == HitArea.Date;
		}

		/// <summary>
		/// Raises the double-click once the button is up, as Schedule does.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (m_doubleClicked)
			{
				m_doubleClicked = false;
				OnDoubleClick(e);
			}
		}
	}
}
