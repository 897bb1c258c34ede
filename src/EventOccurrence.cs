/*
 * Reads one logged event occurrence from an XML node. FromXml fills the ID, the description and an
 * entry_time split into year, month, day, hour and minute, and ToString puts the short time before
 * the description. The values change only through FromXml.
 */
using System.Xml;

namespace jalletia
{
	public class EventOccurrence
	{
		private int m_eventID;
		private string m_description;
		private System.DateTime m_dateTime;

		public override string ToString()
		{
			return string.Format("{0}: {1}", DateTime.ToShortTimeString(), Description);
		}

		public int EventID
		{
			get { return m_eventID; }
		}

		public string Description
		{
			get { return m_description; }
		}

		public System.DateTime DateTime
		{
			get { return m_dateTime; }
		}

		public void FromXml(XmlNode node)
		{
			m_eventID = XmlConvert.ToInt32(node.SelectSingleNode("eventid"));
			m_description = XmlConvert.ToText(node.SelectSingleNode("description"));

			int year = XmlConvert.ToInt32(node.SelectSingleNode("entry_time/year"));
			int month = XmlConvert.ToInt32(node.SelectSingleNode("entry_time/month"));
			int day = XmlConvert.ToInt32(node.SelectSingleNode("entry_time/day"));
			int hour = XmlConvert.ToInt32(node.SelectSingleNode("entry_time/hour"));
			int min = XmlConvert.ToInt32(node.SelectSingleNode("entry_time/min"));

			// Seconds are always zero because the XML carries no seconds field.
			m_dateTime = new System.DateTime(year, month, day, hour, min, 0);
		}
	}
}
