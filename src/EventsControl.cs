/*
 * Shows the agent's scheduled entries in a two-column list of description and time. The list is
 * rebuilt when the control loads and whenever the agent raises EntryListChanged. Each row keeps
 * its ScheduledEntry in Tag, so selecting a row can raise EventItemChanged with that entry's ID
 * and a sentence naming it. The subscription made in the constructor is removed in Dispose.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Control4.Designer.Interfaces;

namespace jalletia
{
	public class EventsControl : System.Windows.Forms.UserControl, IEventControl
	{
		public event EventItemChangedEventHandler EventItemChanged;

		private System.ComponentModel.Container components;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ListView m_list;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private readonly Agent m_agent;
		
		public EventsControl(Agent agent)
		{
			InitializeComponent();
			
			this.m_agent = agent;
			this.m_agent.EntryListChanged += new EntryListChangedHandler(OnEventListChanged);
    	}

		protected override void Dispose(bool disposing)
		{
			if( disposing)
			{
				// A new delegate for the same method and target compares equal, so this removes
				// the handler added in the constructor and the agent stops holding a reference to
				// this control.
				m_agent.EntryListChanged -= new EntryListChangedHandler(OnEventListChanged);

				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_list = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// m_list
			// 
			this.m_list.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_list.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					 this.columnHeader1,
																					 this.columnHeader2});
			this.m_list.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_list.FullRowSelect = true;
			this.m_list.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.m_list.HideSelection = false;
			this.m_list.Location = new System.Drawing.Point(0, 0);
			this.m_list.MultiSelect = false;
			this.m_list.Name = "m_list";
			this.m_list.Size = new System.Drawing.Size(224, 128);
			this.m_list.TabIndex = 2;
			this.m_list.View = System.Windows.Forms.View.Details;
			this.m_list.SelectedIndexChanged += new System.EventHandler(this.SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 108;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Time";
			this.columnHeader2.Width = 97;
			// 
			// EventsControl
			// 
			this.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.Controls.Add(this.m_list);
			this.Name = "EventsControl";
			this.Size = new System.Drawing.Size(224, 128);
			this.DockChanged += new System.EventHandler(this.OnDockChanged);
			this.Load += new System.EventHandler(this.OnLoad);
			this.ResumeLayout(false);
		}
		#endregion

		private void OnLoad(object sender, EventArgs e)
		{
			RefreshEventList();
		}

		private void OnEventListChanged()
		{
  			// The agent may raise the event off the UI thread. BeginInvoke queues this same method
  			// onto the control's thread and returns at once, and on that second pass
  			// InvokeRequired is false.
  			if (this.InvokeRequired) 
			{
				this.BeginInvoke(new EntryListChangedHandler(OnEventListChanged));
				return;
			}

			RefreshEventList();
		}

		public void RefreshEventList()
		{
			Cursor.Current = Cursors.WaitCursor;
			
			//Refresh the list view
			m_list.Items.Clear();

			ArrayList entryList = m_agent.GetArrayOfEntries();

			//create the events list items
			foreach ( ScheduledEntry entry in entryList)
			{
				ListViewItem item = new ListViewItem(new string[] { entry.Description, entry.ToString("time")});
					
				item.Tag = entry;
				m_list.Items.Add(item);
			}

			Cursor.Current = Cursors.Default;
		}

		private void SelectedIndexChanged(object sender, EventArgs e)
		{
			// Fire the event if we have a listview item selected w/ a valid tag
			if ( m_list.SelectedItems.Count > 0)
			{
				ScheduledEntry entry = m_list.SelectedItems[0].Tag as ScheduledEntry;
				if ( entry != null && EventItemChanged != null)
				{
					// For an entry described as Porch, listeners receive its ID and the text: When
					// scheduled event 'Porch' executes.
					string formattedString = String.Format("When scheduled event '{0}' executes", entry.Description);
					EventItemChanged(entry.ID, formattedString);
				}
			}
		}

		private void OnDockChanged(object sender, EventArgs e)
		{
			Dock = DockStyle.Fill;
		}
	}
}
