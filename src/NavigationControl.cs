/*
 * Presents a month calendar bound to the agent's schedule, with header buttons that jump to today
 * and add entries. The calendar has no Schedule until the agent raises ScheduleControlRegistered,
 * which also moves it to today. The Add button and a double-click both pass the selected dates to
 * the agent's AddEntry.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Janus.Windows.Schedule;
using Control4.Designer.Controls;

namespace jalletia
{
	public class NavigationControl : UserControl
	{
		private IContainer components;
		private Agent m_agent;
		private System.Windows.Forms.Button m_newButton;
		private System.Windows.Forms.Button m_todayButton;
		private Janus.Windows.Schedule.Calendar m_calendar;
		private Control4.Designer.Controls.GradientPanel m_header;

		public NavigationControl(Agent agent)
		{
			InitializeComponent();

			m_agent = agent;
			m_agent.ScheduleControlRegistered += new ScheduleControlRegisteredEventHandler(OnScheduleControlRegistered);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				m_agent.ScheduleControlRegistered -= new ScheduleControlRegisteredEventHandler(OnScheduleControlRegistered);

				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_calendar = new Janus.Windows.Schedule.Calendar();
			this.m_header = new Control4.Designer.Controls.GradientPanel();
			this.m_newButton = new System.Windows.Forms.Button();
			this.m_todayButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.m_calendar)).BeginInit();
			this.m_header.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_calendar
			// 
			this.m_calendar.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.m_calendar.BoldDatesMode = Janus.Windows.Schedule.BoldDatesMode.AllData;
			this.m_calendar.BorderStyle = Janus.Windows.Schedule.BorderStyle.None;
			this.m_calendar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_calendar.FirstDayOfWeek = Janus.Windows.Schedule.CalendarDayOfWeek.Monday;
			this.m_calendar.HeadersFormatStyle.BackColor = System.Drawing.SystemColors.Control;
			this.m_calendar.Location = new System.Drawing.Point(0, 23);
			this.m_calendar.MaxDate = new System.DateTime(2040, 1, 1, 0, 0, 0, 0);
			this.m_calendar.MaxSelectionCount = 1;
			this.m_calendar.MinDate = new System.DateTime(2001, 1, 1, 0, 0, 0, 0);
			this.m_calendar.Name = "m_calendar";
			this.m_calendar.OfficeColorScheme = Janus.Windows.Schedule.OfficeColorScheme.Beige;
			this.m_calendar.SelectionStyle = Janus.Windows.Schedule.CalendarSelectionStyle.Multiple;
			this.m_calendar.ShowTrailingDays = false;
			this.m_calendar.Size = new System.Drawing.Size(148, 400);
			this.m_calendar.TabIndex = 11;
			this.m_calendar.VisualStyle = Janus.Windows.Schedule.VisualStyle.Office2003;
			this.m_calendar.DoubleClick += new System.EventHandler(this.m_calendar_DoubleClick);
			// 
			// m_header
			// 
			this.m_header.Controls.Add(this.m_newButton);
			this.m_header.Controls.Add(this.m_todayButton);
			this.m_header.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_header.HasBottomBorder = true;
			this.m_header.HasTopBorder = false;
			this.m_header.Location = new System.Drawing.Point(0, 0);
			this.m_header.Name = "m_header";
			this.m_header.PanelType = Control4.Designer.Controls.GradientPanelType.Vertical;
			this.m_header.Size = new System.Drawing.Size(289, 23);
			this.m_header.TabIndex = 10;
			this.m_header.Text = "Scheduler";
			// 
			// m_newButton
			// 
			this.m_newButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_newButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_newButton.Location = new System.Drawing.Point(233, 2);
			this.m_newButton.Name = "m_newButton";
			this.m_newButton.Size = new System.Drawing.Size(50, 19);
			this.m_newButton.TabIndex = 1;
			this.m_newButton.Text = "Add...";
			this.m_newButton.Click += new System.EventHandler(this.OnClickNew);
			// 
			// m_todayButton
			// 
			this.m_todayButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_todayButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_todayButton.Location = new System.Drawing.Point(177, 2);
			this.m_todayButton.Name = "m_todayButton";
			this.m_todayButton.Size = new System.Drawing.Size(50, 19);
			this.m_todayButton.TabIndex = 0;
			this.m_todayButton.Text = "Today";
			this.m_todayButton.Click += new System.EventHandler(this.OnClickToday);
			// 
			// NavigationControl
			// 
			this.AutoScroll = true;
			this.AutoScrollMinSize = new System.Drawing.Size(148, 400);
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.m_calendar);
			this.Controls.Add(this.m_header);
			this.Name = "NavigationControl";
			this.Size = new System.Drawing.Size(289, 421);
			this.Layout += new System.Windows.Forms.LayoutEventHandler(this.OnLayout);
			((System.ComponentModel.ISupportInitialize)(this.m_calendar)).EndInit();
			this.m_header.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

        private void OnScheduleControlRegistered(Schedule schedule)
		{
			m_calendar.Schedule = schedule;
			m_calendar.FirstMonth = DateTime.Today;
			m_calendar.CurrentDate = DateTime.Today;
		}

		private void OnClickToday(object sender, EventArgs e)
		{
			m_calendar.SelectedDates = new DateTime[] { DateTime.Today };
			m_calendar.FirstMonth = DateTime.Today;
		}
		
		/// <summary>
		/// Expects at least one selected date. The first and last dates are compared by Date, so
		/// time parts never split a single day into two.
		/// </summary>
		private void OnClickNew(object sender, EventArgs e)
		{
			// Only one date was selected, so just add a new entry for a single day event
			if ( m_calendar.SelectedDates[0].Date.Equals(m_calendar.SelectedDates[m_calendar.SelectedDates.Length-1].Date))
				m_agent.AddEntry(m_calendar.SelectedDates[0]);

			else
			{	// More than one date was selected, so add a new entry for a possible reoccuring event
				// With 3 to 5 May selected, the range runs from the first to the last selected
				// date and goes to AddEntry with false.
				DateRange   range = new DateRange(m_calendar.SelectedDates[0], m_calendar.SelectedDates[m_calendar.SelectedDates.Length-1]);
				
				m_agent.AddEntry(range, false);
			}
		}

		private void OnLayout(object sender, LayoutEventArgs e)
		{
		}

		private void m_calendar_DoubleClick(object sender, EventArgs e)
		{
			// Uses only the first selected date, so a double-click over a range adds a single-day
			// entry.
			m_agent.AddEntry(m_calendar.SelectedDates[0]);
		}
	}
}
