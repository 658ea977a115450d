/*
 * Wraps arbitrary .NET values in Java.Lang.Object holders so they can pass through Android APIs
 * that take Java objects, and unwraps them again.
 */
using System;

namespace TorbeNix.Droid
{
    public class JavaHolder : global::Java.Lang.Object
    {
        public readonly object Instance;

        public JavaHolder(object instance)
        {
            this.Instance = instance;
        }
    }

    public static class ObjectExtensions
    {
        public static TObject ToNetObject<TObject>(this Java.Lang.Object value)
        {
            if (value == null)
            {
                return default(TObject);
            }

            if (!(value is JavaHolder))
            {
                throw new InvalidOperationException("Unable to convert to .NET object. Only Java.Lang.Object created with .ToJavaObject() can be converted.");
            }

            // The holder is disposed in the finally block whether or not the cast succeeds; a
            // mismatched TObject throws InvalidCastException.
            try
            {
                return (TObject)((JavaHolder)value).Instance;
            }
            finally
            {
                value.Dispose();
            }
        }

        public static global::Java.Lang.Object ToJavaObject<TObject>(this TObject value)
        {
            // Only a null reference maps to null; a value type's default, such as 0 for int, is
            // still wrapped so it round-trips.
            if (Equals(value, default(TObject)) && !typeof(TObject).IsValueType)
            {
                return null;
            }

            return new JavaHolder(value);
        }

        /// <summary>
		/// Converts the JavaObject holder to the actual type
		/// </summary>
		public static T Cast<T>(this Java.Lang.Object obj) where T : class
        {
            // Reads the public Instance field by reflection. Unlike ToNetObject, it returns null
            // rather than throwing when the field is missing or holds another type, and it does
            // not dispose obj.
            var instanceField = obj.GetType().GetField("Instance");
            return instanceField == null ? null : instanceField.GetValue(obj) as T;
        }
    }
}
