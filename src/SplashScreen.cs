/*
 * Keeps one loading screen alive across scene loads and cycles loading tips read from a JSON
 * string array in Resources. It switches the tip every two seconds and adds trailing dots as time
 * passes. HideSplash destroys it and clears the static reference.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class SplashScreen : MonoBehaviour 
{
	[SerializeField]
	private Text _txtTip;

	private static SplashScreen _instance;

	private float _time;
	private string[] _tips;
	private int _index;

	public static SplashScreen instance
    {
		get { return _instance;}
	}

	private void Awake()
    {
        SDKUnityCore.instance.HideSplash();
		// The first instance survives scene loads; later copies destroy themselves.
		if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
		else
            Destroy(gameObject);
	}

	public static void HideSplash()
    {
		if (_instance != null)
        {
			Destroy(_instance.gameObject);
			_instance = null;
		}
	}

	private void Start()
    {
		TextAsset ta = Resources.Load("Table/LoadingTipData") as TextAsset;
		_tips = LitJson.JsonMapper.ToObject<string[]>(ta.text);
		_UpdateTip();
	}

	private void Update ()
    {
		_time += Time.deltaTime;
		if (_time >= 2f)
        {
			_time -= 2f;
			_UpdateTip();
		}

		// One dot is added per 0.4 seconds since the last switch, so 1.3 seconds shows three dots.
		int count = (int)Mathf.Clamp(_time / 0.4f, 0, 5);
		string dots = string.Empty;
		for (int ix = 0; ix < count; ix++)
        {
			dots += ".";
		}
		_txtTip.text = _tips[_index] + dots;
	}

	private void _UpdateTip()
    {
		// A random pick equal to the current tip is bumped to the next one, wrapping to 0, so the
		// tip changes whenever there are two or more.
		int rnd = Random.Range(0, _tips.Length);
		if (rnd != _index)
        {
			_index = rnd;
		}
        else
        {
			_index++;
			if (_index >= _tips.Length)
            {
				_index = 0;
			}
		}
	}
}
