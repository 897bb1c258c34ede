// Stand-in for the designer host program: it loads the agent, attaches the scheduler driver
// stand-in, and shows the agent's panes in one window titled with the agent's name. This is the
// program's start.
using System;
using System.Drawing;
using System.Windows.Forms;
using Control4.Common.Driver;
using Control4.Designer.Interfaces;

namespace Designer
{
	public class HostForm : Form
	{
		private readonly Label m_status = new Label();

		/// <summary>
		/// Creates the panes that the agent has, in the order of DriverControlType (User first):
		/// User at the left, Configuration in the middle, the others as tabs at the right.
		/// </summary>
		public HostForm(AgentBase agent)
		{
			Text = agent.Name;
			// At Mono's default 8.25 points, the month calendar's days and the text of the panes'
			// short buttons are left blank.
			Font = new Font(FontFamily.GenericSansSerif, 8f);
			Size = new Size(1200, 700);
			TabControl tabs = new TabControl();
			tabs.Dock = DockStyle.Right;
			tabs.Width = 320;
			m_status.Dock = DockStyle.Bottom;
			Control middle = null;
			foreach (DriverControlType type in Enum.GetValues(typeof(DriverControlType)))
			{
				if (!agent.HasControl(type))
					continue;
				Control pane = agent.CreateControl(type);
				IEventControl events = pane as IEventControl;
				if (events != null)
					events.EventItemChanged += delegate(int id, string description) { m_status.Text = description; };
				if (type == DriverControlType.User)
				{
					pane.Dock = DockStyle.Left;
					Controls.Add(pane);
				}
				else if (type == DriverControlType.Configuration)
				{
					pane.Dock = DockStyle.Fill;
					Controls.Add(middle = pane);
				}
				else
				{
					TabPage page = new TabPage(type.ToString());
					pane.Dock = DockStyle.Fill;
					page.Controls.Add(pane);
					tabs.TabPages.Add(page);
				}
			}
			Controls.Add(tabs);
			Controls.Add(m_status);
			if (middle != null)
				middle.BringToFront();
		}

		[STAThread]
		public static void Main()
		{
			Application.EnableVisualStyles();
			jalletia.Agent agent = new jalletia.Agent();
			new SchedulerDriver(agent);
			Application.Run(new HostForm(agent));
		}
	}
}
