using System;

namespace LitJson
{
    /// <summary>
    /// The directions in which JsonIgnore leaves a member out.
    /// </summary>
    [Flags]
    public enum JsonIgnoreWhen
    {
        Serializing = 1,
        Deserializing = 2
    }
}
