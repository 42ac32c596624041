/*
 * Adds JsonWriter extension methods that write a property name and then its value in one call.
 * Each overload, for long, string, bool and double, emits one complete member of the object being
 * written.
 */
using LitJson;

namespace LitJson.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// The name must come before the value, so the pair forms one object member.
        /// </summary>
        public static void WriteProperty(this JsonWriter w, string name, long value)
        {
            w.WritePropertyName(name);
            w.Write(value);
        }        
        public static void WriteProperty(this JsonWriter w, string name, string value)
        {
            w.WritePropertyName(name);
            w.Write(value);
        }        
        public static void WriteProperty(this JsonWriter w, string name, bool value)
        {
            w.WritePropertyName(name);
            w.Write(value);
        }        
        public static void WriteProperty(this JsonWriter w, string name, double value)
        {
            w.WritePropertyName(name);
            w.Write(value);
        }
    }
}
