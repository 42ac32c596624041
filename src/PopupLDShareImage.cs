/*
 * Builds one of three share cards (home, album or unlock) and then calls MoveInScreen. Each card
 * has a regular variant and a large-screen variant. Awake sets isIpad when the screen diagonal is
 * at least 7 inches. Every Show method first hides the card remembered in _currentImage, activates
 * the chosen card, and remembers it so that the next call can hide it. The album and unlock cards
 * also get the cat sprite and name for the given id and a random slogan.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PopupLDShareImage : Popup
{
    /// <summary>
    /// Fields without the _I suffix are used when isIpad is false and the _I fields when it is
    /// true; the set for whichever branch runs must be assigned, or its first access throws.
    /// </summary>
    public Image HomeImage;
    public Image HomeImage_I;
    public Image AblumImage;
    public Image AblumCat;
    public Text AblumName;
    public Text AblumShareText;
    public Image AblumImage_I;
    public Image AblumCat_I;
    public Text AblumName_I;
    public Text AblumShareText_I;
    public Image UnlockImage;
    public Image UnlockCat;
    public Text UnlockName;
    public Text UnlockShareText;
    public Image UnlockImage_I;
    public Image UnlockCat_I;
    public Text UnlockName_I;
    public Text UnlockShareText_I;

    /// <summary>
    /// The declared size 12 must match the initializer count or compilation fails; pickers use
    /// Length, so indices follow the array.
    /// </summary>
    static string[] shareTextStr = new string[12] { "一起来撸猫吧", "这些毛茸茸的小家伙，简直萌化了我的心", "来这里邂逅你的猫", "做我的铲屎官，享受每分每秒~", "我可以做你的猫咪吗？", "就差你的爪印啦，快来在线云撸猫！", "当猫咪填满公寓，会产生什么样的萌反应呢？", "喵呜~我就是来卖萌的", "不吸猫的人生还有什么意义！", "喂，别看了，就是你，还不快来给本喵铲屎。", "还有更多种类的小祖宗们任你吸。", "制霸吸猫圈不是梦。" };

    private Image _currentImage;
    private bool isIpad;

    private void Awake()
    {

        // Diagonal in pixels over dpi: 1080 by 1920 at 400 dpi gives about 5.5 inches, so the
        // regular cards are used; a dpi of 0 makes the result infinite, which counts as large.
        var screenSizeInInch = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi;
        if (screenSizeInInch >= 7)
        {
            isIpad = true;
        }
        else
        {
            isIpad = false;
        }

    }
    private void HideCurrentImage()
    {
        // It is null on the first call, so nothing is hidden then.
        if (_currentImage != null)
        {
            _currentImage.gameObject.SetActive(false);            
        }
    }
    public void ShowShareImageHome()
    {
        HideCurrentImage();
        if (isIpad == false)
        {
            HomeImage.gameObject.SetActive(true);
            _currentImage = HomeImage;
        }
        else
        {
            HomeImage_I.gameObject.SetActive(true);
            _currentImage = HomeImage_I;
        }
        MoveInScreen();
    }

    public void ShowShareImageAblum(int id)
    {
      
        HideCurrentImage();
        if (isIpad == false)
        {
            AblumImage.gameObject.SetActive(true);
            _currentImage = AblumImage;
            AblumCat.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(id);
            // The active scene's build index is passed to Name along with the id.
            AblumName.text = Singleton<CatManager>.Instance.Name(id, SceneManager.GetActiveScene().buildIndex);
            // Integer Random.Range excludes its upper bound, so the index is 0 through 11.
            int sloganIndex = UnityEngine.Random.Range(0, shareTextStr.Length);
            AblumShareText.text = shareTextStr[sloganIndex];
        }
        else
        {
            AblumImage_I.gameObject.SetActive(true);
            _currentImage = AblumImage_I;
            AblumCat_I.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(id);
            AblumName_I.text = Singleton<CatManager>.Instance.Name(id, SceneManager.GetActiveScene().buildIndex);
            int sloganIndex = UnityEngine.Random.Range(0, shareTextStr.Length);
            AblumShareText_I.text = shareTextStr[sloganIndex];
        }
        MoveInScreen();
    }

    public void ShowSHareImageUnlock(int id)
    {       
        // Follows the same flow as the album card, filling the unlock card's sprite, name and
        // slogan.
        HideCurrentImage();
        if (isIpad == false)
        {
            UnlockImage.gameObject.SetActive(true);
            _currentImage = UnlockImage;
            UnlockCat.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(id);
            UnlockName.text = Singleton<CatManager>.Instance.Name(id, SceneManager.GetActiveScene().buildIndex);
            int sloganIndex = UnityEngine.Random.Range(0, shareTextStr.Length);
            UnlockShareText.text = shareTextStr[sloganIndex];
        }
        else
        {
            UnlockImage_I.gameObject.SetActive(true);
            _currentImage = UnlockImage_I;
            UnlockCat_I.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(id);
            UnlockName_I.text = Singleton<CatManager>.Instance.Name(id, SceneManager.GetActiveScene().buildIndex);
            int sloganIndex = UnityEngine.Random.Range(0, shareTextStr.Length);
            UnlockShareText_I.text = shareTextStr[sloganIndex];
        }
        MoveInScreen();
    }

}
