/*
 * Converts loosely typed values to a requested type, falling back to a caller default and
 * optionally reporting why. TryGetValueOrDefault looks a key up in a non-generic IDictionary and
 * returns the value directly when it already has type T. Otherwise it hands the value to
 * TryParseOrDefault, which runs Convert.ChangeType.
 */
using System;
using System.Collections;

public static class HParse
{
    public static T TryParseOrDefault<T>(object objVal, T def, Action<string> onFailure = null)
    {
        try
        {
            // ChangeType needs an IConvertible source: "abc" to int throws FormatException, 300 to
            // byte throws OverflowException, and null to a value type throws InvalidCastException.
            // Each of these calls onFailure and returns def, while other exception types
            // propagate.
            return (T)Convert.ChangeType(objVal, typeof(T));
        }
        catch (System.InvalidCastException)
        {
            if (onFailure != null)
            {
                onFailure(string.Format("Object not of type {0}, it is of type: {1}, and cannot coherse. InvalidCastException", typeof(T).ToString(), objVal == null ? "null" : objVal.GetType().ToString()));
            }
            return def;
        }
        catch (FormatException)
        {
            if (onFailure != null)
            {
                onFailure(string.Format("Object not of type {0}, it is of type: {1}, and cannot coherse. FormatException", typeof(T).ToString(), objVal == null ? "null" : objVal.GetType().ToString()));
            }
            return def;
        }
        catch (OverflowException)
        {
            if (onFailure != null)
            {
                onFailure(string.Format("Object not of type {0}, it is of type: {1}, and cannot coherse because the value is out of range.", typeof(T).ToString(), objVal == null ? "null" : objVal.GetType().ToString()));
            }
            return def;
        }
        catch (ArgumentNullException)
        {
            if (onFailure != null)
            {
                onFailure(string.Format("Object not of type {0}, it is of type: {1}, and cannot convert because the object is null.", typeof(T).ToString(), objVal == null ? "null" : objVal.GetType().ToString()));
            }
            return def;
        }
    }
        
    public static T TryGetValueOrDefault<T>(this IDictionary dict, string key, T def, Action<string> onFailure = null)
    {
        if (!dict.Contains(key))
        {
            if (onFailure != null)
            {
                onFailure(string.Format("Dictionary does not contain key: {0}", key));
            }

            return def;
        }

        var val = dict[key];
        // A value that already is T skips conversion; a boxed long asked for as int goes through
        // ChangeType and comes back as an int.
        if (val is T)
        {
            return (T)val;
        }
        else
        {
            return TryParseOrDefault(val, def, onFailure);
        }
    }
}
