/*
 * Holds a Handler and a LogRecord together; the constructor stores both references in public
 * fields without checks.
 */
#region Using directives


using RalleNix.Miscellaneous;
using RalleNix.util.logging;

#endregion

namespace RalleNix.util.logging
{
	public class LogRequest
	{
		#region Members

		public Handler handler;
		public LogRecord record;

		#endregion Members
		#region Construction

		public LogRequest(Handler handler, LogRecord record)
		{
			this.handler = handler;
			this.record = record;
		}

		#endregion Construction
	}
}
