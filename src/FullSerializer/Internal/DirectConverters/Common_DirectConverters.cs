/*
 * Direct FullSerializer converters for Unity's AnimationCurve and Bounds. Each one writes chosen
 * members into a dictionary by name and reads them back under the same keys, so the key strings
 * must match between DoSerialize and DoDeserialize. The fsResult of each member call is added into
 * one result, so one call's failure does not skip the other members. CreateInstance supplies an
 * empty object, which DoDeserialize then fills in.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FullSerializer.Internal.DirectConverters
{
    public class AnimationCurve_DirectConverter : fsDirectConverter<AnimationCurve>
    {
        public AnimationCurve_DirectConverter()
        {

        }

        protected override fsResult DoSerialize(AnimationCurve model, Dictionary<string, fsData> serialized)
        {
            var result = fsResult.Success;

            // Only the keys and the two wrap modes are stored. The curve's other state is not
            // written.
            result += SerializeMember(serialized, null, "keys", model.keys);
            result += SerializeMember(serialized, null, "preWrapMode", model.preWrapMode);
            result += SerializeMember(serialized, null, "postWrapMode", model.postWrapMode);

            return result;
        }

        protected override fsResult DoDeserialize(Dictionary<string, fsData> data, ref AnimationCurve model)
        {
            var result = fsResult.Success;

            // C# does not allow a property as an out argument, so each member goes through a local
            // and is then assigned back to the model.
            var keys = model.keys;
            result += DeserializeMember(data, null, "keys", out keys);
            model.keys = keys;

            var preWrapMode = model.preWrapMode;
            result += DeserializeMember(data, null, "preWrapMode", out preWrapMode);
            model.preWrapMode = preWrapMode;

            var postWrapMode = model.postWrapMode;
            result += DeserializeMember(data, null, "postWrapMode", out postWrapMode);
            model.postWrapMode = postWrapMode;

            return result;
        }

        public override object CreateInstance(fsData data, System.Type storageType)
        {
            return new AnimationCurve();
        }

    }

    public class Bounds_DirectConverter : fsDirectConverter<Bounds>
    {
        public Bounds_DirectConverter()
        {

        }

        protected override fsResult DoSerialize(Bounds model, Dictionary<string, fsData> serialized)
        {
            var result = fsResult.Success;

            result += SerializeMember(serialized, null, "center", model.center);
            result += SerializeMember(serialized, null, "size", model.size);

            return result;
        }

        /// <summary>
        /// Bounds is a struct passed by ref, so the assignments below reach the caller's value.
        /// </summary>
        protected override fsResult DoDeserialize(Dictionary<string, fsData> data, ref Bounds model)
        {
            var result = fsResult.Success;

            var center = model.center;
            result += DeserializeMember(data, null, "center", out center);
            model.center = center;

            var size = model.size;
            result += DeserializeMember(data, null, "size", out size);
            model.size = size;

            return result;
        }

        public override object CreateInstance(fsData data, System.Type storageType)
        {
            return new Bounds();
        }

    }
}
