/*
 * Sends trace messages to one shared CdfTrace instance, which the static constructor creates with
 * a fixed GUID and component name before any WriteLine call runs.
 */
using System;

namespace ControlPanel
{
	public static class Tracer
	{
		static Tracer()
		{
			Tracer.cdf = new CdfTrace(Tracer.PrefPanelGuid, "Receiver_ControlPanel");
		}

		public static void WriteLine(string format, params object[] args)
		{
			Tracer.cdf.TraceMsg(format, args);
		}

		public static void WriteLine(string message)
		{
			Tracer.cdf.TraceMsg(message);
		}

		private static CdfTrace cdf;

		private static readonly Guid PrefPanelGuid = new Guid("94BA1431-769B-4821-B8F8-F08A56B004C7");
	}
}
