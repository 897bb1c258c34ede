using System;
using System.Xml;

namespace jalletia
{
    /// <summary>
    /// Holds one event read from XML; the fields are set only by FromXml and are exposed read-only.
    /// </summary>
    public class EventOccurence {
        int       m_eventID;
        string    m_description;
        DateTime  m_dateTime;

        /// <summary>
        /// Shows only the time, not the date. Under a 24-hour culture this gives something like
        /// "14:05: Meeting".
        /// </summary>
        public override string ToString() {
            return String.Format (
                "{0}: {1}", 
                DateTime.ToShortTimeString (),
                Description
            );
        }
        public int EventID {
            get { return m_eventID; }
        }
        public string Description {
            get { return m_description; }
        }
        public DateTime DateTime {
            get { return m_dateTime; }
        }
        /// <summary>
        /// Expects the child elements eventid, description and entry_time/year, month, day, hour
        /// and min. A missing element makes SelectSingleNode return null, so InnerText throws.
        /// XmlConvert throws on text that is not an integer.
        /// </summary>
        public void FromXml (XmlNode node)
        {
            m_eventID     = XmlConvert.ToInt32 (node.SelectSingleNode ("eventid").InnerText);
            m_description = node.SelectSingleNode ("description").InnerText;

            int year      = XmlConvert.ToInt32 (node.SelectSingleNode ("entry_time/year").InnerText);
            int month     = XmlConvert.ToInt32 (node.SelectSingleNode ("entry_time/month").InnerText);
            int day       = XmlConvert.ToInt32 (node.SelectSingleNode ("entry_time/day").InnerText);
            int hour      = XmlConvert.ToInt32 (node.SelectSingleNode ("entry_time/hour").InnerText);
            int min       = XmlConvert.ToInt32 (node.SelectSingleNode ("entry_time/min").InnerText);
            // Seconds are always zero. An out-of-range part such as month 13 makes the constructor
            // throw after m_eventID and m_description were already overwritten.
            m_dateTime    = new DateTime (year, month, day, hour, min, 0);
        }
    }
}
