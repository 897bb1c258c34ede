/*
 * A dialog that edits one ScheduledEntry and hands the edited values back. Setting Entry copies
 * the entry's start date, rate, frequency and end date into the form's fields and calls
 * UpdateUIState to show them, then fills in the name and time controls. A caller can instead set
 * StartDate, Rate, Frequency and EndDate and call UpdateUIState itself. OnSettingChanged keeps
 * visibility and enabling in step with the selections. Reading Entry writes the controls back into
 * the same object, or a new one, and OnClickOK only closes the dialog when the name is non-empty
 * and no other entry in ScheduledEntries has it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace jalletia
{
	/// <summary>
	/// Edits one scheduled entry: its name, its time (a time of day, or minutes before or after
	/// sunrise or sunset), its start date, how it repeats and its optional end date.
	/// </summary>
	public class EditEntryForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label m_nameLabel;
		private System.Windows.Forms.TextBox m_nameTextBox;
		private System.Windows.Forms.Label m_timeLabel;
		private System.Windows.Forms.ComboBox m_offsetTypeComboBox;
		private System.Windows.Forms.DateTimePicker m_timePicker;
		private System.Windows.Forms.NumericUpDown m_offsetUpDown;
		private System.Windows.Forms.Label m_startLabel;
		private System.Windows.Forms.DateTimePicker m_startDatePicker;
		private System.Windows.Forms.Label m_repeatLabel;
		private System.Windows.Forms.ComboBox m_frequencyComboBox;
		private System.Windows.Forms.Label m_rateLabel;
		private System.Windows.Forms.NumericUpDown m_rateUpDown;
		private System.Windows.Forms.CheckBox m_endDateCheckBox;
		private System.Windows.Forms.DateTimePicker m_endDatePicker;
		private System.Windows.Forms.Button m_okButton;
		private System.Windows.Forms.Button m_cancelButton;

		private ArrayList m_scheduledEntries = new ArrayList();
		/// <summary>
		/// Null while a new entry is being made; OnClickOK then refuses any name that already
		/// appears in ScheduledEntries.
		/// </summary>
		private ScheduledEntry m_entry;
		private DateTime m_startDate = DateTime.Today;
		private int m_rate = 1;
		private Frequency m_frequency = Frequency.Never;
		private DateTime m_endDate = DateTime.MinValue;

		public EditEntryForm()
		{
			InitializeComponent();

			// The combo's items are in OffsetType order (Time of day = 0 = Midnight), so the index
			// casts both ways. Setting it raises SelectedIndexChanged, so the time picker starts
			// visible and the minutes box hidden.
			m_offsetTypeComboBox.SelectedIndex = (int)OffsetType.Midnight;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_nameLabel = new System.Windows.Forms.Label();
			this.m_nameTextBox = new System.Windows.Forms.TextBox();
			this.m_timeLabel = new System.Windows.Forms.Label();
			this.m_offsetTypeComboBox = new System.Windows.Forms.ComboBox();
			this.m_timePicker = new System.Windows.Forms.DateTimePicker();
			this.m_offsetUpDown = new System.Windows.Forms.NumericUpDown();
			this.m_startLabel = new System.Windows.Forms.Label();
			this.m_startDatePicker = new System.Windows.Forms.DateTimePicker();
			this.m_repeatLabel = new System.Windows.Forms.Label();
			this.m_frequencyComboBox = new System.Windows.Forms.ComboBox();
			this.m_rateLabel = new System.Windows.Forms.Label();
			this.m_rateUpDown = new System.Windows.Forms.NumericUpDown();
			this.m_endDateCheckBox = new System.Windows.Forms.CheckBox();
			this.m_endDatePicker = new System.Windows.Forms.DateTimePicker();
			this.m_okButton = new System.Windows.Forms.Button();
			this.m_cancelButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.m_offsetUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_rateUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// m_nameLabel
			// 
			this.m_nameLabel.Location = new System.Drawing.Point(12, 15);
			this.m_nameLabel.Name = "m_nameLabel";
			this.m_nameLabel.Size = new System.Drawing.Size(80, 20);
			this.m_nameLabel.TabIndex = 0;
			this.m_nameLabel.Text = "Name:";
			// 
			// m_nameTextBox
			// 
			this.m_nameTextBox.Location = new System.Drawing.Point(96, 12);
			this.m_nameTextBox.Name = "m_nameTextBox";
			this.m_nameTextBox.Size = new System.Drawing.Size(256, 20);
			this.m_nameTextBox.TabIndex = 1;
			// 
			// m_timeLabel
			// 
			this.m_timeLabel.Location = new System.Drawing.Point(12, 47);
			this.m_timeLabel.Name = "m_timeLabel";
			this.m_timeLabel.Size = new System.Drawing.Size(80, 20);
			this.m_timeLabel.TabIndex = 2;
			this.m_timeLabel.Text = "Time:";
			// 
			// m_offsetTypeComboBox
			// 
			this.m_offsetTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_offsetTypeComboBox.Items.AddRange(new object[] {
			"Time of day",
			"Minutes from sunrise",
			"Minutes from sunset"});
			this.m_offsetTypeComboBox.Location = new System.Drawing.Point(96, 44);
			this.m_offsetTypeComboBox.Name = "m_offsetTypeComboBox";
			this.m_offsetTypeComboBox.Size = new System.Drawing.Size(150, 21);
			this.m_offsetTypeComboBox.TabIndex = 3;
			this.m_offsetTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.OnSettingChanged);
			// 
			// m_timePicker
			// 
			this.m_timePicker.CustomFormat = "HH:mm";
			this.m_timePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.m_timePicker.Location = new System.Drawing.Point(254, 44);
			this.m_timePicker.Name = "m_timePicker";
			this.m_timePicker.ShowUpDown = true;
			this.m_timePicker.Size = new System.Drawing.Size(98, 20);
			this.m_timePicker.TabIndex = 4;
			// 
			// m_offsetUpDown
			// 
			this.m_offsetUpDown.Location = new System.Drawing.Point(254, 44);
			this.m_offsetUpDown.Maximum = new decimal(new int[] {
			1439,
			0,
			0,
			0});
			this.m_offsetUpDown.Minimum = new decimal(new int[] {
			1439,
			0,
			0,
			-2147483648});
			this.m_offsetUpDown.Name = "m_offsetUpDown";
			this.m_offsetUpDown.Size = new System.Drawing.Size(98, 20);
			this.m_offsetUpDown.TabIndex = 5;
			// 
			// m_startLabel
			// 
			this.m_startLabel.Location = new System.Drawing.Point(12, 79);
			this.m_startLabel.Name = "m_startLabel";
			this.m_startLabel.Size = new System.Drawing.Size(80, 20);
			this.m_startLabel.TabIndex = 6;
			this.m_startLabel.Text = "Start date:";
			// 
			// m_startDatePicker
			// 
			this.m_startDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.m_startDatePicker.Location = new System.Drawing.Point(96, 76);
			this.m_startDatePicker.Name = "m_startDatePicker";
			this.m_startDatePicker.Size = new System.Drawing.Size(120, 20);
			this.m_startDatePicker.TabIndex = 7;
			// 
			// m_repeatLabel
			// 
			this.m_repeatLabel.Location = new System.Drawing.Point(12, 111);
			this.m_repeatLabel.Name = "m_repeatLabel";
			this.m_repeatLabel.Size = new System.Drawing.Size(80, 20);
			this.m_repeatLabel.TabIndex = 8;
			this.m_repeatLabel.Text = "Repeats:";
			// 
			// m_frequencyComboBox
			// 
			this.m_frequencyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_frequencyComboBox.Items.AddRange(new object[] {
			"Never",
			"Daily",
			"Weekly",
			"Monthly",
			"Yearly"});
			this.m_frequencyComboBox.Location = new System.Drawing.Point(96, 108);
			this.m_frequencyComboBox.Name = "m_frequencyComboBox";
			this.m_frequencyComboBox.Size = new System.Drawing.Size(120, 21);
			this.m_frequencyComboBox.TabIndex = 9;
			this.m_frequencyComboBox.SelectedIndexChanged += new System.EventHandler(this.OnSettingChanged);
			// 
			// m_rateLabel
			// 
			this.m_rateLabel.Location = new System.Drawing.Point(224, 111);
			this.m_rateLabel.Name = "m_rateLabel";
			this.m_rateLabel.Size = new System.Drawing.Size(40, 20);
			this.m_rateLabel.TabIndex = 10;
			this.m_rateLabel.Text = "every";
			// 
			// m_rateUpDown
			// 
			this.m_rateUpDown.Location = new System.Drawing.Point(272, 108);
			this.m_rateUpDown.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.m_rateUpDown.Name = "m_rateUpDown";
			this.m_rateUpDown.Size = new System.Drawing.Size(80, 20);
			this.m_rateUpDown.TabIndex = 11;
			this.m_rateUpDown.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			// 
			// m_endDateCheckBox
			// 
			this.m_endDateCheckBox.Location = new System.Drawing.Point(12, 140);
			this.m_endDateCheckBox.Name = "m_endDateCheckBox";
			this.m_endDateCheckBox.Size = new System.Drawing.Size(80, 24);
			this.m_endDateCheckBox.TabIndex = 12;
			this.m_endDateCheckBox.Text = "End date:";
			this.m_endDateCheckBox.CheckedChanged += new System.EventHandler(this.OnSettingChanged);
			// 
			// m_endDatePicker
			// 
			this.m_endDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.m_endDatePicker.Location = new System.Drawing.Point(96, 140);
			this.m_endDatePicker.Name = "m_endDatePicker";
			this.m_endDatePicker.Size = new System.Drawing.Size(120, 20);
			this.m_endDatePicker.TabIndex = 13;
			// 
			// m_okButton
			// 
			this.m_okButton.Location = new System.Drawing.Point(196, 180);
			this.m_okButton.Name = "m_okButton";
			this.m_okButton.Size = new System.Drawing.Size(75, 23);
			this.m_okButton.TabIndex = 14;
			this.m_okButton.Text = "OK";
			this.m_okButton.Click += new System.EventHandler(this.OnClickOK);
			// 
			// m_cancelButton
			// 
			this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cancelButton.Location = new System.Drawing.Point(277, 180);
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_cancelButton.Size = new System.Drawing.Size(75, 23);
			this.m_cancelButton.TabIndex = 15;
			this.m_cancelButton.Text = "Cancel";
			// 
			// EditEntryForm
			// 
			this.AcceptButton = this.m_okButton;
			this.CancelButton = this.m_cancelButton;
			this.ClientSize = new System.Drawing.Size(364, 215);
			this.Controls.Add(this.m_nameLabel);
			this.Controls.Add(this.m_nameTextBox);
			this.Controls.Add(this.m_timeLabel);
			this.Controls.Add(this.m_offsetTypeComboBox);
			this.Controls.Add(this.m_timePicker);
			this.Controls.Add(this.m_offsetUpDown);
			this.Controls.Add(this.m_startLabel);
			this.Controls.Add(this.m_startDatePicker);
			this.Controls.Add(this.m_repeatLabel);
			this.Controls.Add(this.m_frequencyComboBox);
			this.Controls.Add(this.m_rateLabel);
			this.Controls.Add(this.m_rateUpDown);
			this.Controls.Add(this.m_endDateCheckBox);
			this.Controls.Add(this.m_endDatePicker);
			this.Controls.Add(this.m_okButton);
			this.Controls.Add(this.m_cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditEntryForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Scheduled Event";
			((System.ComponentModel.ISupportInitialize)(this.m_offsetUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_rateUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// All entries, so that OK can refuse a name another entry has.
		/// </summary>
		public ArrayList ScheduledEntries
		{
			get { return m_scheduledEntries; }
			set { m_scheduledEntries = value; }
		}

		/// <summary>
		/// The start day; its time of day is the entry's time. Shown by UpdateUIState.
		/// </summary>
		public DateTime StartDate
		{
			get { return m_startDate; }
			set { m_startDate = value; }
		}

		public int Rate
		{
			get { return m_rate; }
			set { m_rate = value; }
		}

		public Frequency Frequency
		{
			get { return m_frequency; }
			set { m_frequency = value; }
		}

		/// <summary>
		/// DateTime.MinValue means no end date.
		/// </summary>
		public DateTime EndDate
		{
			get { return m_endDate; }
			set { m_endDate = value; }
		}

		/// <summary>
		/// Set: shows that entry. Get: that entry, or a new one, with the dialog's fields written
		/// in; its ID and the fields the dialog does not show are kept.
		/// </summary>
		public ScheduledEntry Entry
		{
			get
			{
				ScheduledEntry entry = (m_entry != null) ? m_entry : new ScheduledEntry();
				entry.Description = m_nameTextBox.Text.Trim();
				entry.OffsetType = (OffsetType)m_offsetTypeComboBox.SelectedIndex;
				if (entry.OffsetType == OffsetType.Midnight)
					entry.OffsetMinutes = (int)m_timePicker.Value.TimeOfDay.TotalMinutes;
				else
					entry.OffsetMinutes = (int)m_offsetUpDown.Value;
				// Only the day is kept; the time of day travels in OffsetMinutes.
				entry.StartDate = m_startDatePicker.Value.Date;
				entry.Frequency = (Frequency)m_frequencyComboBox.SelectedIndex;
				entry.Rate = (int)m_rateUpDown.Value;
				entry.EndDate = m_endDateCheckBox.Checked ? m_endDatePicker.Value.Date : DateTime.MinValue;
				return entry;
			}
			set
			{
				m_entry = value;
				m_startDate = value.StartDate;
				m_rate = value.Rate;
				m_frequency = value.Frequency;
				m_endDate = value.EndDate;
				// The time picker is set from m_startDate here, and the lines below then overwrite
				// it. Selecting the offset type afterwards only raises an event if the index
				// changes, but UpdateUIState has already applied the visibility, so it is right
				// either way.
				UpdateUIState();

				m_nameTextBox.Text = value.Description;
				m_offsetTypeComboBox.SelectedIndex = (int)value.OffsetType;
				if (value.OffsetType == OffsetType.Midnight)
					m_timePicker.Value = value.StartDate.Date.AddMinutes(value.OffsetMinutes);
				else
					m_offsetUpDown.Value = value.OffsetMinutes;
			}
		}

		/// <summary>
		/// Shows StartDate, Rate, Frequency and EndDate in the dialog's fields.
		/// </summary>
		public void UpdateUIState()
		{
			m_startDatePicker.Value = m_startDate.Date;
			// The full value goes in; the picker shows only its HH:mm part.
			m_timePicker.Value = m_startDate;
			m_frequencyComboBox.SelectedIndex = (int)m_frequency;
			// Clamped to the up-down's minimum, so a rate of 0 or less shows as 1.
			m_rateUpDown.Value = Math.Max(1, m_rate);
			m_endDateCheckBox.Checked = (m_endDate != DateTime.MinValue);
			// With no end date, the picker is preset to the start day so that ticking the box
			// starts from there.
			m_endDatePicker.Value = m_endDateCheckBox.Checked ? m_endDate.Date : m_startDate.Date;
			// Called directly because assigning values a control already holds raises no change
			// event.
			OnSettingChanged(this, EventArgs.Empty);
		}

		private void OnSettingChanged(object sender, EventArgs e)
		{
			// The picker and the minutes box sit at the same spot, so exactly one of them is
			// visible.
			m_timePicker.Visible = (m_offsetTypeComboBox.SelectedIndex == (int)OffsetType.Midnight);
			m_offsetUpDown.Visible = !m_timePicker.Visible;
			m_rateUpDown.Enabled = (m_frequencyComboBox.SelectedIndex != (int)Frequency.Never);
			m_endDatePicker.Enabled = m_endDateCheckBox.Checked;
		}

		/// <summary>
		/// Refuses an empty name, or one that another entry has, and keeps the dialog open.
		/// </summary>
		private void OnClickOK(object sender, EventArgs e)
		{
			string name = m_nameTextBox.Text.Trim();
			string message = null;
			if (name.Length == 0)
				message = "Please enter a name for the scheduled event.";
			// The match is exact and case-sensitive. The entry being edited is skipped by ID, so
			// keeping its own name passes.
			foreach (ScheduledEntry other in m_scheduledEntries)
			{
				if (other.Description == name && (m_entry == null || other.ID != m_entry.ID))
					message = string.Format("A scheduled event named '{0}' already exists.", name);
			}

			// The OK button has no DialogResult of its own, so returning here leaves the dialog
			// open.
			if (message != null)
			{
				MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				m_nameTextBox.Focus();
				return;
			}
			DialogResult = DialogResult.OK;
		}
	}
}
