/*
 * Drives the popup for the current travel, reading everything from HTravelManager's shared state.
 * _UpdateContent picks a view from the remaining time and storyId. While travelling it shows a
 * ticking countdown. A positive storyId gives a story whose talk lines OnClickPanel and
 * _UpdateTalk step through, a negative one gives an ending with an aside and reward, and zero asks
 * the manager to trigger a story. Update refreshes the countdown once per second and re-runs
 * _UpdateContent when time runs out, and Start also hooks it to state updates. The heart reward is
 * claimed from the home or close button, after which a plant seed may be granted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.UI.Utility;

public class HPopupTravel : HPopup
{
    public const string NAME = "PopupTravel";

    [SerializeField]
    private GameObject _conAvatar;
    [SerializeField]
    private GameObject _conVisitor;

    [SerializeField]
    private Image _imgName;
    [SerializeField]
    private Image _imgPhoto;
    [SerializeField]
    private Text _txtProgress;
    [SerializeField]
    private Slider _slider;

    [SerializeField]
    private Image _imgAvatar;
    [SerializeField]
    private Image[] _imgAvatarOrnaments = new Image[0];

    [SerializeField]
    private Image _imgVisitor;
    [SerializeField]
    private Image _imgVisitorShadow;
    [SerializeField]
    private GameObject _conAvatarBubble;
    /// <summary>
    /// Each bubble text array, this one and _txtVisitorBubble, is written at indexes 0 and 1 with
    /// the same line, so it needs at least two elements.
    /// </summary>
    [SerializeField]
    private Text[] _txtAvatarBubble;
    [SerializeField]
    private GameObject _conGrassWithoutVisitor;

    [SerializeField]
    private GameObject _conVisitorBubble;
    [SerializeField]
    private Text[] _txtVisitorBubble;
    [SerializeField]
    private GameObject _conGrassWithVisitor;

    [SerializeField]
    private Text _txtContent;
    [SerializeField]
    private Text _txtCountdown;
    [SerializeField]
    private Slider _sliderCountdown;
    [SerializeField]
    private GameObject _btnHome;
    [SerializeField]
    private GameObject _btnShare;
    [SerializeField]
    private GameObject _conReward;
    [SerializeField]
    private Text _txtReward;
    [SerializeField]
    private GameObject _btnVideo;
    [SerializeField]
    private Text _txtVideo;
    [SerializeField]
    RectTransform _transBG;
    [SerializeField]
    private GameObject _btnContinue;
    [SerializeField]
    private Image _imgNewStory;

    /// <summary>
    /// Accumulated frame time; Update spends it one second at a time.
    /// </summary>
    private float _time;
    /// <summary>
    /// True once the remaining time has reached zero; it stops the per-second countdown and gates
    /// reward claiming in OnClickBtnClose.
    /// </summary>
    private bool _isTravelComplete;
    /// <summary>
    /// Talk lines of the current story; null outside the story view, which makes OnClickPanel do
    /// nothing.
    /// </summary>
    private HStoryData[] _talks;
    private int _talkIndex;
    /// <summary>
    /// Copied from the state in _UpdateContent so sharing and the plant check still have them after
    /// the popup closes.
    /// </summary>
    private int _catId;
    private int _travelId;

    void Start()
    {
        // Subscribes for the popup's lifetime and refreshes once immediately; the handler itself
        // ignores updates while hidden.
        Singleton<HTravelManager>.Instance.onStateUpdated += Instance_onStateUpdated;
        Instance_onStateUpdated();
    }

    void Instance_onStateUpdated()
    {
        // Refreshes only while shown and while a travel is set, meaning travelId is above zero.
        if (IsShow && Singleton<HTravelManager>.Instance.states.travelId > 0)
        {
            _UpdateContent();
        }
    }

    public override void Show(object data)
    {
        // Clears any previous story progress before redrawing.
        _talkIndex = 0;
        _talks = null;
        MoveInScreen();
        _UpdateContent();
    }

    private void _UpdateContent()
    {
        HTravelState state = Singleton<HTravelManager>.Instance.states;
        var travelData = Singleton<HTravelManager>.Instance.GetTravelData(state.travelId);

        int complete = Singleton<HTravelManager>.Instance.GetCompleteTravelStoryCount(travelData.id);
        int total = Singleton<HTravelManager>.Instance.GetTravelStory(travelData.id).Count;
        _txtProgress.text = HLocalizationManager.Localize("travel_main_progress", complete, total);
        // Fraction of finished stories, e.g. 3 of 12 gives 0.25.
        _slider.value = (float)complete / (float)total;

        _imgPhoto.sprite = AllOtherSprite.Instance.GetTravelSprite(travelData.photo);
        _imgName.sprite = AllOtherSprite.Instance.GetTravelSprite(travelData.imgName);
        _imgName.SetNativeSize();

        _catId = state.catId;
        _travelId = state.travelId;
        // Remaining time = start + duration - now - video buff. For example, time 1000, duration
        // 600, now 1300 and buff 120 give 180, and the countdown slider shows 180/600 = 0.3. At
        // zero or below the travel counts as complete.
        int timeNow = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
        int duration = Singleton<HTravelManager>.Instance.GetTravelDuration();
        int leftTime = state.time + duration - timeNow - state.videoBuff;
        if (leftTime <= 0)
        {
            _btnVideo.SetActive(false);
            _txtVideo.enabled = false;
            // Complete views never show the video button, so the background uses the shorter
            // height.
            _transBG.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1314f);
            _isTravelComplete = true;
            // A positive storyId means a story was assigned. The scene starts with the new-story
            // badge and the continue button, and the talk lines are read on panel clicks.
            if (state.storyId > 0)
            {
                _conGrassWithoutVisitor.SetActive(true);
                _conGrassWithVisitor.SetActive(false);
                _txtCountdown.enabled = false;
                _sliderCountdown.gameObject.SetActive(false);
                _btnHome.SetActive(false);
                _btnShare.SetActive(false);
                _conReward.SetActive(false);
                _txtContent.enabled = false;
                _imgNewStory.enabled = true;
                _conAvatarBubble.SetActive(false);
                _conVisitorBubble.SetActive(false);
                _btnContinue.SetActive(true);

                _talkIndex = -1;
                _talks = Singleton<HTravelManager>.Instance.GetStoryTalk(state.storyId);
                // The first line's talker icon picks the opening figure: "blank" shows the cat
                // avatar, and any other icon shows that visitor. This needs at least one talk
                // line.
                if (_talks[0].talkerIcon == "blank")
                {
                    _conAvatar.SetActive(true);
                    _conVisitor.SetActive(false);
                    _imgAvatar.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(_catId);
                }
                else
                {
                    _conAvatar.SetActive(false);
                    _conVisitor.SetActive(true);
                    _imgVisitor.sprite = AllOtherSprite.Instance.GetTravelSprite(_talks[0].talkerIcon);
                }
            }
            else if (state.storyId < 0)
            {
                // A negative storyId means this travel ended without a story: the cat is shown
                // with an aside text, the reward and the home button.
                _conAvatar.SetActive(true);
                _conAvatarBubble.SetActive(false);
                _conGrassWithoutVisitor.SetActive(true);
                _conGrassWithVisitor.SetActive(false);
                _conVisitor.SetActive(false);
                _UpdateCatPhoto(state.catId);
                _txtCountdown.enabled = false;
                _sliderCountdown.gameObject.SetActive(false);
                _btnHome.SetActive(true);
                _btnShare.SetActive(false);
                _conReward.SetActive(true);
                _btnContinue.SetActive(false);
                string aside = Singleton<HTravelManager>.Instance.GetRandomAside(state.travelId);
                // Falls back to a generic completion line naming the travel when the manager
                // returns no aside.
                if (string.IsNullOrEmpty(aside))
                {
                    aside = HLocalizationManager.Localize("travel_complete_story", travelData.name);
                }
                _txtContent.text = aside;
                _txtContent.enabled = true;
                _imgNewStory.enabled = false;
                _txtReward.text = Singleton<HTravelManager>.Instance.CalcStoryReward().ToString();
            }
            else
            {
                // storyId of zero: the view is left as it is and the manager is asked to trigger a
                // story.
                Singleton<HTravelManager>.Instance.TrggerStory();
            }
        }
        else
        {
            // Still travelling: clearing the flag lets Update resume the per-second countdown.
            _isTravelComplete = false;
            _conAvatar.SetActive(true);
            _conGrassWithoutVisitor.SetActive(true);
            _conGrassWithVisitor.SetActive(false);
            _conAvatarBubble.SetActive(false);
            _conVisitor.SetActive(false);
            _UpdateCatPhoto(state.catId);
            _txtContent.text = HLocalizationManager.Localize("travel_in_travel");
            _txtContent.enabled = true;
            _imgNewStory.enabled = false;
            _txtCountdown.text = SystemTools.TimeStringNoHour(leftTime);
            _sliderCountdown.value = (float)leftTime / (float)duration;
            _txtCountdown.enabled = true;
            _sliderCountdown.gameObject.SetActive(true);
            _btnHome.SetActive(false);
            _btnShare.SetActive(false);
            _conReward.SetActive(false);
            _btnContinue.SetActive(false);
            // int.MaxValue in states.video hides the video option. Below that the button shows,
            // and its label key ends in 0 when video is below 1 and in 1 otherwise. The background
            // also grows to 1464 to fit it, and an ad display event is logged.
            if (Singleton<HTravelManager>.Instance.states.video < int.MaxValue)
            {
                _btnVideo.SetActive(true);
                _txtVideo.enabled = true;
                _txtVideo.text = HLocalizationManager.Localize("travel_video_countdown_" + (Singleton<HTravelManager>.Instance.states.video < 1 ? 0 : 1));
                _transBG.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1464f);
                TrackUtil.CustomEvent("AD_display", (int)AdSource.TravelFast + "", string.Empty, string.Empty);
            }
            else
            {
                _btnVideo.SetActive(false);
                _txtVideo.enabled = false;
                _transBG.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1314f);
            }
        }
    }

    private void _UpdateTalk(int v)
    {
        _talkIndex = v;

        if (_talkIndex == 0)
        {
            HTravelState state = Singleton<HTravelManager>.Instance.states;
            _conAvatar.SetActive(true);
            _conVisitor.SetActive(true);
            _conGrassWithoutVisitor.SetActive(false);
            _conGrassWithVisitor.SetActive(true);
            _UpdateCatPhoto(state.catId);
            _txtCountdown.enabled = false;
            _sliderCountdown.gameObject.SetActive(false);
            _conReward.SetActive(false);
        }

        HStoryData data = _talks[_talkIndex];
        // talkerType 1 puts the line in the cat's bubble, 2 in the visitor's bubble, and any other
        // value shows it as narration in _txtContent. In all three cases the visitor sprite
        // follows the line's icon.
        if (data.talkerType == 1)
        {
            _conAvatarBubble.SetActive(true);
            _txtAvatarBubble[0].text = data.talkerSpeak;
            _txtAvatarBubble[1].text = data.talkerSpeak;
            _conVisitorBubble.SetActive(false);
            _imgVisitor.sprite = AllOtherSprite.Instance.GetTravelSprite(data.talkerIcon);
            _txtContent.enabled = false;
            _imgNewStory.enabled = false;
        }
        else if (data.talkerType == 2)
        {
            _conAvatarBubble.SetActive(false);
            _conVisitorBubble.SetActive(true);
            _txtVisitorBubble[0].text = data.talkerSpeak;
            _txtVisitorBubble[1].text = data.talkerSpeak;
            _imgVisitor.sprite = AllOtherSprite.Instance.GetTravelSprite(data.talkerIcon);
            _txtContent.enabled = false;
            _imgNewStory.enabled = false;
        }
        else
        {
            _conAvatarBubble.SetActive(false);
            _conVisitorBubble.SetActive(false);
            _imgVisitor.sprite = AllOtherSprite.Instance.GetTravelSprite(data.talkerIcon);
            _txtContent.enabled = true;
            _txtContent.text = data.talkerSpeak;
            _imgNewStory.enabled = false;
        }

        // A "blank" icon has no visitor to draw, so its shadow is hidden too.
        if (data.talkerIcon == "blank")
        {
            _imgVisitorShadow.enabled = false;
        }
        else
        {
            _imgVisitorShadow.enabled = true;
        }

        // The last line ends the story: continue is hidden, and the reward, the home button and,
        // if sharing is switched on, the share button appear.
        if (_talkIndex >= _talks.Length - 1)
        {
            _btnContinue.SetActive(false);
            _conReward.SetActive(true);
            _btnHome.SetActive(true);
            _btnShare.SetActive(Singleton<HSwitchManager>.Instance.isShareEnable);
            _txtReward.text = Singleton<HTravelManager>.Instance.CalcStoryReward().ToString();
        }
        else
        {
            _btnContinue.SetActive(true);
            _btnHome.SetActive(false);
            _btnShare.SetActive(false);
        }
    }

    /// <summary>
    /// Advances one line while any remain. Clicks after the last line, or while no story is loaded,
    /// are ignored.
    /// </summary>
    public void OnClickPanel()
    {
        if (_talks != null && _talkIndex < _talks.Length - 1)
        {
            _UpdateTalk(_talkIndex + 1);
        }
    }

    /// <summary>
    /// Shows the cat sprite and then its ornaments. Every slot is hidden first, so slots left over
    /// from a previous cat with more ornaments do not linger.
    /// </summary>
    private void _UpdateCatPhoto(int catId)
    {
        _imgAvatar.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(catId);

        List<int> ornaments = Singleton<OrnamentManager>.Instance.GetCatOrnament(catId);
        for (int i = 0; i < _imgAvatarOrnaments.Length; ++i)
        {
            _imgAvatarOrnaments[i].enabled = false;
        }
        if (ornaments != null)
        {
            // Fills only as many slots as both the ornament list and the image array allow; other
            // slots stay hidden.
            for (int i = 0; i < Mathf.Min(ornaments.Count, _imgAvatarOrnaments.Length); ++i)
            {
                OrnamentData ornament = Singleton<OrnamentManager>.Instance.GetOrnament(ornaments[i]);
                _UpdateOrnamentItem(ornament, _imgAvatarOrnaments[i]);
            }
        }
    }

    /// <summary>
    /// Unowned ornaments stay hidden. For owned ones, a positive pos moves the image to the first
    /// sibling, drawn behind the others, and any other value moves it to the last sibling, drawn in
    /// front.
    /// </summary>
    private void _UpdateOrnamentItem(OrnamentData data, Image imgCatOrnament)
    {
        if (Singleton<OrnamentManager>.Instance.IsOwned(data.id))
        {
            imgCatOrnament.sprite = SingletonMono<AllCatSprite>.Instance.GetOrnamentPhotoSprite(data.photo);
            if (data.pos > 0)
            {
                imgCatOrnament.transform.SetAsFirstSibling();
            }
            else
            {
                imgCatOrnament.transform.SetAsLastSibling();
            }
            imgCatOrnament.enabled = true;
        }
        else
        {
            imgCatOrnament.enabled = false;
        }
    }

    void Update()
    {
        if (!IsShow)
        {
            return;
        }

        // A complete travel has nothing to count down; further changes arrive through Show or
        // onStateUpdated.
        if (_isTravelComplete) return;

        // Subtracting 1 instead of zeroing keeps the remainder, e.g. 1.02 leaves 0.02, so ticks
        // stay one second apart on average.
        _time += Time.deltaTime;
        if (_time < 1f) return;
        _time -= 1f;

        HTravelState state = Singleton<HTravelManager>.Instance.states;
        var travelData = Singleton<HTravelManager>.Instance.GetTravelData(state.travelId);
        int timeNow = DateTimeUtil.FromDateTime(Singleton<UnbiasedTime>.Instance.Now());
        int duration = Singleton<HTravelManager>.Instance.GetTravelDuration();
        int leftTime = state.time + duration - timeNow - state.videoBuff;
        // Time is up: redraw with a complete view, which sets _isTravelComplete and stops these
        // ticks.
        if (leftTime <= 0)
        {
            _UpdateContent();
        }
        else
        {
            _txtCountdown.text = SystemTools.TimeStringNoHour(leftTime);
            _sliderCountdown.value = (float)leftTime / (float)duration;
        }
    }

    /// <summary>
    /// Claims the reward without checks; the home button is shown only by the no-story ending and
    /// the last talk line.
    /// </summary>
    public void OnClickBtnHome()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
        // The returned heart total sets how many particles fly to the home screen's heart counter.
        int totalHeart = Singleton<HTravelManager>.Instance.ReceiveStoryReward();
        _FlyReward(totalHeart);
        _CheckShowPlantReward();
        TrackUtil.CustomEvent("travel", "go_home", string.Empty, string.Empty);
    }

    public void OnClickBtnShare()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        // Shares with type Travel, the cat id, a fixed "32" argument and a per-travel key.
        HCanvasShare.Show(HCanvasShare.Type.Travel, _catId, "32", "travel_share_" + _travelId, null);
    }

    public void OnClickBtnClose()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
        MoveOutScreen();
        // Closing during the countdown only hides the popup.
        if (!_isTravelComplete) return;

        HTravelState state = Singleton<HTravelManager>.Instance.states;
        // The reward is claimed on close only when it is on screen: in the no-story ending, or
        // once a story has been read to its last line. Closing mid-story claims nothing, and
        // reopening restarts the story from its first click.
        if (state.storyId < 0 || (state.storyId > 0 && _talks != null && _talkIndex >= _talks.Length - 1))
        {
            int totalHeart = Singleton<HTravelManager>.Instance.ReceiveStoryReward();
            _FlyReward(totalHeart);
            _CheckShowPlantReward();
        }
    }

    private void _CheckShowPlantReward()
    {
        // Grants a travel's plant seed once, and only when the whole travel is completed, it names
        // a plant above zero, and that plant does not already exist.
        if (Singleton<HTravelManager>.Instance.IsCompleted(_travelId))
        {
            HTravelData travelData = Singleton<HTravelManager>.Instance.GetTravelData(_travelId);
            if (travelData.plant > 0 && !Singleton<HPlantManager>.Instance.IsExistPlant(travelData.plant))
            {
                Singleton<HPlantManager>.Instance.ReceivePlantSeed(travelData.plant);
                SingletonMono<PopupManager>.Instance.ShowHPopup("PopupTravelPlantReward", travelData);
                TrackUtil.CustomEvent("plant", "receive_seed", travelData.plant + "", "travel");
            }
        }
    }

    private void _FlyReward(int heart)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.CatEarnMoney);
        int numParticles = FlyUtility.GetNumParticles(heart);
        var heartSprite = AllOtherSprite.Instance.GetOtherSprite("icon_heart_big");
        Vector3 src = _txtReward.rectTransform.position;
        Vector3 dest = HApartmentHomeUI.instance.heartPosition;
        // Particles start at the reward text and end at the heart icon. The first FlyData's last
        // value is numParticles * 3 but at least 50, e.g. 10 particles give 50 and 30 give 90.
        FlyUtility.Apply(SingletonMono<PopupManager>.Instance.canvas, heartSprite, 1000f, numParticles, new FlyData(0.5f, src, Mathf.Max(numParticles * 3f, 50f)), new FlyData(0.5f, dest, 0f), null, true);
    }
	public void OnClickBtnVideo()
	{
		// The first callback calls IncreaseVideoBuff. Because the remaining time subtracts
		// state.videoBuff, a larger buff shortens the countdown computed in _UpdateContent and
		// Update.
		PrironorAdController.GetInstance().CheckAndShowVideoAd(AdPosition.vCity_1, () => 
		{
			Singleton<HTravelManager>.Instance.IncreaseVideoBuff();
		}, null, 0, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
	}
}
