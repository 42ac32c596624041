/*
 * Defines two attributes. JsonIgnore marks a field or property with a JsonIgnoreWhen usage,
 * defaulting to both serializing and deserializing. JsonIgnoreMember, repeatable on classes and
 * structs, holds a set of member names.
 */
using System;
using System.Collections.Generic;

namespace LitJson
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonIgnore : Attribute
    {
        public JsonIgnore()
        {
            Usage = JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing;
        }

        public JsonIgnore(JsonIgnoreWhen usage)
        {
            Usage = usage;
        }

        public JsonIgnoreWhen Usage { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public class JsonIgnoreMember : Attribute
    {
        /// <summary>
        /// The cast sends the call to the ICollection overload. Without it, overload resolution
        /// would pick this same constructor again.
        /// </summary>
        public JsonIgnoreMember(params string[] members):this((ICollection<string>)members)
        {
        }

        public JsonIgnoreMember(ICollection<string> members)
        {
            // Copying into a HashSet merges duplicate names; a null collection makes the HashSet
            // constructor throw.
            Members = new HashSet<string>(members);
        }

        public HashSet<string> Members { get; private set; }
    }
}
