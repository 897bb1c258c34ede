// Stand-in for the designer host's library Control4.Common.Driver: the agent's base class, the
// commands it sends to its driver, and the host's Conditionals / Variables pane.
using System;
using System.Windows.Forms;
using System.Xml;
using Control4.Common.Driver.Collections;
using Control4.Common.Driver.Events;

namespace Control4.Common.Driver
{
	public enum DriverControlType
	{
		User,
		Configuration,
		Schedule,
		Conditionals,
		Variables
	}

	public enum CodeItemType
	{
		EVENT,
		VARIABLE
	}

	/// <summary>
	/// The agent's side of the host: the host reads Name, asks for panes, and attaches Driver,
	/// which takes a command's XML and returns the driver's answer.
	/// </summary>
	public abstract class AgentBase
	{
		protected AgentBase(string id, string name, string company)
		{
			Name = name;
		}

		public string Name { get; private set; }
		public Func<string, string> Driver { get; set; }

		public abstract DriverEventList GetEvents();
		public abstract void OnDataFromDriver(string xml);
		public abstract bool AllowUserToAdd { get; }
		public abstract bool AllowUserToDelete { get; }
		public abstract string SmallImage { get; }
		public abstract string LargeImage { get; }
		public abstract bool HasControl(DriverControlType controlType);
		public abstract Control CreateControl(DriverControlType controlType);

		protected void DataToDriver(string data)
		{
			Driver(data);
		}

		protected string DataToDriverEx(string data)
		{
			return Driver(data);
		}
	}

	/// <summary>
	/// A command as XML: &lt;command name="..."&gt; with a &lt;param name type&gt; per parameter,
	/// its value as the element's text.
	/// </summary>
	public class DriverCommand
	{
		private readonly XmlDocument m_doc = new XmlDocument();

		public DriverCommand(int id, string name, string description)
			: this(name)
		{
		}

		public DriverCommand(string name)
		{
			m_doc.AppendChild(m_doc.CreateElement("command")).Attributes.Append(m_doc.CreateAttribute("name")).Value = name;
		}

		public void AddStaticParameter(string name, string type, string value)
		{
			XmlElement param = m_doc.CreateElement("param");
			param.SetAttribute("name", name);
			param.SetAttribute("type", type);
			param.InnerText = value;
			m_doc.DocumentElement.AppendChild(param);
		}

		public string Data
		{
			get { return m_doc.OuterXml; }
		}
	}

	/// <summary>
	/// Lists the agent's events (EVENT) or variables (VARIABLE) for programming, anew each time
	/// it is shown. The agent declares no variables.
	/// </summary>
	public class ConditionalsControl : UserControl
	{
		private readonly AgentBase m_agent;
		private readonly CodeItemType m_type;
		private readonly ListBox m_list = new ListBox();

		public ConditionalsControl(AgentBase agent, CodeItemType type)
		{
			m_agent = agent;
			m_type = type;
			m_list.Dock = DockStyle.Fill;
			Controls.Add(m_list);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (!Visible)
				return;
			m_list.Items.Clear();
			if (m_type == CodeItemType.EVENT)
				foreach (DriverEvent driverEvent in m_agent.GetEvents())
					m_list.Items.Add(driverEvent.Description);
		}
	}
}

namespace Control4.Common.Driver.Collections
{
	public class DriverEventList : System.Collections.Generic.List<Control4.Common.Driver.Events.DriverEvent>
	{
	}
}

namespace Control4.Common.Driver.Events
{
	public class DriverEvent
	{
		public DriverEvent(int id, string name, string description)
		{
			Id = id;
			Name = name;
			Description = description;
		}

		public int Id { get; private set; }
		public string Name { get; private set; }
		public string Description { get; private set; }
	}
}
