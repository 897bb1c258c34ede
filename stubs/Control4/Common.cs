// Stand-in for the designer host's library Control4.Common: only the logger that the agent uses.
using System;

namespace Control4.Common
{
	public interface IConfiguredLogger
	{
		void Error(string message, Exception exception);
	}

	public static class C4SystemHelper
	{
		public static IConfiguredLogger GetLogger(Type type)
		{
			return new ConsoleLogger(type);
		}

		private class ConsoleLogger : IConfiguredLogger
		{
			private readonly Type m_type;

			public ConsoleLogger(Type type)
			{
				m_type = type;
			}

			public void Error(string message, Exception exception)
			{
				Console.Error.WriteLine("ERROR {0}: {1}\n{2}", m_type.FullName, message, exception);
			}
		}
	}
}
