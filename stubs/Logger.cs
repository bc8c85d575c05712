// Stand-in for Microsoft.Practices.EnterpriseLibrary.Logging (Enterprise Library's logging block),
// which no registry here serves: only the one member the service calls. Each entry goes to
// System.Diagnostics.Trace under its category; the service's App.config adds the listener that
// writes the log file.
using System;
using System.Diagnostics;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public static class Logger
    {
        public static void Write(string message, string category)
        {
            Trace.WriteLine(DateTime.Now.ToString("s") + " " + message, category);
            Trace.Flush();
        }
    }
}
