// Stands in for FullSerializer's fsData (a JSON-like value tree) and fsResult (success, failure, messages).
using System;
using System.Collections.Generic;

namespace FullSerializer
{
    public enum fsDataType { Array, Object, Double, Int64, Boolean, String, Null }

    public sealed class fsData
    {
        readonly object value;

        public static readonly fsData Null = new fsData();

        public fsData() { }
        public fsData(bool boolean) { value = boolean; }
        public fsData(double f) { value = f; }
        public fsData(long i) { value = i; }
        public fsData(string str) { value = str; }
        public fsData(Dictionary<string, fsData> dict) { value = dict; }
        public fsData(List<fsData> list) { value = list; }

        public fsDataType Type => value == null ? fsDataType.Null : value is bool ? fsDataType.Boolean
            : value is double ? fsDataType.Double : value is long ? fsDataType.Int64 : value is string ? fsDataType.String
            : value is List<fsData> ? fsDataType.Array : fsDataType.Object;

        public bool IsNull => value == null;
        public bool IsBool => value is bool;
        public bool IsDouble => value is double;
        public bool IsInt64 => value is long;
        public bool IsString => value is string;
        public bool IsList => value is List<fsData>;
        public bool IsDictionary => value is Dictionary<string, fsData>;

        // A wrong kind throws InvalidCastException, as in FullSerializer.
        public bool AsBool => (bool)value;
        public double AsDouble => (double)value;
        public long AsInt64 => (long)value;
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
