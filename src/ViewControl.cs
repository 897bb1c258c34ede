/*
 * Shows an Agent's scheduled entries either as a sortable list or as a Janus day, week or month
 * calendar, and toolbar toggle buttons switch between the two views. The constructor registers the
 * schedule with the agent, fills the sunrise and sunset header labels and subscribes to
 * EntryListChanged. That event rebuilds both views, moving onto the UI thread first. A selection
 * in either view passes through OnSelectedEventChanged into SelectedEvent, which enables or
 * disables Edit and Delete. Add, Edit and Delete from the toolbar, the context menu or a double
 * click are handed to the agent.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Control4.Common.Driver;
using Control4.Designer.Controls;

namespace jalletia
{
	/// <summary>
	/// Summary description for ViewControl.
	/// </summary>
	public class ViewControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Owns the context menu, image list and tooltip created with it, and is disposed in
		/// Dispose.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.ListView m_list;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private Control4.Designer.Controls.GradientPanel m_headerPanel;
		private System.Windows.Forms.Label m_sunriseLabel;
		private System.Windows.Forms.Label m_sunsetLabel;
		private System.Windows.Forms.Panel m_clientPanel;

		/// <summary>
		/// Supplies entries, occurrences and sunrise/sunset text, and receives every add, edit and
		/// delete; the constructor dereferences it, so it must not be null.
		/// </summary>
		private Agent m_agent = null;
		private Janus.Windows.Schedule.Schedule m_schedule;
        private System.Windows.Forms.ImageList m_images;
        private System.Windows.Forms.ToolTip m_tooltip;
        private System.Windows.Forms.ToolBarButton ListButton;
        private System.Windows.Forms.ToolBarButton DayButton;
        private System.Windows.Forms.ToolBarButton WeekButton;
        private System.Windows.Forms.ToolBarButton MonthButton;
        private System.Windows.Forms.ToolBarButton SeparatorButton;
        private System.Windows.Forms.ToolBarButton NewButton;
        private System.Windows.Forms.ToolBarButton EditButton;
        private System.Windows.Forms.ToolBarButton DeleteButton;
        private DoubleBufferedPanel m_toolBarPanel;
        private System.Windows.Forms.ToolBar m_leftToolBar;
        private System.Windows.Forms.ToolBar m_rightToolBar;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        /// <summary>
        /// Backing field for SelectedEvent; set it through the property so that button enablement
        /// stays in step.
        /// </summary>
        private ScheduledEntry m_selectedEvent;

        /// <summary>
        /// A value of -1 means no column has been sorted yet, so the first click on any column
        /// sorts it ascending.
        /// </summary>
        private int m_sortColumn = -1;
        
		public ViewControl(Agent agent)
		{
			// Must run first, because the following lines use m_schedule, the labels and the
			// tooltip that it creates.
			InitializeComponent();

			m_agent = agent;
			m_agent.RegisterScheduleControl(m_schedule);
            // Index 0 is read as the sunrise text and index 1 as the sunset text, so the array
            // needs at least two elements; the leading spaces keep the text clear of the label
            // image, which is aligned MiddleLeft.
            string[] sunriseSunset = m_agent.GetSunriseSunset(DateTime.Now);
			m_sunriseLabel.Text = string.Format("       {0}", sunriseSunset[0]);
			m_sunsetLabel.Text = string.Format("       {0}", sunriseSunset[1]);
            string day = DateTime.Now.ToShortDateString();
            // Replaces the designer's plain "Sunrise" and "Sunset" tooltips with ones that name
            // today's date.
            m_tooltip.SetToolTip(m_sunriseLabel, string.Format("Sunrise on {0}", day));
            m_tooltip.SetToolTip(m_sunsetLabel, string.Format("Sunset on {0}", day));
			// Dispose removes this handler again; the list and schedule selection handlers are
			// wired in InitializeComponent.
			m_agent.EntryListChanged += new EntryListChangedHandler(OnEventListChanged);
            m_list.ColumnClick += new ColumnClickEventHandler(list_ColumnClick);

            // Runs the property setter so that Edit and Delete start out disabled.
            SelectedEvent = null;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// A new delegate instance still removes the handler, because delegate equality
				// compares target and method; otherwise the agent would keep calling into a
				// disposed control.
				m_agent.EntryListChanged -= new EntryListChangedHandler(OnEventListChanged);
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewControl));
            this.m_list = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_schedule = new Janus.Windows.Schedule.Schedule();
            this.m_headerPanel = new Control4.Designer.Controls.GradientPanel();
            this.m_sunsetLabel = new System.Windows.Forms.Label();
            this.m_sunriseLabel = new System.Windows.Forms.Label();
            this.m_clientPanel = new System.Windows.Forms.Panel();
            this.m_toolBarPanel = new Control4.Designer.Controls.DoubleBufferedPanel();
            this.m_leftToolBar = new System.Windows.Forms.ToolBar();
            this.ListButton = new System.Windows.Forms.ToolBarButton();
            this.DayButton = new System.Windows.Forms.ToolBarButton();
            this.WeekButton = new System.Windows.Forms.ToolBarButton();
            this.MonthButton = new System.Windows.Forms.ToolBarButton();
            this.m_images = new System.Windows.Forms.ImageList(this.components);
            this.m_rightToolBar = new System.Windows.Forms.ToolBar();
            this.NewButton = new System.Windows.Forms.ToolBarButton();
            this.EditButton = new System.Windows.Forms.ToolBarButton();
            this.DeleteButton = new System.Windows.Forms.ToolBarButton();
            this.SeparatorButton = new System.Windows.Forms.ToolBarButton();
            this.m_tooltip = new System.Windows.Forms.ToolTip(this.components);
            this.contextMenuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_schedule)).BeginInit();
            this.m_headerPanel.SuspendLayout();
            this.m_clientPanel.SuspendLayout();
            this.m_toolBarPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_list
            // 
            this.m_list.BackColor = System.Drawing.SystemColors.Window;
            this.m_list.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_list.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5,
            this.columnHeader6});
            this.m_list.ContextMenuStrip = this.contextMenuStrip1;
            this.m_list.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_list.FullRowSelect = true;
            this.m_list.GridLines = true;
            this.m_list.HideSelection = false;
            this.m_list.Location = new System.Drawing.Point(0, 28);
            this.m_list.Name = "m_list";
            this.m_list.Size = new System.Drawing.Size(696, 453);
            this.m_list.TabIndex = 7;
            this.m_list.UseCompatibleStateImageBehavior = false;
            this.m_list.View = System.Windows.Forms.View.Details;
            this.m_list.ItemActivate += new System.EventHandler(this.OnListItemActivated);
            this.m_list.SelectedIndexChanged += new System.EventHandler(this.OnSelectedEventChanged);
            this.m_list.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Name";
            this.columnHeader1.Width = 200;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Time";
            this.columnHeader2.Width = 100;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Start Date";
            this.columnHeader3.Width = 65;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Repeats";
            this.columnHeader4.Width = 80;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "End Date";
            this.columnHeader5.Width = 65;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Next Occurrence";
            this.columnHeader6.Width = 300;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addToolStripMenuItem,
            this.editToolStripMenuItem,
            this.deleteToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(132, 70);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // addToolStripMenuItem
            // 
            this.addToolStripMenuItem.Name = "addToolStripMenuItem";
            this.addToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Insert;
            this.addToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
            this.addToolStripMenuItem.Text = "Add";
            this.addToolStripMenuItem.Click += new System.EventHandler(this.addToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
            this.editToolStripMenuItem.Text = "Edit";
            this.editToolStripMenuItem.Click += new System.EventHandler(this.editToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.deleteToolStripMenuItem.Size = new System.Drawing.Size(131, 22);
            this.deleteToolStripMenuItem.Text = "Delete";
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // m_schedule
            // 
            this.m_schedule.AddNewMode = Janus.Windows.Schedule.AddNewMode.Drag;
            this.m_schedule.AllowAppointmentDrag = Janus.Windows.Schedule.AllowAppointmentDrag.None;
            this.m_schedule.AllowDelete = false;
            this.m_schedule.AllowDragInNonWorkingTime = false;
            this.m_schedule.AllowEdit = false;
            this.m_schedule.AlternatingMonthDaysFormatStyle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(244)))), ((int)(((byte)(188)))));
            this.m_schedule.AppointmentsFormatStyle.BackColor = System.Drawing.SystemColors.Window;
            this.m_schedule.BorderStyle = Janus.Windows.Schedule.BorderStyle.None;
            this.m_schedule.ClockStyle = Janus.Windows.Schedule.ClockStyle.Edit;
            this.m_schedule.CustomDateFormat = "ddd dd MMM ";
            this.m_schedule.DayNavigationButtons = true;
            this.m_schedule.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_schedule.FirstVisibleTime = System.TimeSpan.Parse("00:00:00");
            this.m_schedule.Location = new System.Drawing.Point(0, 28);
            this.m_schedule.MonthDaysFormatStyle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(213)))));
            this.m_schedule.MultiSelect = false;
            this.m_schedule.Name = "m_schedule";
            this.m_schedule.NewAppointmentText = "                             ";
            this.m_schedule.ShowAllDayArea = false;
            this.m_schedule.ShowTimeHintOnAppointments = Janus.Windows.Schedule.TimeHintOnAppointments.StartingTime;
            this.m_schedule.Size = new System.Drawing.Size(696, 453);
            this.m_schedule.TabIndex = 8;
            this.m_schedule.VisualStyle = Janus.Windows.Schedule.VisualStyle.Flat;
            this.m_schedule.VisualStyleAreas.AllDayAreaStyle = Janus.Windows.Schedule.VisualStyle.Flat;
            this.m_schedule.VisualStyleAreas.AppointmentsBorder = Janus.Windows.Schedule.VisualStyle.Flat;
            this.m_schedule.VisualStyleAreas.ControlBorderStyle = Janus.Windows.Schedule.VisualStyle.Flat;
            this.m_schedule.VisualStyleAreas.GridLineStyle = Janus.Windows.Schedule.VisualStyle.Flat;
            this.m_schedule.VisualStyleAreas.HeadersStyle = Janus.Windows.Schedule.VisualStyle.Flat;
            this.m_schedule.VisualStyleAreas.TimeNavigatorStyle = Janus.Windows.Schedule.VisualStyle.Flat;
            this.m_schedule.WorkWeek = ((Janus.Windows.Schedule.ScheduleDayOfWeek)(((((((Janus.Windows.Schedule.ScheduleDayOfWeek.Sun | Janus.Windows.Schedule.ScheduleDayOfWeek.Mon)
                        | Janus.Windows.Schedule.ScheduleDayOfWeek.Tue)
                        | Janus.Windows.Schedule.ScheduleDayOfWeek.Wed)
                        | Janus.Windows.Schedule.ScheduleDayOfWeek.Thu)
                        | Janus.Windows.Schedule.ScheduleDayOfWeek.Fri)
                        | Janus.Windows.Schedule.ScheduleDayOfWeek.Sat)));
            this.m_schedule.AppointmentDoubleClick += new Janus.Windows.Schedule.AppointmentEventHandler(this.OnDoubleClickEvent);
            this.m_schedule.ViewChanged += new System.EventHandler(this.OnScheduleViewChanged);
            this.m_schedule.SelectedAppointmentsChanged += new System.EventHandler(this.OnSelectedEventChanged);
            this.m_schedule.DatesChanged += new System.EventHandler(this.OnDatesChanged);
            this.m_schedule.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
            // 
            // m_headerPanel
            // 
            this.m_headerPanel.Controls.Add(this.m_sunsetLabel);
            this.m_headerPanel.Controls.Add(this.m_sunriseLabel);
            this.m_headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_headerPanel.HasBottomBorder = true;
            this.m_headerPanel.HasTopBorder = false;
            this.m_headerPanel.Location = new System.Drawing.Point(0, 0);
            this.m_headerPanel.Name = "m_headerPanel";
            this.m_headerPanel.PanelType = Control4.Designer.Controls.GradientPanelType.Normal;
            this.m_headerPanel.Size = new System.Drawing.Size(696, 23);
            this.m_headerPanel.TabIndex = 14;
            this.m_headerPanel.Text = "Scheduler";
            // 
            // m_sunsetLabel
            // 
            this.m_sunsetLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_sunsetLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_sunsetLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_sunsetLabel.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.m_sunsetLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_sunsetLabel.Image")));
            this.m_sunsetLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_sunsetLabel.Location = new System.Drawing.Point(608, 0);
            this.m_sunsetLabel.Name = "m_sunsetLabel";
            this.m_sunsetLabel.Size = new System.Drawing.Size(80, 24);
            this.m_sunsetLabel.TabIndex = 3;
            this.m_sunsetLabel.Text = "       Sunset";
            this.m_sunsetLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_tooltip.SetToolTip(this.m_sunsetLabel, "Sunset");
            // 
            // m_sunriseLabel
            // 
            this.m_sunriseLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_sunriseLabel.BackColor = System.Drawing.Color.Transparent;
            this.m_sunriseLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_sunriseLabel.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.m_sunriseLabel.Image = ((System.Drawing.Image)(resources.GetObject("m_sunriseLabel.Image")));
            this.m_sunriseLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_sunriseLabel.Location = new System.Drawing.Point(512, 0);
            this.m_sunriseLabel.Name = "m_sunriseLabel";
            this.m_sunriseLabel.Size = new System.Drawing.Size(80, 24);
            this.m_sunriseLabel.TabIndex = 2;
            this.m_sunriseLabel.Text = "       Sunrise";
            this.m_sunriseLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_tooltip.SetToolTip(this.m_sunriseLabel, "Sunrise");
            // 
            // m_clientPanel
            // 
            this.m_clientPanel.AutoScroll = true;
            this.m_clientPanel.BackColor = System.Drawing.SystemColors.Control;
            this.m_clientPanel.Controls.Add(this.m_list);
            this.m_clientPanel.Controls.Add(this.m_schedule);
            this.m_clientPanel.Controls.Add(this.m_toolBarPanel);
            this.m_clientPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_clientPanel.Location = new System.Drawing.Point(0, 23);
            this.m_clientPanel.Name = "m_clientPanel";
            this.m_clientPanel.Size = new System.Drawing.Size(696, 481);
            this.m_clientPanel.TabIndex = 15;
            // 
            // m_toolBarPanel
            // 
            this.m_toolBarPanel.Controls.Add(this.m_leftToolBar);
            this.m_toolBarPanel.Controls.Add(this.m_rightToolBar);
            this.m_toolBarPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_toolBarPanel.Location = new System.Drawing.Point(0, 0);
            this.m_toolBarPanel.Name = "m_toolBarPanel";
            this.m_toolBarPanel.Size = new System.Drawing.Size(696, 28);
            this.m_toolBarPanel.TabIndex = 10;
            this.m_toolBarPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaintToolbarPanel);
            // 
            // m_leftToolBar
            // 
            this.m_leftToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.ListButton,
            this.DayButton,
            this.WeekButton,
            this.MonthButton});
            this.m_leftToolBar.Cursor = System.Windows.Forms.Cursors.Default;
            this.m_leftToolBar.Divider = false;
            this.m_leftToolBar.Dock = System.Windows.Forms.DockStyle.None;
            this.m_leftToolBar.DropDownArrows = true;
            this.m_leftToolBar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_leftToolBar.ImageList = this.m_images;
            this.m_leftToolBar.Location = new System.Drawing.Point(4, 1);
            this.m_leftToolBar.Name = "m_leftToolBar";
            this.m_leftToolBar.ShowToolTips = true;
            this.m_leftToolBar.Size = new System.Drawing.Size(350, 26);
            this.m_leftToolBar.TabIndex = 9;
            this.m_leftToolBar.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
            this.m_leftToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.OnToolBarButtonClicked);
            // 
            // ListButton
            // 
            this.ListButton.ImageIndex = 8;
            this.ListButton.Name = "ListButton";
            this.ListButton.Pushed = true;
            this.ListButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            this.ListButton.Text = "List";
            // 
            // DayButton
            // 
            this.DayButton.ImageIndex = 3;
            this.DayButton.Name = "DayButton";
            this.DayButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            this.DayButton.Text = "Day";
            // 
            // WeekButton
            // 
            this.WeekButton.ImageIndex = 5;
            this.WeekButton.Name = "WeekButton";
            this.WeekButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            this.WeekButton.Text = "Week";
            // 
            // MonthButton
            // 
            this.MonthButton.ImageIndex = 6;
            this.MonthButton.Name = "MonthButton";
            this.MonthButton.Style = System.Windows.Forms.ToolBarButtonStyle.ToggleButton;
            this.MonthButton.Text = "Month";
            // 
            // m_images
            // 
            this.m_images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_images.ImageStream")));
            this.m_images.TransparentColor = System.Drawing.Color.Transparent;
            this.m_images.Images.SetKeyName(0, "");
            this.m_images.Images.SetKeyName(1, "");
            this.m_images.Images.SetKeyName(2, "");
            this.m_images.Images.SetKeyName(3, "");
            this.m_images.Images.SetKeyName(4, "");
            this.m_images.Images.SetKeyName(5, "");
            this.m_images.Images.SetKeyName(6, "");
            this.m_images.Images.SetKeyName(7, "");
            this.m_images.Images.SetKeyName(8, "");
            // 
            // m_rightToolBar
            // 
            this.m_rightToolBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.m_rightToolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.NewButton,
            this.EditButton,
            this.DeleteButton});
            this.m_rightToolBar.Cursor = System.Windows.Forms.Cursors.Default;
            this.m_rightToolBar.Divider = false;
            this.m_rightToolBar.Dock = System.Windows.Forms.DockStyle.None;
            this.m_rightToolBar.DropDownArrows = true;
            this.m_rightToolBar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_rightToolBar.ImageList = this.m_images;
            this.m_rightToolBar.Location = new System.Drawing.Point(504, 1);
            this.m_rightToolBar.Name = "m_rightToolBar";
            this.m_rightToolBar.ShowToolTips = true;
            this.m_rightToolBar.Size = new System.Drawing.Size(192, 26);
            this.m_rightToolBar.TabIndex = 9;
            this.m_rightToolBar.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
            this.m_rightToolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.OnToolBarButtonClicked);
            // 
            // NewButton
            // 
            this.NewButton.ImageIndex = 0;
            this.NewButton.Name = "NewButton";
            this.NewButton.Text = "Add...";
            // 
            // EditButton
            // 
            this.EditButton.ImageIndex = 7;
            this.EditButton.Name = "EditButton";
            this.EditButton.Text = "Edit...";
            // 
            // DeleteButton
            // 
            this.DeleteButton.ImageIndex = 2;
            this.DeleteButton.Name = "DeleteButton";
            this.DeleteButton.Text = "Delete";
            // 
            // SeparatorButton
            // 
            this.SeparatorButton.Name = "SeparatorButton";
            this.SeparatorButton.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // ViewControl
            // 
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(528, 112);
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.m_clientPanel);
            this.Controls.Add(this.m_headerPanel);
            this.Name = "ViewControl";
            this.Size = new System.Drawing.Size(696, 504);
            this.Load += new System.EventHandler(this.OnLoad);
            this.contextMenuStrip1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_schedule)).EndInit();
            this.m_headerPanel.ResumeLayout(false);
            this.m_clientPanel.ResumeLayout(false);
            this.m_toolBarPanel.ResumeLayout(false);
            this.m_toolBarPanel.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

        
        /// <summary>
        /// Clears the schedule and refills it with the agent's occurrences inside the schedule's
        /// current DateRange, so it must run again whenever the view or dates change.
        /// </summary>
        private void RefreshSchedule()
        {
            Cursor.Current = Cursors.WaitCursor;

            m_schedule.Appointments.Clear();
            foreach(EventOccurrence occurrence in m_agent.GetEventOccurrences(m_schedule.DateRange.Start, m_schedule.DateRange.End))
            {
                // Each appointment lasts one minute from the occurrence time, for example 07:30 to
                // 07:31.
                Janus.Windows.Schedule.ScheduleAppointment appointment = new Janus.Windows.Schedule.ScheduleAppointment(occurrence.DateTime,
                    occurrence.DateTime + new TimeSpan(0,0,1,0), occurrence.ToString());
                // Kept so that OnSelectedEventChanged can map a selected appointment back to its
                // entry through EventID.
                appointment.Tag = occurrence;
                m_schedule.Appointments.Add(appointment);
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Rebuilds every list row from GetArrayOfEntries and skips entries marked Hidden.
        /// </summary>
        private void RefreshListView()
        {
            Cursor.Current = Cursors.WaitCursor;
            m_list.Items.Clear();
            
            foreach(ScheduledEntry entry in m_agent.GetArrayOfEntries())
            {
                if (entry.Hidden)
                    continue;

                string time = entry.ToString("time");
                string start = entry.ToString("start");
                string repeat = entry.ToString("repeat");
                string end = entry.ToString("end");
                string next = entry.ToString("next");
                // The sorting strings are stored as extra subitems 6 to 9; only six column headers
                // exist, so they are not displayed, but list_ColumnClick points the comparer at
                // them.
                string timeSorting = entry.ToString("timeSorting");
                string startSorting = entry.ToString("startSorting");
                string endSorting = entry.ToString("endSorting");
                string nextSorting = entry.ToString("nextSorting");

                // The order must match the columns: 0 to 5 are the visible Name through Next
                // Occurrence values, and 6 to 9 are the sort keys for Time, Start, End and Next.
                string[] itemLabels = { entry.Description, 
                                          time, start, repeat, end, next,
                                          timeSorting, startSorting, endSorting, nextSorting };

                ListViewItem item = new ListViewItem(itemLabels);
                // The entry tag is read back by selection, activation and delete.
                item.Tag = entry;
                m_list.Items.Add(item);
            }
            Cursor.Current = Cursors.Default;
        }

		/// <summary>
		/// Makes the four toggle buttons behave as one group. A toggle flips its own Pushed state
		/// when clicked, so this resets them all to match the visible view.
		/// </summary>
		private void UpdateToolBarButtons()
        {
            if (m_list.Visible)
            {
                ListButton.Pushed = true;
                DayButton.Pushed = WeekButton.Pushed = MonthButton.Pushed = false;
            }
            else
            {
                ListButton.Pushed = false;

                // Any other schedule view leaves all three calendar buttons released.
                if (m_schedule.View == Janus.Windows.Schedule.ScheduleView.Day)
                {
                    DayButton.Pushed = true;
                    WeekButton.Pushed = MonthButton.Pushed = false;
                }
                else if (m_schedule.View == Janus.Windows.Schedule.ScheduleView.Week)
                {
                    WeekButton.Pushed = true;
                    DayButton.Pushed = MonthButton.Pushed = false;
                }
                else if (m_schedule.View == Janus.Windows.Schedule.ScheduleView.Month)
                {
                    MonthButton.Pushed = true;
                    DayButton.Pushed = WeekButton.Pushed = false;
                }
                else
                    DayButton.Pushed = WeekButton.Pushed = MonthButton.Pushed = false;   
            }
        }

        /// <summary>
        /// Month view gets transparent appointment backgrounds and other views get the window
        /// colour; the toolbar is synced here because the schedule control can change its view on
        /// its own.
        /// </summary>
        private void OnScheduleViewChanged(object sender, EventArgs e)
        {
            if (m_schedule.View == Janus.Windows.Schedule.ScheduleView.Month) 
                m_schedule.AppointmentsFormatStyle.BackColor = Color.Transparent;
            else
                m_schedule.AppointmentsFormatStyle.BackColor = SystemColors.Window;

            UpdateToolBarButtons();
        }

        private void OnToolBarButtonClicked(object sender, ToolBarButtonClickEventArgs e)
        {
            // Add, Edit and Delete leave the view unchanged but still fall through to the button
            // sync and schedule refresh at the end.
            if (e.Button == NewButton)
                AddEvent();

            else if (e.Button == EditButton)
                EditEvent();

            else if (e.Button == DeleteButton)
                DeleteEvent();

            else if (e.Button == ListButton)
            {
                m_list.Visible = true;
                m_schedule.Visible = false;
            }
            else if (e.Button == DayButton)
            {
                m_list.Visible = false;
                m_schedule.Visible = true;
                // Day view jumps to today, scrolls to midnight and selects only today, so AddEvent
                // then sees a single-day selection.
                m_schedule.View = Janus.Windows.Schedule.ScheduleView.Day;
                m_schedule.Date = DateTime.Now;
                m_schedule.FirstVisibleTime = new TimeSpan(0,0,0);
                DateTime startTime = m_schedule.Date;
                m_schedule.SelectedDays = new Janus.Windows.Schedule.DateRange(startTime, startTime);
                }
            else if (e.Button == WeekButton)
            {
                m_list.Visible = false;
                m_schedule.Visible = true;
                m_schedule.View = Janus.Windows.Schedule.ScheduleView.Week;
            }
            else if (e.Button == MonthButton)
            {
                m_list.Visible = false;
                m_schedule.Visible = true;
                // Weeks is set to 5 before the view switches to Month.
                m_schedule.Weeks = 5;
                m_schedule.View = Janus.Windows.Schedule.ScheduleView.Month;
            }

            UpdateToolBarButtons();
            // The view switch changes DateRange, so the appointments are reloaded; this also runs
            // when List is chosen, even though the schedule is then hidden.
            RefreshSchedule();
        }

        /// <summary>
        /// In list view the new entry starts now. In a calendar view, a one-day selection passes
        /// its start time, and a multi-day range passes the range with false in Month view and true
        /// in other views.
        /// </summary>
        private void AddEvent()
        {
            if (m_list.Visible)
                m_agent.AddEntry(DateTime.Now);
            else
            {
                // Only the dates are compared, so a 09:00 to 10:00 selection on one day counts as
                // a single day and passes 09:00.
                if (m_schedule.SelectedDays.Start.Date.Equals(m_schedule.SelectedDays.End.Date))
                    m_agent.AddEntry(m_schedule.SelectedDays.Start);
                else if (m_schedule.View == Janus.Windows.Schedule.ScheduleView.Month)
                    m_agent.AddEntry(m_schedule.SelectedDays, false);
                else
                    m_agent.AddEntry(m_schedule.SelectedDays, true);
            }
        }

        /// <summary>
        /// Does nothing when there is no selection, for example after a list refresh clears it.
        /// </summary>
        private void EditEvent()
        {
            if (SelectedEvent != null)
                m_agent.EditEntry(SelectedEvent);
        }

        private void DeleteEvent()
        {
            string caption = string.Empty;

            // In the calendar views the selection is the picked appointment's entry.
            if (!m_list.Visible)
            {
                // Calendar views carry a single selected entry, so one singular confirmation
                // covers them.
                if (SelectedEvent != null && DialogResult.Yes == MessageBox.Show(this, "Are you sure you want to delete the selected event?", "Delete Event", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    m_agent.DeleteEvent(SelectedEvent);
                return;
            }
            // With no rows selected it returns before any dialog; the caption is plural when more
            // than one row is selected.
            if (m_list.SelectedItems.Count == 0)
                return;
            else if (m_list.SelectedItems.Count == 1)
                caption = "Are you sure you want to delete the selected event?";
            else if (m_list.SelectedItems.Count > 1)
                caption = "Are you sure you want to delete the selected events?";

            // A YesNo box returns only Yes or No, so anything other than No goes on to delete.
            if (DialogResult.No == MessageBox.Show(this, caption, "Delete Event", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                return;

            // Each selected row's tagged entry is deleted; rows without a ScheduledEntry tag are
            // skipped.
            foreach (ListViewItem item in m_list.SelectedItems)
            {
                ScheduledEntry entry = item.Tag as ScheduledEntry;
                if (entry != null)
                    m_agent.DeleteEvent(entry);
            }
        }

        //Called after the control is loaded but before it's visible.
        private void OnLoad(object sender, EventArgs e)
        {
            // Only the list is filled here; the schedule first loads on a view switch, a date
            // change or an entry list change.
            RefreshListView();
        }

        private void list_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            // A new column starts ascending, and clicking the same column again flips between
            // ascending and descending.
            if(e.Column != m_sortColumn)
            {
                // Set the sort column to the new one.
                m_sortColumn = e.Column;

                // Set the sort order.
                m_list.Sorting = SortOrder.Ascending;
            }
            else
            {
                // Determine what the last sort order was and change it.
                if (m_list.Sorting == SortOrder.Ascending)
                    m_list.Sorting = SortOrder.Descending;
                else
                    m_list.Sorting = SortOrder.Ascending;
            }

            // Call the sort method to manually sort.
            SortType isort = SortType.STRING_IGNORE_CASE;

            // Maps visible columns to sort-key subitems: Time 1→6 compared as DATETIME, Start 2→7,
            // End 4→8 and Next 5→9 as case-insensitive strings. Name (0) and Repeats (3) sort by
            // their shown text; clicking Start twice sorts subitem 7 ascending, then descending.
            int listViewSubItem = e.Column;
            if (e.Column == 1) // Time
            {
                listViewSubItem = 6;
                isort = SortType.DATETIME;
            }
            else if (e.Column == 2) // Start Date
                listViewSubItem = 7;
            else if (e.Column == 4) // End Date
                listViewSubItem = 8;
            else if (e.Column == 5) // Next Occurrence
                listViewSubItem = 9;

            // Assigning ListViewItemSorter makes the ListView re-sort immediately with the new
            // comparer.
            m_list.ListViewItemSorter = new ListViewItemComparer(listViewSubItem, m_list.Sorting, isort);

            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Only the bottom edge gets a one-pixel line in the scheme's border colour; the other
        /// edges have width 0.
        /// </summary>
        private void OnPaintToolbarPanel(object sender, PaintEventArgs e)
        {
            Color borderColor = Scheme.BorderColor;
            ControlPaint.DrawBorder(e.Graphics, m_toolBarPanel.ClientRectangle, 
                borderColor, 0, ButtonBorderStyle.Solid,     // Left
                borderColor, 0, ButtonBorderStyle.Solid,     // Top
                borderColor, 0, ButtonBorderStyle.Solid,     // Right
                borderColor, 1, ButtonBorderStyle.Solid);     // Bottom

        }

        /// <summary>
        /// Holds the entry chosen in whichever view is active; the setter keeps Edit and Delete
        /// enablement tied to it.
        /// </summary>
        private ScheduledEntry SelectedEvent
        {
            get 
            { 
                return m_selectedEvent; 
            }
            set 
            { 
                m_selectedEvent = value;

                // Edit and Delete are enabled only for an entry that is not locked; with no
                // selection both stay disabled. The Delete menu item follows DeleteButton when
                // the menu opens, in contextMenuStrip1_Opening.
                if (m_selectedEvent != null)
                {
                    EditButton.Enabled = !m_selectedEvent.Locked;
                    editToolStripMenuItem.Enabled = !m_selectedEvent.Locked;
                    DeleteButton.Enabled = !m_selectedEvent.Locked;
                }
                else
                {
                    EditButton.Enabled = (m_selectedEvent != null);
                    editToolStripMenuItem.Enabled = (m_selectedEvent != null);
                    DeleteButton.Enabled = (m_selectedEvent != null);
                }
            }
        }

		#region Scheduler event handling

        /// <summary>
        /// The agent may raise this off the UI thread, so it re-posts itself through BeginInvoke
        /// and returns. The selection is then cleared because its rows and appointments are about
        /// to be rebuilt.
        /// </summary>
        private void OnEventListChanged()
        {
			if (InvokeRequired)
            {
                BeginInvoke(new EntryListChangedHandler(OnEventListChanged));
                return;
            }

			SelectedEvent = null;
            RefreshListView();
            RefreshSchedule();
        }

		private void OnDatesChanged(object sender, EventArgs e)
		{
		    RefreshSchedule();
		}

	    /// <summary>
	    /// Shared by the list's SelectedIndexChanged and the schedule's
	    /// SelectedAppointmentsChanged, with the sender's type choosing the branch. Starting from
	    /// null means an empty selection disables Edit and Delete.
	    /// </summary>
	    private void OnSelectedEventChanged(object sender, EventArgs e)
	    {
		    SelectedEvent = null;
		    ListView list = sender as ListView;
		    if (list != null)
		    {
			    if (list.SelectedItems.Count > 0)
				    SelectedEvent = list.SelectedItems[0].Tag as ScheduledEntry;
		    }
		    else
		    {
			    if (m_schedule.SelectedAppointments.Count > 0)
			    {
				    // Only the first selected appointment counts; its occurrence's EventID is
				    // resolved to the entry through the agent.
				    EventOccurrence occurrence = m_schedule.SelectedAppointments[0].Tag as EventOccurrence;
				    if (occurrence != null)
					    SelectedEvent = m_agent.GetEntry(occurrence.EventID);
			    }
		    }
	    }

        /// <summary>
        /// Double-clicking an appointment edits the selected entry, or adds one at the current time
        /// when nothing is selected.
        /// </summary>
        private void OnDoubleClickEvent(object sender, Janus.Windows.Schedule.AppointmentEventArgs e)
        {
            if (SelectedEvent != null)
                m_agent.EditEntry(SelectedEvent);
            else
                m_agent.AddEntry(DateTime.Now);
        }

        /// <summary>
        /// Activation edits only the first selected row, even when several rows are selected.
        /// </summary>
        private void OnListItemActivated(object sender, EventArgs e)
        {
            if (m_list.SelectedItems.Count > 0)
            {
                ScheduledEntry entry = m_list.SelectedItems[0].Tag as ScheduledEntry;
                if (entry != null)
                    m_agent.EditEntry(entry);
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            
        }

        private void addToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddEvent();
        }

        private void editToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EditEvent();
        }

        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeleteEvent();
        }

        /// <summary>
        /// The context menu belongs to the list, so Delete is enabled only when list rows are
        /// selected and DeleteButton is enabled, which rules out a locked entry.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            deleteToolStripMenuItem.Enabled = m_list.SelectedItems.Count > 0 && DeleteButton.Enabled;
        }
		#endregion
	}
}
