/*
 * Popup listing every medal. On Start it builds one MedalItem per entry in
 * HAchievementManager.allData and subscribes to state updates. Each Show or update refreshes the
 * header (level, money, worn title and its medal image) and then every item's wear state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HPopupMedal : HPopup
{
    public const string NAME = "PopupMedal";

    [SerializeField]
    private GameObject _medalItem;
    [SerializeField]
    private Text _achievementTxt;
    [SerializeField]
    private Text _introductTxt;
    [SerializeField]
    private GameObject _itemContain;
    [SerializeField]
    private Image _medalImg;

    [SerializeField]
    private GameObject ButtonClose;

    List<MedalItem> items = new List<MedalItem>();

    private void Start()
    {
        // Stays subscribed for the popup's lifetime, so updates refresh it even while it is off
        // screen.
        Singleton<HAchievementManager>.Instance.onStateUpdated += _UpdataContent;

        EventTriggerListener.Get(ButtonClose).onClick += _OnClickButtonClose;
        _Init();
    }

    public override void Show(object data)
    {
        MoveInScreen();
        _UpdataContent();
    }
    private void _OnClickButtonClose(GameObject go)
    {
        MoveOutScreen();
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
    }

    private void _Init()
    {
        var medalDatas = Singleton<HAchievementManager>.Instance.allData;
        var count = medalDatas.Length;
        for (var i = 0; i < count; i++)
        {
            // Items are created once, in allData order; a Show that runs before Start finds the
            // list empty and refreshes only the header.
            var item = Instantiate(_medalItem, _itemContain.transform);
            var medal = item.GetComponent<MedalItem>();
            medal.upDataItem(medalDatas[i]);
            items.Add(medal);
        }
    }

    private void _UpdataContent()
    {
        // Money above 10000 is shortened with ToUnitString; smaller amounts print as they are.
        if (PlayerPrefsManager.Money >10000)
            _introductTxt.text = "等级:" + PlayerPrefsManager.Level + "   财富:" + SystemTools.ToUnitString(PlayerPrefsManager.Money);
        else
            _introductTxt.text = "等级:" + PlayerPrefsManager.Level + "   财富:" + PlayerPrefsManager.Money;
        var data = Singleton<HAchievementManager>.Instance.GetTitleAchivement();
        if (data != null)
        {
            _achievementTxt.text = data.titleName;
            _medalImg.sprite = AllOtherSprite.Instance.GetAchievementSprite(data.medalImg);
            _medalImg.SetNativeSize();
        }
        else
        {
            // With no worn title, a localized default title and the cat_practice medal image are
            // shown instead.
            _achievementTxt.text = HLocalizationManager.Localize("title_cat_practice");
            _medalImg.sprite = AllOtherSprite.Instance.GetAchievementSprite("cat_practice");
            _medalImg.SetNativeSize();
        }
        var count = items.Count;
        for (var i = 0; i < count; i++)
        {
            items[i].updataState();
        }
    }
}
