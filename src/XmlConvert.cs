using System.Xml;

namespace jalletia
{
	/// <summary>
	/// Reads the text of the driver's XML elements. A missing element (null) raises XmlException.
	/// </summary>
	public sealed class XmlConvert
	{
		private XmlConvert() {}

		public static int ToInt32(string text)
		{
			return System.Xml.XmlConvert.ToInt32(text);
		}

		public static int ToInt32(XmlNode node)
		{
			return ToInt32(ToText(node));
		}

		public static string ToText(XmlNode node)
		{
			if (node == null)
				throw new XmlException("Missing element");
			return node.InnerText;
		}

		/// <summary>
		/// Reads "true" / "false" in any case, as bool.ToString() writes them, and "1" / "0".
		/// </summary>
		public static bool ToBoolean(XmlNode node)
		{
			string text = ToText(node).Trim();
			bool value;
			if (bool.TryParse(text, out value))
				return value;
			if (text == "1" || text == "0")
				return text == "1";
			throw new XmlException(string.Format("'{0}' is not a boolean", text));
		}
	}
}
