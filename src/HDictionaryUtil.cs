/*
 * Extension methods read typed values out of string-keyed dictionaries. The GetOrDefault overloads
 * return the caller's default when the key is absent; otherwise they convert the stored object
 * through System.Convert, which can throw for values it cannot convert. The GetNullable variants
 * return null instead of a default. GetDictionary and GetList unwrap nested containers and accept
 * an empty container of the other kind as an empty result. GetOrThrow and GetOrParseLongOrThrow
 * raise an exception naming the key when it is absent or of the wrong type.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Helpers to make using C# Dictionaries easier.
/// </summary>
public static class HDictionaryUtil
{
    #region Dictionary and DictionaryI

    /// <summary>
    /// Generic lookup for typed dictionaries: a stored null fails the is check, so it yields
    /// defaultValue rather than null.
    /// </summary>
    public static T GetOrDefault<T>(this Dictionary<string, T> obj, string key, T defaultValue)
    {
        if (!obj.ContainsKey(key))
        {
            return defaultValue;
        }

        object val = obj[key];

        if (!(val is T))
        {
            return defaultValue;
        }

        T ret = (T)val;

        return ret;
    }

    /// <summary>
    /// Delegates to HParse, which returns values already of type T as they are and otherwise tries
    /// Convert.ChangeType.
    /// </summary>
    public static T GetOrDefault<T>(this IDictionary obj, string key, T defaultValue)
    {
        return HParse.TryGetValueOrDefault(obj, key, defaultValue);
    }

    public static bool GetOrDefault(this Dictionary<string, object> dict, string key, bool defaultValue)
    {
        object val = null;
        bool foundKey = dict.TryGetValue(key, out val);

        if (!foundKey)
        {
            return defaultValue;
        }

        // Convert.ToBoolean accepts bools, numbers (nonzero is true) and the strings true or false
        // in any case; a stored null gives false, and other strings throw FormatException.
        return System.Convert.ToBoolean(val);
    }
    /// <summary>
    /// Grabs a floating point type value, or a default if not there.
    /// </summary>
    public static float GetOrDefault(this Dictionary<string, object> dict, string key, float defaultValue)
    {
        object val = null;
        bool foundKey = dict.TryGetValue(key, out val);

        if (!foundKey)
        {
            return defaultValue;
        }

        // Convert.ToSingle converts numeric types and parses numeric strings with the current
        // culture; a stored null gives 0.
        return System.Convert.ToSingle(val);
    }

    public static double GetOrDefault(this Dictionary<string, object> dict, string key, double defaultValue)
    {
        object val = null;
        bool foundKey = dict.TryGetValue(key, out val);

        if (!foundKey)
        {
            return defaultValue;
        }

        return System.Convert.ToDouble(val);
    }

    public static int GetOrDefault(this Dictionary<string, object> dict, string key, int defaultValue)
    {
        object val = null;
        bool foundKey = dict.TryGetValue(key, out val);

        if (!foundKey)
        {
            return defaultValue;
        }

        // Fractional values round to the nearest even integer, so 2.5 gives 2 and 3.5 gives 4;
        // out-of-range values throw OverflowException.
        return System.Convert.ToInt32(val);
    }

    public static uint GetOrDefault(this Dictionary<string, object> dict, string key, uint defaultValue)
    {
        object val = null;
        bool foundKey = dict.TryGetValue(key, out val);

        if (!foundKey)
        {
            return defaultValue;
        }

        // A boxed long is cast directly instead of converted. Convert.ToUInt32 would throw
        // OverflowException for -1 or for values above uint.MaxValue, while the cast keeps the low
        // 32 bits under default unchecked arithmetic, so -1 becomes 4294967295.
        if (val is long)
        {
            return (uint)(long)val;
        }
        else
        {
            return System.Convert.ToUInt32(val);
        }
    }

    public static long GetOrDefault(this Dictionary<string, object> dict, string key, long defaultValue)
    {
        object val = null;
        bool foundKey = dict.TryGetValue(key, out val);

        if (!foundKey)
        {
            return defaultValue;
        }

        return System.Convert.ToInt64(val);
    }

    public static string GetOrDefault(this Dictionary<string, object> dict, string key, string defaultValue)
    {
        object val = null;
        bool foundKey = dict.TryGetValue(key, out val);

        if (!foundKey)
        {
            return defaultValue;
        }

        // A stored null becomes an empty string, not defaultValue.
        return System.Convert.ToString(val);
    }

    /// <summary>
    /// Only a missing key yields null; a key holding null converts to false.
    /// </summary>
    public static bool? GetNullableBoolean(this Dictionary<string, object> dict, string key)
    {
        object val = null;
        bool haveKey = dict.TryGetValue(key, out val);

        if (!haveKey)
        {
            return null;
        }

        return System.Convert.ToBoolean(val);
    }

    /// <summary>
    /// Similar to GetOrDefault, but instead it returns a nullable type. If it
    /// does not find the key it will return null. If it finds the key it
    /// attempts to convert it to the appropriate type, which may cause a run
    /// time error if no conversion is possible.
    /// </summary>
    public static float? GetNullableSingle(this Dictionary<string, object> dict, string key)
    {
        object val = null;
        bool haveKey = dict.TryGetValue(key, out val);

        if (!haveKey)
        {
            return null;
        }

        return System.Convert.ToSingle(val);
    }

    public static double? GetNullableDouble(this Dictionary<string, object> dict, string key)
    {
        object val = null;
        bool haveKey = dict.TryGetValue(key, out val);

        if (!haveKey)
        {
            return null;
        }

        return System.Convert.ToDouble(val);
    }

    /// <summary>
    /// A key holding null converts to 0 rather than null, and fractions round as in the int
    /// GetOrDefault.
    /// </summary>
    public static int? GetNullableInt32(this Dictionary<string, object> dict, string key)
    {
        object val = null;
        bool haveKey = dict.TryGetValue(key, out val);

        if (!haveKey)
        {
            return null;
        }

        return System.Convert.ToInt32(val);
    }

    public static uint? GetNullableUInt32(this Dictionary<string, object> dict, string key)
    {
        object val = null;
        bool haveKey = dict.TryGetValue(key, out val);

        if (!haveKey)
        {
            return null;
        }

        // Same long handling as the uint GetOrDefault.
        if (val is long)
        {
            return (uint)(long)val;
        }
        else
        {
            return System.Convert.ToUInt32(val);
        }
    }

    public static long? GetNullableInt64(this Dictionary<string, object> dict, string key)
    {
        object val = null;
        bool haveKey = dict.TryGetValue(key, out val);

        if (!haveKey)
        {
            return null;
        }

        return System.Convert.ToInt64(val);
    }

    /// <summary>
    /// Searches the dictionary for the specified key.  If the key is found, 
    /// then it tries to cast it as a dictionary.  If the key is found and the result is null,
    /// it returns null, otherwise it returns the cast dictionary, or an empty one
    /// when the value is not a dictionary.
    /// </summary>
    public static Dictionary<string, object> GetDictionary(this Dictionary<string, object> dict, string key)
    {
        // A missing key and a key holding null both give null.
        object subDict;
        if (!dict.TryGetValue(key, out subDict))
        {
            return null;
        }
        else
        {
            if (subDict == null)
            {
                return null;
            }

            var asDict = subDict as Dictionary<string, object>;
            if (asDict != null)
            {
                return asDict;
            }

            List<object> asList = subDict as List<object>;

            if (asList != null && asList.Count == 0 || asDict == null)
            {
                return new Dictionary<string, object>();
            }
                
            throw new InvalidCastException("GetDictionary(\"" + key + "\") -- Type is actually: " + subDict.GetType().Name);
        }
    }

    public static List<Dictionary<string, object>> GetList(this Dictionary<string, object> dict, string key)
    {
        return dict.GetList<Dictionary<string, object>>(key);
    }

    /// <summary>
    /// A typed list is returned as stored, and a List&lt;object&gt; is copied element by element.
    /// Each element is cast rather than converted, so a wrong element type throws
    /// InvalidCastException, and a boxed number must match T exactly: a boxed int cannot be cast to
    /// long.
    /// </summary>
    public static List<T> GetList<T>(this Dictionary<string, object> dict, string key)
    {
        object subDict;
        if (!dict.TryGetValue(key, out subDict))
        {
            return null;
        }

        if (subDict == null)
        {
            return null;
        }
        else if (subDict is List<T>)
        {
            return (List<T>)subDict;
        }
        else if (subDict is List<object>)
        {
            var objects = (List<object>)subDict;
            var list = new List<T>(objects.Count);
            foreach (var obj in objects)
            {
                T temp = (T)obj;
                list.Add(temp);
            }
            return list;
        }
        else
        {
            var asDict = subDict as Dictionary<string, object>;
            // An empty dictionary stands in for an empty list; any other non-list value throws an
            // exception naming its actual type.
            if (asDict != null && asDict.Count == 0)
            {
                return new List<T>();
            }
            throw new InvalidCastException("GetList(\"" + key + "\") -- Type is actually: " + subDict.GetType().Name);
        }
    }

    /// <summary>
    /// Similar to GetOrDefault, but when the key does not exist, we throw an
    /// exception.  This is used to ensure that data required is given.
    /// Null is ok, just not valid to not have the key.
    /// </summary>
    public static T GetOrThrow<T>(this Dictionary<string, object> obj, string key)
    {
        // Unlike GetOrDefault, the key is required, but a present null is returned as it is when T
        // is a reference type.
        if (!obj.ContainsKey(key))
        {
            throw new Exception("Expected argument " + key + " of type " + typeof(T).Name);
        }

        object val = obj[key];

        try
        {
            // A plain cast with no conversion: a boxed int requested as long fails and is rethrown
            // as an Exception naming both types.
            T ret = (T)val;
            return ret;
        }
        catch (InvalidCastException)
        {
            throw new Exception("Expected argument " + key + " to have type " + typeof(T).Name + " but had type " + val.GetType().Name);
        }
    }

    public static long GetOrParseLongOrThrow(this Dictionary<string, object> obj, string key)
    {
        if (!obj.ContainsKey(key))
        {
            throw new Exception("Expected argument " + key + " of type " + typeof(long).Name + " or string.");
        }

        object val = obj[key];

        try
        {
            // Unboxing needs the exact type, so only a boxed long passes here. A boxed int falls
            // through to the string cast, fails that too and ends in the outer message.
            long ret = (long)val;
            return ret;
        }
        catch (InvalidCastException)
        {
            try
            {
                string valString = (string)val;
                long ret;
                // long.TryParse accepts an optional sign and surrounding whitespace, so " -42 "
                // gives -42. Unparsable text throws with the value in the message, and that
                // Exception is not caught by the inner handler.
                if (long.TryParse(valString, out ret))
                {
                    return ret;
                }
                else
                {
                    throw new Exception("Expected argument " + key + " to have type " + typeof(long).Name
                        + " or a parsable string, but was neither. It was type: " + val.GetType().Name
                        + " with value: " + val.ToString());
                }
            }
            catch (InvalidCastException)
            {
                throw new Exception("Expected argument " + key + " to have type " + typeof(long).Name + " or string, but had type " + val.GetType().Name);
            }
        }
    }
    #endregion
}
