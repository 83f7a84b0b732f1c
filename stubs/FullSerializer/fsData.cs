// Stands in for FullSerializer's fsData (a JSON-like value tree) and fsResult (success, failure, messages).
using System;
using System.Collections.Generic;

namespace FullSerializer
{
    /// <summary>
    /// This stub has only four kinds, unlike FullSerializer's fsDataType, which also has Int64,
    /// Boolean and Null; here a number can only be held as a double.
    /// </summary>
    public enum fsDataType { Array, Object, Double, String }

    public sealed class fsData
    {
        readonly object value;

        public fsData(double f) { value = f; }
        public fsData(string str) { value = str; }
        public fsData(Dictionary<string, fsData> dict) { value = dict; }
        public fsData(List<fsData> list) { value = list; }

        public fsDataType Type => value is double ? fsDataType.Double : value is string ? fsDataType.String
            : value is List<fsData> ? fsDataType.Array : fsDataType.Object;

        public bool IsDictionary => value is Dictionary<string, fsData>;

        // A wrong kind throws InvalidCastException, as in FullSerializer.
        public double AsDouble => (double)value;
        public string AsString => (string)value;
        public List<fsData> AsList => (List<fsData>)value;
        public Dictionary<string, fsData> AsDictionary => (Dictionary<string, fsData>)value;
    }

    public struct fsResult
    {
        bool failed;
        List<string> messages;

        public static readonly fsResult Success = new fsResult();

        public static fsResult Fail(string warning)
        {
            return new fsResult { failed = true, messages = new List<string> { warning } };
        }

        // Failed if either failed; messages of both are kept.
        public static fsResult operator +(fsResult a, fsResult b)
        {
            var m = new List<string>();
            if (a.messages != null) m.AddRange(a.messages);
            if (b.messages != null) m.AddRange(b.messages);
            return new fsResult { failed = a.failed || b.failed, messages = m };
        }

        public bool Succeeded => !failed;
        public bool Failed => failed;
        public IEnumerable<string> Messages => messages ?? new List<string>();
    }
}
