/*
 * Sends GraphMan log messages to the garroVik logger: true for bError logs at Exception level,
 * false logs at Debug.
 */
using System;

namespace qualelia.View.GraphMan.Common
{
	internal class Logger
	{
		public static void Log(bool bError, String msg)
		{
			qualelia.Logging.garroVik.Log(
				bError ? qualelia.Logging.Level.Exception : qualelia.Logging.Level.Debug, msg);
		}

		/// <summary>
		/// The overloads that take objects treat msg as a composite format string whose
		/// placeholders are filled by those objects.
		/// </summary>
		public static void Log(bool bError, String msg, Object o1)
		{
			qualelia.Logging.garroVik.LogFormat(
				bError ? qualelia.Logging.Level.Exception : qualelia.Logging.Level.Debug, msg, o1);
		}

		public static void Log(bool bError, String msg, Object o1, Object o2)
		{
			qualelia.Logging.garroVik.LogFormat(
				bError ? qualelia.Logging.Level.Exception : qualelia.Logging.Level.Debug, msg, o1, o2);
		}

		public static void Log(bool bError, String msg, params Object[] args)
		{
			qualelia.Logging.garroVik.LogFormat(
				bError ? qualelia.Logging.Level.Exception : qualelia.Logging.Level.Debug, msg, args);
		}
	}
}
