// Stands in for FullSerializer's converter bases (fsBaseConverter, fsDirectConverter<T>); member values go
// through a small reflection serializer in place of fsSerializer: numbers, enums (by name), arrays, and
// structs by their public fields and settable properties.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace FullSerializer
{
    public abstract class fsBaseConverter
    {
        public virtual object CreateInstance(fsData data, Type storageType)
        {
            return Activator.CreateInstance(storageType);
        }

        public abstract fsResult TrySerialize(object instance, out fsData serialized, Type storageType);

        public abstract fsResult TryDeserialize(fsData data, ref object instance, Type storageType);

        /// <summary>
        /// overrideConverterType is ignored here and in DeserializeMember, unlike FullSerializer,
        /// which uses the given converter for the member; in this stub the reflection writer below
        /// always runs.
        /// </summary>
        protected fsResult SerializeMember<T>(Dictionary<string, fsData> data, Type overrideConverterType, string name, T value)
        {
            data[name] = Write(typeof(T), value);
            return fsResult.Success;
        }

        // A missing or ill-typed member fails and leaves value at its default.
        protected fsResult DeserializeMember<T>(Dictionary<string, fsData> data, Type overrideConverterType, string name, out T value)
        {
            value = default(T);
            fsData d;
            if (!data.TryGetValue(name, out d))
                return fsResult.Fail("Unable to find member \"" + name + "\"");
            try
            {
                value = (T)Read(d, typeof(T));
                return fsResult.Success;
            }
            catch (Exception e) when (e is InvalidCastException || e is ArgumentException || e is OverflowException)
            {
                return fsResult.Fail("Member \"" + name + "\" is not a " + typeof(T).Name + ": " + e.Message);
            }
        }

        static IEnumerable<MemberInfo> Members(Type t)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
                yield return f;
            foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                    yield return p;
        }

        static fsData Write(Type t, object v)
        {
            if (t.IsEnum) return new fsData(v.ToString());
            if (v is float || v is double) return new fsData(Convert.ToDouble(v));
            if (t.IsArray)
            {
                var list = new List<fsData>();
                foreach (object e in (Array)v)
                    list.Add(Write(t.GetElementType(), e));
                return new fsData(list);
            }
            var dict = new Dictionary<string, fsData>();
            foreach (MemberInfo m in Members(t))
            {
                var f = m as FieldInfo;
                var p = m as PropertyInfo;
                dict[m.Name] = f != null ? Write(f.FieldType, f.GetValue(v)) : Write(p.PropertyType, p.GetValue(v));
            }
            return new fsData(dict);
        }

        static object Read(fsData d, Type t)
        {
            if (t.IsEnum) return Enum.Parse(t, d.AsString);
            if (t.IsPrimitive) return Convert.ChangeType(d.AsDouble, t);
            if (t.IsArray)
            {
                List<fsData> list = d.AsList;
                Array a = Array.CreateInstance(t.GetElementType(), list.Count);
                for (int i = 0; i < list.Count; i++)
                    a.SetValue(Read(list[i], t.GetElementType()), i);
                return a;
            }
            Dictionary<string, fsData> dict = d.AsDictionary;
            object o = Activator.CreateInstance(t);
            foreach (MemberInfo m in Members(t))
            {
                fsData md;
                if (!dict.TryGetValue(m.Name, out md))
                    continue;
                var f = m as FieldInfo;
                var p = m as PropertyInfo;
                if (f != null)
                    f.SetValue(o, Read(md, f.FieldType));
                else
                    p.SetValue(o, Read(md, p.PropertyType));
            }
            return o;
        }
    }

    public abstract class fsDirectConverter<TModel> : fsBaseConverter
    {
        public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType)
        {
            var dict = new Dictionary<string, fsData>();
            fsResult result = DoSerialize((TModel)instance, dict);
            serialized = new fsData(dict);
            return result;
        }

        public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType)
        {
            if (!data.IsDictionary)
                return fsResult.Fail("Expected an object, got " + data.Type);
            var model = (TModel)instance;
            fsResult result = DoDeserialize(data.AsDictionary, ref model);
            instance = model;
            return result;
        }

        protected abstract fsResult DoSerialize(TModel model, Dictionary<string, fsData> serialized);

        protected abstract fsResult DoDeserialize(Dictionary<string, fsData> data, ref TModel model);
    }
}
