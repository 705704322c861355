using System;

namespace GALVAZA.Mobile
{
	/// <summary>
	/// Logging for the whole app. Xamarin sends the console to the device log.
	/// </summary>
	public static class Utility
	{
		public static void LogInfo(string message)
		{
			Console.WriteLine(message);
		}

		public static void LogException(Exception ex)
		{
			Console.WriteLine(ex);
		}
	}
}
