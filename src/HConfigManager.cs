/*
 * Holds key-value config parsed from the bundled Table/ConfigData JSON at construction.
 * LoadFromCache reparses the bundled file, then replaces the whole dictionary with the cached
 * ConfigData.json when that reads, so keys missing from the cached copy are no longer found. The
 * typed GetOrDefault overloads return the given default when no dictionary is loaded and otherwise
 * delegate to HDictionaryUtil.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class HConfigManager : Singleton<HConfigManager>
{
	private Dictionary<string, object> _all;

	public HConfigManager()
	{
		_Init();
	}

	private void _Init()
	{
		TextAsset textAsset = Resources.Load("Table/ConfigData") as TextAsset;
		_all = JsonMapper.ToObject<Dictionary<string, object>>(textAsset.text);
	}

	public IEnumerator LoadFromCache()
	{
		_Init();
		bool isLoading = true;
		// A failed read leaves the bundled dictionary in place; the loop below waits for the
		// callback.
		SingletonMono<HCDNManager>.Instance.ReadFile("ConfigData.json", delegate(bool isSuccess, Dictionary<string, object> data)
		{
			if (isSuccess)
			{
				try
				{
					_all = data;
				}
				catch
				{
				}
			}
			isLoading = false;
		});
		while (isLoading)
		{
			yield return null;
		}
	}

	public bool GetOrDefault(string key, bool defaultValue)
	{
		if (_all == null)
		{
			return defaultValue;
		}
		return HDictionaryUtil.GetOrDefault(_all, key, defaultValue);
	}

	public float GetOrDefault(string key, float defaultValue)
	{
		if (_all == null)
		{
			return defaultValue;
		}
		return HDictionaryUtil.GetOrDefault(_all, key, defaultValue);
	}

	public double GetOrDefault(string key, double defaultValue)
	{
		if (_all == null)
		{
			return defaultValue;
		}
		return HDictionaryUtil.GetOrDefault(_all, key, defaultValue);
	}

	public int GetOrDefault(string key, int defaultValue)
	{
		if (_all == null)
		{
			return defaultValue;
		}
		return HDictionaryUtil.GetOrDefault(_all, key, defaultValue);
	}

	public uint GetOrDefault(string key, uint defaultValue)
	{
		if (_all == null)
		{
			return defaultValue;
		}
		return HDictionaryUtil.GetOrDefault(_all, key, defaultValue);
	}

	public long GetOrDefault(string key, long defaultValue)
	{
		if (_all == null)
		{
			return defaultValue;
		}
		return HDictionaryUtil.GetOrDefault(_all, key, defaultValue);
	}

	public string GetOrDefault(string key, string defaultValue)
	{
		if (_all == null)
		{
			return defaultValue;
		}
		return HDictionaryUtil.GetOrDefault(_all, key, defaultValue);
	}

	/// <summary>
	/// Returns null when nothing is loaded, as GetList does.
	/// </summary>
	public Dictionary<string, object> GetDictionary(string key)
	{
		if (_all == null)
		{
			return null;
		}
		return HDictionaryUtil.GetDictionary(_all, key);
	}

	public List<Dictionary<string, object>> GetList(string key)
	{
		if (_all == null)
		{
			return null;
		}
		return HDictionaryUtil.GetList<Dictionary<string, object>>(_all, key);
	}

	public List<T> GetList<T>(string key)
	{
		if (_all == null)
		{
			return null;
		}
		return HDictionaryUtil.GetList<T>(_all, key);
	}
}
