/*
 * Switches the cat scene between three top-level modes, each with an optional sub-scene, and
 * reports how long the player stays in each. The Goto methods first close the current stay with
 * TrackStayDuration and then call ChangeMode. ChangeMode logs the sub-scene stay, stores the new
 * mode, runs the per-mode refresh and events, applies the matching ModeGroup entries and raises
 * onModeChanged. Start picks the first mode from tutorial progress and only afterwards seeds both
 * stay timers, so nothing is reported for the startup change.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class HCatSceneManager : SingletonMono<HCatSceneManager>
{
    public enum Mode
    {
        Default,
        Apartment,
        Business
    }

    public enum ApartmentSceneType
    {
        Default,
        Garden,
        GardenExtend,
        Study
    }

    public enum BusinessSceneType
    {
        Default,
        CatBringUp,
        Shop
    }

    /// <summary>
    /// Serialized per-mode layout: the transforms to show or hide by depth and the behaviours to
    /// enable or disable while its mode is current.
    /// </summary>
    [Serializable]
    public class ModeGroup
    {
        public Mode mode;
        public Transform[] activeTrans;
        public Transform[] inactiveTrans;
        public Behaviour[] enableBehaviours;
        public Behaviour[] disableBehaviours;
    }
    
    /// <summary>
    /// Every element whose mode equals the current mode is applied on each change, and elements for
    /// other modes are left as they are. An object that must disappear in a mode therefore has to
    /// be listed in that mode's inactiveTrans.
    /// </summary>
    [SerializeField] private ModeGroup[] _modeGroups;

    private Mode _mode;
    /// <summary>
    /// Kept across mode changes, because ChangeMode writes it only when entering Apartment;
    /// GotoApartment relies on this to reopen the last sub-scene.
    /// </summary>
    private ApartmentSceneType _apartmentSceneType; // for Apartment mode
    private BusinessSceneType _businessSceneType; // for Bussiness mode
    
    public Mode mode
    {
        get { return _mode; }
    }

    public ApartmentSceneType apartmentSceneType
    {
        get { return _apartmentSceneType; }
    }

    public BusinessSceneType businessSceneType
    {
        get { return _businessSceneType; }
    }

    // for stay duration track
    private float _trackTime;
    /// <summary>
    /// _trackTime measures the stay per top-level mode and _trackDetailTime the stay per mode plus
    /// sub-scene. Both stay 0 until Start finishes, and 0 turns reporting off.
    /// </summary>
    private float _trackDetailTime;

    public event Action onModeChanged;
    
    private void Start()
    {
        // On route 1 with the Board tutorial unfinished, the scene starts in Apartment mode and
        // runs the Apartment tutorial step if that part is incomplete. In every other case it
        // starts on the board and offers tutorial popup 1 once the protocol is agreed and Board is
        // unfinished.
        if(Singleton<HSpecialTutorialManager>.Instance.route==1
            && !Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Board))
        {   
            if(!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Apartment))
            {
                Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.Apartment);
            }
            ChangeMode(Mode.Apartment);
        }
        else
        {
            ChangeMode(Mode.Default);
            if(PopupStartGame.IsProtocolAgreed()
                && !Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Board))
            {   
                PopupManager.Instance.ShowPopupTutorial(1);
            }
        }
        // Seeded after ChangeMode, so the startup call to TrackDetailStayDuration still sees 0 and
        // reports nothing.
        _trackTime = Time.realtimeSinceStartup;
        _trackDetailTime = Time.realtimeSinceStartup;
    }

    public void GotoBoard()
    {
        //引导限制章节
        if (Singleton<HSpecialTutorialManager>.Instance.route == 1 && Singleton<HApartmentManager>.Instance.furnituresState.Count < 2)
        {   
            // On route 1 the board stays locked until furnituresState holds at least two entries;
            // the tip is shown and the mode is left unchanged.
            PopupFloatingTips.ShowTips(HLocalizationManager.Localize("tutorial_board_unlock_tip"), 0f);
            return;
        }
       
        if(Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Board))
        {   
            PopupSpecialTutorial.Instance.Close();
            TrackUtil.CustomEvent("tutorial"+Singleton<HSpecialTutorialManager>.Instance.route, "goto_board", string.Empty, string.Empty);
        }
        
        // Reported before ChangeMode, so the duration is labelled with the mode being left.
        TrackStayDuration();
        MusicManager.Instance.PlaySound(SoundName.Buttons);
        ChangeMode(Mode.Default);
        TrackUtil.CustomEvent("cat_scene", "goto_board", string.Empty, string.Empty);
        if(!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Board))
        {   
            PopupManager.Instance.ShowPopupTutorial(1);
        }

    }

    public void GotoApartment()
    {
        TrackStayDuration();
        MusicManager.Instance.PlaySound(SoundName.Buttons);
        // Passing the stored sub-scene returns the player to the apartment room last used instead
        // of Default.
        ChangeMode(Mode.Apartment, _apartmentSceneType);
        if(Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Apartment))
        {
            TrackUtil.CustomEvent("tutorial"+Singleton<HSpecialTutorialManager>.Instance.route, "goto_apartment", string.Empty, string.Empty);
        }
        TrackUtil.CustomEvent("cat_scene", "goto_apartment", string.Empty, string.Empty);
    }

    public void GotoBusiness(BusinessSceneType type)
    {
        // Changing sub-scene while already in Business skips TrackStayDuration and the button
        // sound, so the Business stay keeps adding up as one entry. ChangeMode still logs the
        // detail stay for the sub-scene being left, and the apartment argument is ignored in
        // Business mode.
        if (_mode == Mode.Business)
        {
            ChangeMode(Mode.Business, ApartmentSceneType.Default, type);
        }
        else
        {
            TrackStayDuration();
            MusicManager.Instance.PlaySound(SoundName.Buttons);
            ChangeMode(Mode.Business, ApartmentSceneType.Default, type);
        }
    }

    public void TrackStayDuration()
    {
        // Example: entering Apartment at 10 s and leaving at 70 s sends evn_duration with param
        // Apartment and value 60, then restarts the timer at 70.
        if (_trackTime > 0)
        {
            TrackUtil.CustomEvent("evn_duration", _mode.ToString(), (Time.realtimeSinceStartup - _trackTime).ToString(), string.Empty);
            _trackTime = Time.realtimeSinceStartup;
        }
    }
 
    public void TrackDetailStayDuration()
    {
        if (_trackDetailTime > 0)
        {
            // The label joins mode and sub-scene, for example Apartment_Garden or Business_Shop;
            // Default mode has no sub-scene and uses the mode name alone.
            switch (_mode)
            {
                case Mode.Default:
                    TrackUtil.CustomEvent("evn_duration_detail", _mode.ToString(), (Time.realtimeSinceStartup - _trackDetailTime).ToString(), string.Empty);
                    break;
                case Mode.Apartment:
                    TrackUtil.CustomEvent("evn_duration_detail", _mode.ToString() + "_" + _apartmentSceneType.ToString(), (Time.realtimeSinceStartup - _trackDetailTime).ToString(), string.Empty);
                    break;
                case Mode.Business:
                    TrackUtil.CustomEvent("evn_duration_detail", _mode.ToString() + "_" + _businessSceneType.ToString(), (Time.realtimeSinceStartup - _trackDetailTime).ToString(), string.Empty);
                    break;
            }
            _trackDetailTime = Time.realtimeSinceStartup;
        }
    }
    
    public void ChangeMode(Mode mode, ApartmentSceneType asType = ApartmentSceneType.Default, BusinessSceneType bsType = BusinessSceneType.Default)
    {
        // Called before _mode and the scene types change, so the detail entry is labelled with
        // the mode and sub-scene just left.
        TrackDetailStayDuration();
        _mode = mode;
        switch (_mode)
        {
            // Board mode reloads guild messages and refreshes the guild menu on every entry, the
            // startup call included.
            case Mode.Default:
                Singleton<GuildManager>.Instance.GetMessages();
                GuildUIMenuRoot.Instance.Refresh();
                break;
            case Mode.Apartment:
                // Written only here, so leaving for another mode keeps the last apartment
                // sub-scene.
                _apartmentSceneType = asType;
                if (_apartmentSceneType == ApartmentSceneType.Garden)
                {
                    TrackUtil.CustomEvent("cat_scene", "goto_yard", string.Empty, string.Empty);
                }

                break;
            case Mode.Business:
                _businessSceneType = bsType;
                // Only the Default and Shop sub-scenes send a cat_scene event; CatBringUp sends
                // none.
                if (bsType == BusinessSceneType.Default)
                {
                    TrackUtil.CustomEvent("cat_scene", "goto_garden", string.Empty, string.Empty);
                } else if (bsType == BusinessSceneType.Shop)
                {
                    TrackUtil.CustomEvent("cat_scene", "goto_flowershop", string.Empty, string.Empty);
                }

                break;
            default:
                break;
        }
        // The layout is applied before listeners run, so onModeChanged handlers see the new
        // objects already in place.
        _UpdateContent();
        if (onModeChanged != null)
        {
            onModeChanged();
        }
    }

    /// <summary>
    /// Shows an object by setting its local z to 0 and hides it by pushing local z to -1000,
    /// keeping x and y. GameObjects stay active, and behaviours are switched only through enabled.
    /// </summary>
    private void _UpdateContent()
    {
        for (int i = 0; i < _modeGroups.Length; i++)
        {
            if (_mode == _modeGroups[i].mode)
            {
                Array.ForEach(_modeGroups[i].activeTrans, it =>
                {
                    Vector3 position = it.localPosition;
                    position.z = 0f;
                    it.localPosition = position;
                });
                Array.ForEach(_modeGroups[i].inactiveTrans, it =>
                {
                    Vector3 position = it.localPosition;
                    position.z = -1000;
                    it.localPosition = position;
                });
                Array.ForEach(_modeGroups[i].enableBehaviours, it =>
                {
                    it.enabled = true;
                });
                Array.ForEach(_modeGroups[i].disableBehaviours, it =>
                {
                    it.enabled = false;
                });
            }
        }
    }
}
