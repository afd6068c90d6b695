// Stand-in for Microsoft.AppCenter.Crashes (crash telemetry, not served here): errors are not sent anywhere.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        /// <summary>
        /// Empty: the error is dropped, while App Center queues a report.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
        }
    }
}
