/*
 * Tests ScheduledEntry and the occurrence classes on their own, without an agent: the text forms
 * given by ToString with a format name, the XML written by ToXml and read back by FromXml, and the
 * older ScheduledEvent and EventOccurence layouts. Node parses a string and hands FromXml its root
 * element, and Next is a next-occurrence block that tests splice into an entry's XML to give it a
 * next occurrence.
 */
using System;
using System.Xml;
using jalletia;
using Xunit;

namespace Tests
{
	public class EntryDataTests
	{
		static XmlNode Node(string xml)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			return doc.DocumentElement;
		}

		/// <summary>
		/// A next occurrence of 4 March 2027 at 18:05 in CET, in the element layout the tests
		/// splice in before the closing tag.
		/// </summary>
		const string Next = "<next_occurrence><year>2027</year><month>3</month><day>4</day><hour>18</hour><min>5</min><timezone>CET</timezone></next_occurrence>";

		[Fact]
		public void TextFormatsOfAnEntry()
		{
			ScheduledEntry entry = Ui.Entry("Porch", OffsetType.Midnight, 90, new DateTime(2027, 1, 2));
			// 90 minutes after midnight is shown as 01:30 in the current culture's short time
			// format.
			Assert.Equal(new DateTime(1, 1, 1, 1, 30, 0).ToShortTimeString(), entry.ToString("time"));
			entry.OffsetType = OffsetType.Sunrise;
			entry.OffsetMinutes = -15;
			// A negative offset reads as minutes before sunrise, and a zero offset as the bare
			// word Sunset.
			Assert.Equal("15 min before sunrise", entry.ToString("time"));
			entry.OffsetType = OffsetType.Sunset;
			entry.OffsetMinutes = 0;
			Assert.Equal("Sunset", entry.ToString("time"));
			entry.OffsetMinutes = 20;
			Assert.Equal("20 min after sunset", entry.ToString("time"));

			Assert.Equal("Every day", entry.ToString("repeat"));
			entry.Frequency = Frequency.Weekly;
			entry.Rate = 2;
			Assert.Equal("Every 2 weeks", entry.ToString("repeat"));
			entry.Frequency = Frequency.Never;
			Assert.Equal("Never", entry.ToString("repeat"));

			Assert.Equal("None", entry.ToString("end"));
			entry.EndDate = new DateTime(2027, 5, 6);
			Assert.Equal(entry.EndDate.ToShortDateString(), entry.ToString("end"));
			// A format name the entry does not know gives the description.
			Assert.Equal("Porch", entry.ToString("unknown"));

			// With no next occurrence, the entry shows "expired" while enabled and "disabled" once
			// disabled; after XML with a next occurrence is read, the date and time zone are shown
			// even though the XML still marks the entry disabled.
			Assert.Equal("expired", entry.ToString("next"));
			entry.Enabled = false;
			Assert.Equal("disabled", entry.ToString("next"));
			entry.FromXml(Node(entry.ToXml().Replace("</entry>", Next + "</entry>")));
			Assert.Equal(new DateTime(2027, 3, 4, 18, 5, 0).ToString("f") + " CET", entry.ToString("next"));
		}

		[Fact]
		public void SortingTextOrdersSunEntriesByTheirRealMinute()
		{
			// In this test the two constructor values act as the sunrise and sunset minutes: 360 -
			// 15 gives "0345" and 1100 - 15 gives "1085", padded to four digits so that text order
			// matches time order.
			ScheduledEntry entry = new ScheduledEntry(360, 1100);
			entry.OffsetType = OffsetType.Sunrise;
			entry.OffsetMinutes = -15;
			Assert.Equal("0345", entry.ToString("timeSorting"));
			entry.OffsetType = OffsetType.Sunset;
			Assert.Equal("1085", entry.ToString("timeSorting"));
		}

