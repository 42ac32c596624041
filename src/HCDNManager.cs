/*
 * Downloads versioned config files and caches them on disk. CheckAndLoadConfigs fetches the remote
 * version manifest. When it is newer than the cached one or none is cached, it downloads each
 * listed file under persistentDataPath with the app version as a prefix. The manifest is written
 * only after every file succeeds, so a partial download is repeated on the next check. Other
 * managers read cached files through ReadFile, which reports success and content through a
 * callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LitJson;
using UnityEngine;

public class HCDNManager : SingletonMono<HCDNManager>
{
	[Serializable]
	public class HResVersion
	{
		public int version;

		public string[] configs;
	}

	/// <summary>
	/// Manifest from the last remote fetch; _LoadFromCDNAndCache iterates its configs.
	/// </summary>
	private HResVersion _resVersionRemote;

	/// <summary>
	/// Base URL; requests go to host + app version + "/" + file name.
	/// </summary>
	private string _host = "https://config-cdn.example/config/";

	private string _resVersion = "ResVersion.json";

	private string _appVersion => Application.version;

	/// <summary>
	/// A failed manifest fetch does nothing, and an equal or older remote version keeps the cache.
	/// </summary>
	public void CheckAndLoadConfigs()
	{
		LoadFromCDN(_resVersion, delegate(bool isSuccessRemote, string remoteData)
		{
			if (isSuccessRemote)
			{
				_resVersionRemote = JsonMapper.ToObject<HResVersion>(remoteData);
				ReadFile(_resVersion, delegate(bool isSuccessLocal, string localData)
				{
					if (isSuccessLocal)
					{
						HResVersion hResVersion = JsonMapper.ToObject<HResVersion>(localData);
						if (_resVersionRemote.version > hResVersion.version)
						{
							StartCoroutine(_LoadFromCDNAndCache());
						}
					}
					else
					{
						StartCoroutine(_LoadFromCDNAndCache());
					}
				});
			}
		});
	}

	/// <summary>
	/// Any download error or write exception stops the loop and leaves the old manifest, so the
	/// next check retries. After a full run the notice manager reloads from the cache.
	/// </summary>
	private IEnumerator _LoadFromCDNAndCache()
	{
		int index = 0;
		while (index < _resVersionRemote.configs.Length)
		{
			string url = _host + _appVersion + "/" + _resVersionRemote.configs[index];
			WWW www = new WWW(url);
			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				try
				{
					_WriteFile(_resVersionRemote.configs[index], www.text);
				}
				catch
				{
					yield break;
				}
			}
			else
			{
				yield break;
			}
			index++;
		}
		if (index >= _resVersionRemote.configs.Length)
		{
			_WriteFile(_resVersion, JsonMapper.ToJson(_resVersionRemote));
		}
		yield return null;
		yield return StartCoroutine(Singleton<HNoticeManager>.Instance.LoadFromCache());
	}

	/// <summary>
	/// Replaces the file at persistentDataPath/&lt;appVersion&gt;_&lt;fileName&gt;, written as
	/// UTF-8 without a byte-order mark.
	/// </summary>
	private void _WriteFile(string fileName, string text)
	{
		string path = Application.persistentDataPath + "/" + Application.version + "_" + fileName;
		if (File.Exists(path))
		{
			File.Delete(path);
		}
		File.WriteAllText(path, text, new UTF8Encoding(encoderShouldEmitUTF8Identifier: false));
	}

	/// <summary>
	/// Parses with LitJson; a missing file, a parse exception or a null result each report false
	/// with default(T).
	/// </summary>
	public void ReadFile<T>(string fileName, Action<bool, T> callback)
	{
		ReadFile(fileName, delegate(bool isSuccess, string text)
		{
			if (isSuccess)
			{
				try
				{
					T val = JsonMapper.ToObject<T>(text);
					if (val != null)
					{
						callback(arg1: true, val);
					}
					else
					{
						callback(arg1: false, default(T));
					}
				}
				catch
				{
					callback(arg1: false, default(T));
				}
			}
			else
			{
				callback(arg1: false, default(T));
			}
		});
	}

	public void ReadFile(string fileName, Action<bool, string> callback)
	{
		StartCoroutine(_ReadFile(fileName, callback));
	}

	private IEnumerator _ReadFile(string fileName, Action<bool, string> callback)
	{
		string path = Application.persistentDataPath + "/" + Application.version + "_" + fileName;
		if (File.Exists(path))
		{
			WWW www = new WWW("file:///" + path);
			yield return www;
			if (string.IsNullOrEmpty(www.error))
			{
				callback(arg1: true, www.text);
			}
			else
			{
				callback(arg1: false, null);
			}
		}
		else
		{
			callback(arg1: false, null);
		}
		yield return null;
	}

	public void LoadFromCDN(string fileName, Action<bool, string> callback)
	{
		StartCoroutine(_LoadFromCDN(_host + _appVersion + "/" + fileName, callback));
	}

	private IEnumerator _LoadFromCDN(string url, Action<bool, string> callback)
	{
		WWW www = new WWW(url);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
		{
			callback(arg1: true, www.text);
		}
		else
		{
			callback(arg1: false, null);
		}
		yield return null;
	}
}
