/*
 * Holds float, int and string values by key in three dictionaries and keeps them serializable
 * through Unity's ISerializationCallbackReceiver. Before serialization each dictionary is copied
 * into parallel key and value lists, and after deserialization the lists are read back into fresh
 * dictionaries. Each value type has its own keyspace, so one key can hold a float, an int and a
 * string at the same time.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class HPlayerPrefsData : ISerializationCallbackReceiver
{
    /// <summary>
    /// These dictionaries are excluded from serialization; the constructor creates empty ones and
    /// OnAfterDeserialize rebuilds them from the lists below.
    /// </summary>
    [System.NonSerialized]
    private Dictionary<string, float> _fds;
    [System.NonSerialized]
    private Dictionary<string, int> _ids;
    [System.NonSerialized]
    private Dictionary<string, string> _sds;

    /// <summary>
    /// Entry i of each key list pairs with entry i of its value list; the lists are only refreshed
    /// in OnBeforeSerialize.
    /// </summary>
    [SerializeField]
    private List<string> _fks = new List<string>();
    [SerializeField]
    private List<float> _fvs = new List<float>();

    [SerializeField]
    private List<string> _iks = new List<string>();
    [SerializeField]
    private List<int> _ivs = new List<int>();

    [SerializeField]
    private List<string> _sks = new List<string>();
    [SerializeField]
    private List<string> _svs = new List<string>();

    public HPlayerPrefsData()
    {
        _fds = new Dictionary<string, float>();
        _ids = new Dictionary<string, int>();
        _sds = new Dictionary<string, string>();
            
    }

    public void OnAfterDeserialize()
    {
        // Pairs are read up to the shorter list, so a key or value without a partner is dropped,
        // and a duplicate key in a list makes Add throw ArgumentException.
        int count = Mathf.Min(_fks.Count, _fvs.Count);
        _fds = new Dictionary<string, float>(count);
        for (int i = 0; i < count; i++)
        {
            _fds.Add(_fks[i], _fvs[i]);
        }

        count = Mathf.Min(_iks.Count, _ivs.Count);
        _ids = new Dictionary<string, int>(count);
        for (int i = 0; i < count; ++i)
        {
            _ids.Add(_iks[i], _ivs[i]);
        }

        count = Mathf.Min(_sks.Count, _svs.Count);
        _sds = new Dictionary<string, string>(count);
        for (int i = 0; i < count; ++i)
        {
            _sds.Add(_sks[i], _svs[i]);
        }
    }

    public void OnBeforeSerialize()
    {
        // Keys and Values of one unmodified Dictionary enumerate in the same order, which keeps
        // index i of each list pair matched.
        _fks = new List<string>(_fds.Keys);
        _fvs = new List<float>(_fds.Values);

        _iks = new List<string>(_ids.Keys);
        _ivs = new List<int>(_ids.Values);

        _sks = new List<string>(_sds.Keys);
        _svs = new List<string>(_sds.Values);
    }

    public void DeleteAll()
    {
        _fds.Clear();
        _ids.Clear();
        _sds.Clear();
    }

    /// <summary>
    /// Removes the key from all three value types at once.
    /// </summary>
    public void DeleteKey(string key)
    {
        if (_fds.ContainsKey(key))
        {
            _fds.Remove(key);
        }

        if (_ids.ContainsKey(key))
        {
            _ids.Remove(key);
        }

        if (_sds.ContainsKey(key))
        {
            _sds.Remove(key);
        }
    }

    public float GetFloat(string key, float defaultValue)
    {
        if (_fds.ContainsKey(key))
        {
            return _fds[key];
        }
        else
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// The single-argument getters default to 0, 0 or an empty string.
    /// </summary>
    public float GetFloat(string key)
    {
        return (GetFloat(key, 0.0f));
    }

    public int GetInt(string key, int defaultValue)
    {
        if (_ids.ContainsKey(key))
        {
            return _ids[key];
        }
        else
        {
            return defaultValue;
        }
    }

    public int GetInt(string key)
    {
        return (GetInt(key, 0));
    }

    public string GetString(string key, string defaultValue)
    {
        if (_sds.ContainsKey(key))
        {
            return _sds[key];
        }
        else
        {
            return defaultValue;
        }
    }

    public string GetString(string key)
    {
        return (GetString(key, string.Empty));
    }

    /// <summary>
    /// Inserts or overwrites; setting a float leaves an int or string stored under the same key
    /// untouched.
    /// </summary>
    public void SetFloat(string key, float value)
    {
        if (_fds.ContainsKey(key))
        {
            _fds[key] = value;
        }
        else
        {
            _fds.Add(key, value);
        }
    }
    
    public void SetInt(string key, int value)
    {
        if (_ids.ContainsKey(key))
        {
            _ids[key] = value;
        }
        else
        {
            _ids.Add(key, value);
        }
    }

    public void SetString(string key, string value)
    {
        if (_sds.ContainsKey(key))
        {
            _sds[key] = value;
        }
        else
        {
            _sds.Add(key, value);
        }
    }
}
