// Stand-in for UnityEngine.Debug: messages go to standard output.
namespace UnityEngine
{
	public static class Debug
	{
		static string Text(object m) => m == null ? "Null" : m.ToString();
		public static void Log(object message) => System.Console.WriteLine(Text(message));
		/// <summary>
		/// Unity keeps the log type apart from the message; here it only becomes a prefix on the
		/// printed text.
		/// </summary>
		public static void LogWarning(object message) => System.Console.WriteLine("Warning: " + Text(message));
		public static void LogError(object message) => System.Console.WriteLine("Error: " + Text(message));
	}
}
