/*
 * Renders a share card offscreen and passes the saved image to the native share call. Show stores
 * the extra strings on the single instance and starts _DoShare. _DoShare activates the ShareGroup
 * whose type matches, fills its images and text, and loads an optional QR code from persistent
 * data. It then renders the hidden canvas through its camera into a screen-sized RenderTexture,
 * crops a region matching the reference aspect and writes it as a PNG, which _WaitScreenShot
 * shares once the file is found. Awake must run before Show, because Show goes through the static
 * instance that Awake sets.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class HCanvasShare : MonoBehaviour
{
    /// <summary>
    /// One layout per Type; _DoShare activates the container of the matching entry and fills only
    /// the fields its case uses.
    /// </summary>
    [System.Serializable]
    public class ShareGroup
    {
        public Type type;
        public RawImage imgBG;
        public RawImage imgQRCode;
        public Image imgCat;
        public Text txtContent;
        public GameObject container;
    }

    public enum Type
    {
        Common = 0,
        Summer = 1,
        Cat = 2,
        Travel = 3,
    }

    [SerializeField]
    private ShareGroup[] _groups;
    [SerializeField]
    private CanvasScaler _scaler;
    [SerializeField]
    private Camera _camera;
    [SerializeField]
    private Canvas _canvas;
    /// <summary>
    /// Set in Awake; Show reads it, so calling Show before any instance has woken throws a
    /// NullReferenceException.
    /// </summary>
    private static HCanvasShare _instance;
    private string _ext;
    private string _ext2;
    /// <summary>
    /// Read only when the share fires in _WaitScreenShot, so a second Show before then replaces the
    /// value tracked for the first share.
    /// </summary>
    private string _dlogExt = string.Empty;

    public HCanvasShare()
    {
        
    }
    private void Awake()
    {
        var size = _scaler.referenceResolution;
        // Compares aspect ratios by cross-multiplying: a screen wider than the reference matches
        // height, otherwise width. With a 720x1280 reference, a 1920x1080 screen gives 2457600 >
        // 777600, so height is matched.
        if (Screen.width * size.y > Screen.height * size.x)
        {
            _scaler.matchWidthOrHeight = 1;
        }
        else
        {
            _scaler.matchWidthOrHeight = 0;
        }

        // The share canvas stays hidden and unrendered until _DoShare captures it.
        _canvas.enabled = false;
        _camera.enabled = false;

        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public static void Show(Type type, int catId, string dlogExt, string ext = null, string ext2 = null)
    {
        _instance._dlogExt = dlogExt;
        _instance._ext = ext;
        _instance._ext2 = ext2;
        _instance.StartCoroutine(_instance._DoShare(type, catId));
    }

    private IEnumerator _DoShare(Type type, int catId)
    {
        ShareGroup group = null;
        for (int i = 0; i < _groups.Length; i++)
        {
            if (_groups[i].type == type)
            {
                group = _groups[i];
                _groups[i].container.SetActive(true);
            }
            else
            {
                _groups[i].container.SetActive(false);
            }
        }

        // Common needs no extra content. Cat picks one of twelve localized texts, share_cat_0 to
        // share_cat_11, since the integer Random.Range excludes its upper bound. Travel uses the
        // _ext2 sprite when one is given, else the cat sprite.
        switch (type)
        {
            case Type.Summer:
                group.imgBG.texture = AllOtherSprite.Instance.GetTexture(_ext);
                break;
            case Type.Cat:
                    group.imgCat.sprite = AllCatSprite.Instance.GetCatSprite(catId);
                group.txtContent.text = HLocalizationManager.Localize("share_cat_" + Random.Range(0, 12));
                break;
            case Type.Travel:
                group.imgBG.texture = AllOtherSprite.Instance.GetTexture(_ext);
                if (string.IsNullOrEmpty(_ext2))
                {
                    group.imgCat.sprite = AllCatSprite.Instance.GetCatSprite(catId);
                }
                else
                {
                    group.imgCat.sprite = AllOtherSprite.Instance.GetTravelSprite(_ext2);
                }
                break;
        }

        // The QR image is optional; if the file is missing or fails to load, the group keeps its
        // current texture.
        var qrCodePath = Application.persistentDataPath + "/ShareQRCode.png";
        if (File.Exists(qrCodePath))
        {
            WWW www = new WWW("file:///" + qrCodePath);
            yield return www;
            if (string.IsNullOrEmpty(www.error) && www.texture != null)
            {
                group.imgQRCode.texture = www.texture;
            }
        }

        yield return null;
        var size = _scaler.referenceResolution;
        var rt = new RenderTexture(Screen.width, Screen.height, 0);
        _camera.targetTexture = rt;
        _canvas.enabled = true;
        _camera.enabled = true;
        // The frame between enabling the canvas and camera and the manual Render lets the canvas
        // update once before it is drawn.
        yield return null;
        _camera.Render();

        // ReadPixels copies from the active RenderTexture, so rt must be made active before the
        // crop below.
        RenderTexture.active = rt;
        Texture2D screenShot;
        if (Screen.width * size.y > Screen.height * size.x)
        {
            // On a wider screen the card spans the full height, so its width scales by the
            // reference aspect: 720x1280 on a 1920x1080 screen gives w = 720*1080/1280 = 607.5,
            // read centered and truncated to 607 pixels. Travel takes a centered w by w square
            // instead.
            float w = size.x * Screen.height / size.y;
            if (type == Type.Travel)
            {
                float h = w;
                screenShot = new Texture2D((int)w, (int)h, TextureFormat.RGB24, false);
                screenShot.ReadPixels(new Rect(0.5f * (Screen.width - w), 0.5f * (Screen.height - h), w, h), 0, 0);
            }
            else
            {
                screenShot = new Texture2D((int)w, Screen.height, TextureFormat.RGB24, false);
                screenShot.ReadPixels(new Rect(0.5f * (Screen.width - w), 0, w, Screen.height), 0, 0);
            }
        }
        else
        {
            // On a narrower or equal screen the card spans the full width: 720x1280 on a 1080x1920
            // screen gives h = 1920, the whole screen. Travel forces h to the screen width to get
            // a centered square.
            float h = size.y * Screen.width / size.x; 
            if (type == Type.Travel)
            {
                h = Screen.width;
            }

            screenShot = new Texture2D(Screen.width, (int)h, TextureFormat.RGB24, false);
            screenShot.ReadPixels(new Rect(0, 0.5f * (Screen.height - h), Screen.width, h), 0, 0);
        }

        // Apply uploads the read pixels; after this the camera is detached from rt and rt is
        // destroyed before encoding.
        screenShot.Apply();
        yield return null;

        _camera.enabled = false;
        _canvas.enabled = false;
        _camera.targetTexture = null;
        RenderTexture.active = null;
        Destroy(rt);

        // Any earlier screenshot is deleted before the new PNG is written to the same path.
        var path = Application.persistentDataPath + "/ScreenShot.png";
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        yield return null;

        var bytes = screenShot.EncodeToPNG();
        File.WriteAllBytes(path, bytes);

        yield return null;
        StartCoroutine(_WaitScreenShot(type, path));
    }

    private IEnumerator _WaitScreenShot(Type type, string path)
    {
        float timer = 0;
        // Polls for the file, adding Time.deltaTime after each wait and giving up once about 5
        // seconds have accumulated; the share call and the tracking event fire only if the file
        // exists.
        while (!File.Exists(path))
        {
            yield return new WaitForSeconds(Time.deltaTime);
            timer = timer + Time.deltaTime;
            if (timer >= 5)
            {
                break;
            }
            yield return null;
        }

        timer = 0;
        if (File.Exists(path))
        {
            NativeShare.Share(path, string.Empty, string.Empty, true, "catcondonativeshare.test");
            TrackUtil.CustomEvent("share_group", _dlogExt, string.Empty, string.Empty);
        }
    }
}
