namespace jalletia
{
	/// <summary>
	/// What an entry's offset minutes count from. Stored in XML as its number.
	/// </summary>
	public enum OffsetType
	{
		Midnight,
		Sunrise,
		Sunset
	}

	/// <summary>
	/// How often an entry repeats, every Rate of these. Stored in XML as its number.
	/// </summary>
	public enum Frequency
	{
		Never,
		Daily,
		Weekly,
		Monthly,
		Yearly
	}

	/// <summary>
	/// Stored in XML as its number; the agent keeps it as it comes.
	/// </summary>
	public enum StartPeriod
	{
	}

	/// <summary>
	/// The days of the week an entry runs on, as a mask stored in XML as its number.
	/// </summary>
	[System.Flags]
	public enum Days
	{
		None = 0
	}
}
