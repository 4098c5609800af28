// Stand-in for the outside MinoTia HL7 and tracing library: only the members that this library calls.
// Tracing writes through System.Diagnostics.Trace when the app setting "TraceEnabled" is true.
using System;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;

namespace MinoTia.HL7.ITS
{
    /// <summary>HL7 instance identifier.</summary>
    public class II
    {
        public string root;
        public string extension;
    }
}

namespace MinoTia.HL7.DataTypes
{
    /// <summary>HL7 coded value.</summary>
    public class CD
    {
        public string code;
        public string displayName;
    }
}

namespace MinoTia.Tracing
{
    public static class IWTrace
    {
        public static bool IsEntryEnabled => Enabled;

        public static bool IsExitEnabled => Enabled;

        private static bool Enabled => bool.TryParse(ConfigurationManager.AppSettings["TraceEnabled"], out bool enabled) && enabled;

        public static void Entry(MethodBase method, DateTime enterTime)
            => Trace.WriteLine($"Entry {method.DeclaringType}.{method.Name} at {enterTime:o}");

        public static void Exit(MethodBase method, DateTime exitTime, DateTime enterTime)
            => Trace.WriteLine($"Exit {method.DeclaringType}.{method.Name} at {exitTime:o} after {exitTime - enterTime}");
    }
}