		[Fact]
		public void XmlKeepsEveryWrittenField()
		{
			// The ampersand in the name checks that the description survives escaping on the way
			// out and back in.
			ScheduledEntry entry = Ui.Entry("Lights & fan", OffsetType.Sunset, -30, new DateTime(2027, 2, 3));
			entry.ID = 7;
			entry.CreatorID = 3;
			entry.Frequency = Frequency.Monthly;
			entry.Rate = 2;
			entry.RandomMinutes = 5;
			entry.StartDay = 4;
			entry.EndDate = new DateTime(2028, 1, 1);
			entry.Enabled = false;
			// Locked is only switched in the XML text, so the round trip also proves that FromXml
			// reads the locked flag.
			XmlNode node = Node(entry.ToXml().Replace("<locked>False</locked>", "<locked>True</locked>"));

			ScheduledEntry read = new ScheduledEntry();
			read.FromXml(node);
			Assert.Equal(entry.ToXml().Replace("<locked>False</locked>", "<locked>True</locked>"), read.ToXml());
			Assert.Equal(7, read.ID);
			Assert.Equal("Lights & fan", read.Description);
			Assert.Equal(OffsetType.Sunset, read.OffsetType);
			Assert.Equal(Frequency.Monthly, read.Frequency);
			Assert.Equal(new DateTime(2028, 1, 1), read.EndDate);
			Assert.False(read.Enabled);
			Assert.True(read.Locked);
			Assert.False(read.Hidden);
			// XML without a next-occurrence element leaves NextOccurrence null.
			Assert.Null(read.NextOccurrence);
		}

		[Fact]
		public void BadFlagsKeepTheirValueAndAMissingElementFails()
		{
			ScheduledEntry entry = new ScheduledEntry();
			string xml = Ui.Entry("Porch", OffsetType.Midnight, 0, DateTime.Today).ToXml();
			// "maybe" is not a boolean, so Enabled keeps the True it had, while a hidden value of
			// "1" reads as true.
			entry.FromXml(Node(xml.Replace("<enabled>True</enabled>", "<enabled>maybe</enabled><hidden>1</hidden>")));
			Assert.True(entry.Enabled);
			Assert.True(entry.Hidden);
			// An entry missing its category element, and an occurrence with no entry_time, must
			// both throw XmlException.
			Assert.Throws<XmlException>(() => entry.FromXml(Node(xml.Replace("<category />", ""))));
			Assert.Throws<XmlException>(() => new EventOccurrence().FromXml(Node("<entry><eventid>1</eventid></entry>")));
		}

		[Fact]
		public void OccurrencesAreReadAndShown()
		{
			XmlNode node = Node("<entry><eventid>4</eventid><description>Porch</description><entry_time><year>2027</year><month>3</month><day>4</day><hour>18</hour><min>5</min></entry_time></entry>");
			DateTime time = new DateTime(2027, 3, 4, 18, 5, 0);
			EventOccurrence occurrence = new EventOccurrence();
			occurrence.FromXml(node);
			Assert.Equal(4, occurrence.EventID);
			Assert.Equal(time, occurrence.DateTime);
			Assert.Equal(time.ToShortTimeString() + ": Porch", occurrence.ToString());
			// The older spelling EventOccurence must read the same node and give the same text.
			EventOccurence older = new EventOccurence();
			older.FromXml(node);
			Assert.Equal(occurrence.ToString(), older.ToString());
		}

		[Fact]
		public void OlderEventLayoutIsReadBack()
		{
			ScheduledEvent scheduled = new ScheduledEvent();
			scheduled.ID = 9;
			scheduled.Description = "Porch";
			scheduled.OffsetType = OffsetType.Sunrise;
			scheduled.OffsetMinutes = 10;
			scheduled.StartDate = new DateTime(2027, 1, 2);
			scheduled.Frequency = Frequency.Yearly;
			string xml = scheduled.ToXml();
			// The older layout is written under an event root element, not an entry one.
			Assert.StartsWith("<event>", xml);

			ScheduledEvent read = new ScheduledEvent();
			// The older layout spells the next-occurrence element next_occurence; writing it back
			// gives the first XML, so the next occurrence that was read is not written.
			read.FromXml(Node(xml.Replace("</event>", Next.Replace("next_occurrence", "next_occurence") + "</event>")));
			Assert.Equal(xml, read.ToXml());
			Assert.Equal("10 min after sunrise", read.ToString("time"));
			Assert.Equal("Every year", read.ToString("repeat"));
			Assert.Equal(new DateTime(2027, 3, 4, 18, 5, 0).ToString("f") + " CET", read.ToString("next"));
		}
	}
}
