/*
 * Defines an attribute for fields and properties that records an alternate JSON name, plus a flag
 * saying whether the member's own name is also accepted.
 */
using System;

namespace LitJson
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonAlias : Attribute
    {
        public JsonAlias(string aliasName, bool acceptOriginalName = false)
        {
            Alias = aliasName;
            AcceptOriginal = acceptOriginalName;
        }

        public string Alias { get; private set; }
        public bool AcceptOriginal { get; private set; }
    }
}
