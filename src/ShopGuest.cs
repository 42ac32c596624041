/*
 * Drives one shop customer on a UI canvas as a per-tick state machine: an outside caller runs
 * OnTick, which fades the Spine graphic toward a target alpha and then steps the current state.
 * After Init binds the scene anchors, a guest walks from the birth point to the door, waits there
 * until its requirement state becomes InBuying, walks to a random point in an idle area, builds
 * and shows a flower request, and after a random wait either heads to checkout, where plants are
 * sold, or gives up. Every path ends in Leaving, which reports to ShopGuestManager and returns the
 * guest to the scene pool. Static fields shared by all guests allow one guest at checkout at a
 * time and spread Normal guests over the idle areas. AdsHeart guests skip the request and leave
 * only through the ad popup opened by clicking them.
 */
using System;
using System.Collections.Generic;
using Game.UI.Utility;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class ShopGuest : MonoBehaviour
{
    /// <summary>
    /// The one guest currently walking to or standing at checkout; claimed in _InitGoToCheckout and
    /// released in _InitLeave, so other guests with enough stock keep retrying until it is null.
    /// </summary>
    public static ShopGuest CheckingGuest;

    [Header("ID&Type")]
    public int Id;
    public enumShopGuestType GuestType;

    [Header("Animations")]
    public string WalkAnim;
    public string IdleAnim;
    /// <summary>
    /// Name of the clip last started; PlayAnim compares against it, and setAnimationShow replays it
    /// whenever a track completes.
    /// </summary>
    private string previousAnim = string.Empty;

    [Header("Requirements")]
    public GameObject GoRequirementContainer;
    public ShopGuestUIItem[] Items;
    public GameObject GoBuyOK;
    public GameObject GoBuyFail;
    public GameObject GoHeart;

    [Header("Shows")]
    public GameObject GoCheckTimeShow;
    public Image imgCheckTimeShow;
    public GameObject GoHeadPosForShow;

    [Header("Self Button")]
    public Button btnSelf;

    private GameObject _tipHand;
    private GameObject _fxHeart;
    /// <summary>
    /// Static cursor into idleAreaIndexList shared by every guest; Init advances it modulo the
    /// number of idle places.
    /// </summary>
    private static int idleAreaOrderIndex = 0;
    /// <summary>
    /// Static shuffled permutation of idle place indices, filled once when empty and then reused by
    /// all guests.
    /// </summary>
    private static List<int> idleAreaIndexList = new List<int>();

    private BFlowerShopGuest_Avator _guestAvatorAI;
    private BFlowerShopGuest_Requirement _reqData;
    private enumBFlowerShopGuest_GuestAIState _guestAIState;
    private RectTransform _myRect;
    private GameObject _myGameObject;
    private HBusinessShopScene _scence;
    private RectTransform _transPlaceBirth;
    private RectTransform _transPlaceDoor;
    private RectTransform _transPlaceIdleArea;
    private RectTransform _transCheckOut;
    private RectTransform _transAdsIdlePlace;
    private RectTransform[] _transIdlePlaces;

    /// <summary>
    /// actionTime counts seconds in the current state and limitTime is that state's length; the
    /// movement states use their ratio as the lerp fraction.
    /// </summary>
    private float actionTime;
    private float limitTime;
    private Vector2 idlePos;
    private Vector2 leavePos;
    private Vector2 doorPos;
    /// <summary>
    /// currentAlpha moves toward aimAlpha each tick in checkAlphaUpdate.
    /// </summary>
    private float aimAlpha = 1;
    /// <summary>
    /// Countdown before giving up when stock is short; 0 means not started, and Init resets it to
    /// 0.
    /// </summary>
    private float waitTimeWhenNoEnough;
    private float currentAlpha;

    [Header("Move Direction")]
    public Vector3 DirMoveLeft;
    public Vector3 DirMoveRight;

    private SkeletonGraphic skeGraphics;
    /// <summary>
    /// One row per requested flower: column 0 is the plant id, column 1 the count; an id of 0 marks
    /// a row that could not be filled.
    /// </summary>
    private int[,] arrayFlowerReq;
    /// <summary>
    /// Set by _InitBuyState and read when checkout ends to choose GoBuyOK or GoBuyFail.
    /// </summary>
    private bool _buySucess = false;

    public BFlowerShopGuest_Avator GuestAvatorAI { get { return _guestAvatorAI; } }
    public BFlowerShopGuest_Requirement GuestReq { get { return _reqData; } }
    public enumBFlowerShopGuest_GuestAIState GuestAIState { get { return _guestAIState; } set { _guestAIState = value; } }

    public RectTransform myRect
    {
        get
        {
            if (_myRect == null)
            {
                _myRect = GetComponent<RectTransform>();
            }

            return _myRect;
        }
    }

    public GameObject myGameObject
    {
        get
        {
            if (_myGameObject == null)
            {
                _myGameObject = gameObject;
            }

            return _myGameObject;
        }
    }

    /// <summary>
    /// Base checkout duration shortened by a percent feature: a duration of 10 with percent 20
    /// gives 10 * (100 - 20) / 100 = 8 seconds.
    /// </summary>
    public float CheckTimeDuration
    {
        get
        {
            float duration = Singleton<HBusinessShopManager>.Instance.GetFeatureValue(HBusinessShopManager.HBSFFeatureType.CheckoutDuration);
            int percent = Singleton<HBusinessShopManager>.Instance.GetFeatureValue(HBusinessShopManager.HBSFFeatureType.CheckoutTime);
            duration = duration * (100 - percent) / 100.0f;
            return duration;
        }
    }

    void Awake()
    {
        // The first SkeletonGraphic among the children; every animation, alpha and facing call
        // goes through it.
        skeGraphics = GetComponentInChildren<SkeletonGraphic>();

        btnSelf.onClick.AddListener(OnSelfClick);
    }

    void Start()
    {
        skeGraphics.AnimationState.Complete += setAnimationShow;
    }

    /// <summary>
    /// Complete handler: restarts the last requested clip on track 0 without looping, so walk and
    /// idle keep repeating while PlayAnim only switches clips when the name changes.
    /// </summary>
    private void setAnimationShow(Spine.TrackEntry trackEntry)
    {
        if (previousAnim != null && previousAnim != string.Empty)
        {
            skeGraphics.AnimationState.SetAnimation(0, previousAnim, false);
        }
    }

    /// <summary>
    /// Maps a cursor position to an idle place index via the shared shuffled list. On first use the
    /// list is filled with a random permutation of 0..n-1 by repeatedly drawing and removing a
    /// random element; with three places it might become [2, 0, 1], so guests take places 2, 0, 1,
    /// 2, ... as idleAreaOrderIndex cycles.
    /// </summary>
    private int getRandomIdleAreaIndex(int index)
    {
        if (idleAreaIndexList.Count == 0)
        {
            // init list
            List<int> indexList = new List<int>();
            for (int i = 0; i < _transIdlePlaces.Length; ++i)
            {
                indexList.Add(i);
            }

            // get random number
            while (indexList.Count > 0)
            {
                int randomIndex = UnityEngine.Random.Range(0, indexList.Count);
                int areaIndex = indexList[randomIndex];
                indexList.RemoveAt(randomIndex);
                idleAreaIndexList.Add(areaIndex);
            }
        }

        int rendomIndex = idleAreaIndexList[index];

        return rendomIndex;
    }

    /// <summary>
    /// Prepares a pooled guest for a new requirement: binds scene anchors, picks its idle area,
    /// parents it under the guest container, resets scale, z and the waiting countdown, and sets
    /// state None so the next OnTick starts the walk to the door.
    /// </summary>
    public void Init(BFlowerShopGuest_Requirement reqData, HBusinessShopScene scence)
    {
        this._scence = scence;
        this._reqData = reqData;
        this._transPlaceBirth = scence.transPlaceBirth;
        this._transPlaceDoor = scence.transPlaceDoor;
        this._transIdlePlaces = scence.transPlaceAreas;
        // Normal guests spread over the idle places in shuffled round-robin order; every other
        // type takes the scene's RandomIdelPlace.
        if (this._reqData.GuestType == enumShopGuestType.Normal)
        {
            int areaIndex = getRandomIdleAreaIndex(idleAreaOrderIndex);
            this._transPlaceIdleArea = _transIdlePlaces[areaIndex];
            idleAreaOrderIndex = (idleAreaOrderIndex + 1) % _transIdlePlaces.Length;
        }
        else
        {
            this._transPlaceIdleArea = scence.RandomIdelPlace;
        }
        this._transCheckOut = scence.transPlaceCheckOut;
        this._transAdsIdlePlace = scence.transAdsIdlePlace;

        this.myRect.SetParent(scence.transGuestParent);
        this.waitTimeWhenNoEnough = 0;
        myGameObject.SetActive(true);
        this.myRect.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        var pos = this.myRect.localPosition;
        // Only z is reset here; x and y are overwritten when the walk from the birth point begins.
        pos.z = 0;
        this.myRect.localPosition = pos;

        this._guestAvatorAI = this._reqData.GetGuestAvatorAI();
        this._guestAIState = enumBFlowerShopGuest_GuestAIState.None;

        // Cleared so refreshRequirementContent shows no flowers until makeRequirement builds a new
        // request.
        this.arrayFlowerReq = null;

        this.DisableAllItems();
        this.GoRequirementContainer.SetActive(false);
    }

    public void DoWalkAnim()
    {
        PlayAnim(WalkAnim);
    }

    public void DoIdleAnim()
    {
        PlayAnim(IdleAnim);
    }

    /// <summary>
    /// Restarts the skeleton only when the clip changes, so repeated DoWalkAnim calls do not reset
    /// a walk in progress.
    /// </summary>
    private void PlayAnim(string animName)
    {
        if (previousAnim != animName)
        {
            previousAnim = animName;
            skeGraphics.AnimationState.SetAnimation(0, animName, false);
        }
    }

    /// <summary>
    /// Fades in at 0.5 alpha per second and out at 1 per second, clamping at aimAlpha; the entry
    /// fade from 0.5 to 1 takes about one second, the exit fade from 1 to 0.5 about half a second.
    /// </summary>
    private void checkAlphaUpdate()
    {
        if(currentAlpha != aimAlpha)
        {
            if(currentAlpha < aimAlpha)
            {
                currentAlpha = currentAlpha + Time.deltaTime * 0.5f;
                if(currentAlpha > aimAlpha)
                {
                    currentAlpha = aimAlpha;
                }
                setGraphicsAlpha(currentAlpha);
            }
            else
            {
                currentAlpha = currentAlpha - Time.deltaTime;
                if(currentAlpha < aimAlpha)
                {
                    currentAlpha = aimAlpha;
                }
                setGraphicsAlpha(currentAlpha);
            }
        }
    }

    private void setGraphicsAlpha(float a)
    {
        Color c = skeGraphics.color;
        c.a = a;
        skeGraphics.color = c;
    }

    /// <summary>
    /// Must be called once per frame by its owner; ForShow guests are static displays and skip both
    /// the fade and the state machine. A state's update may call the next state's Init, so the new
    /// state runs from the following tick.
    /// </summary>
    public void OnTick()
    {
        if(this.GuestType == enumShopGuestType.ForShow)
        {
            return;
        }

        checkAlphaUpdate();

        switch (this._guestAIState)
        {
            case enumBFlowerShopGuest_GuestAIState.None:
                this._InitGotoDoor();
                break;
            case enumBFlowerShopGuest_GuestAIState.GoToDoor:
                this._UpdateGotoDoor();
                break;
            case enumBFlowerShopGuest_GuestAIState.WaitingInDoor:
                _UpdateWaitingInDoor();
                break;
            case enumBFlowerShopGuest_GuestAIState.GoToIdleArea:
                this._UpdateGotoIdleArea();
                break;
            case enumBFlowerShopGuest_GuestAIState.WaitingInIdleArea:
                this._UpdateIdleInArea();
                break;
            case enumBFlowerShopGuest_GuestAIState.GoToCheckOut:
                this._UpdateGoToCheckOut();
                break;
            case enumBFlowerShopGuest_GuestAIState.CheckOut:
                this._UpdateCheckOut();
                break;
            case enumBFlowerShopGuest_GuestAIState.Leaving:
                this._UpdateLeave();
                break;

        }
    }


    /// <summary>
    /// Starts the walk: places the guest at the birth point at half alpha, aims for a door position
    /// jittered by up to one unit vertically, and faces toward the door.
    /// </summary>
    private void _InitGotoDoor()
    {
        this.actionTime = 0;
        this.limitTime = this.GuestAvatorAI.birthToDoorTime;
        this.DoWalkAnim();
        doorPos = _transPlaceDoor.anchoredPosition;
        doorPos.y += UnityEngine.Random.Range(-1f, 1f);
        currentAlpha = 0.5f;
        setGraphicsAlpha(currentAlpha);
        aimAlpha = 1;
        this.myRect.anchoredPosition = this._transPlaceBirth.anchoredPosition;
        this._guestAIState = enumBFlowerShopGuest_GuestAIState.GoToDoor;

        doCheckMoveDirection(_transPlaceDoor.position);
    }

    /// <summary>
    /// Interpolates from birth to door over birthToDoorTime. On arrival the requirement state
    /// decides: InBuying goes straight to the idle area, WaitingInQuue waits at the door, and any
    /// other state keeps the guest at the door in this state, re-checked every tick.
    /// </summary>
    private void _UpdateGotoDoor()
    {
        this.actionTime += Time.deltaTime;
        if(actionTime < limitTime)
        {
            this.myRect.anchoredPosition = Vector2.Lerp(_transPlaceBirth.anchoredPosition, doorPos, actionTime / limitTime);
        }
        else
        {
            this.myRect.anchoredPosition = doorPos;
            if(this.GuestReq.ReqState == enumBFlowerShopGuest_ReqState.InBuying)
            {
                this._InitGotoIdleArea();
            }
            else if(this.GuestReq.ReqState == enumBFlowerShopGuest_ReqState.WaitingInQuue)
            {
                this._InitWaitingInDoor();
            }
        }
    }

    private void _InitWaitingInDoor()
    {
        this.DoIdleAnim();
        _guestAIState = enumBFlowerShopGuest_GuestAIState.WaitingInDoor;
    }

    /// <summary>
    /// Polls the requirement each tick until it becomes InBuying.
    /// </summary>
    private void _UpdateWaitingInDoor()
    {
        if(this.GuestReq.ReqState == enumBFlowerShopGuest_ReqState.InBuying)
        {
            this.DoWalkAnim();
            this._InitGotoIdleArea();
        }
    }

    /// <summary>
    /// Picks the idle target and builds the request. AdsHeart guests go to the fixed ads place;
    /// others take a random point inside their idle rect, so anchored (100, 50) with size (40, 20)
    /// gives x in 80..120 and y in 40..60.
    /// </summary>
    private void _InitGotoIdleArea()
    {
        this.actionTime = 0;
        this.limitTime = this.GuestAvatorAI.doorToIdleTime;

        if (_reqData.GuestType == enumShopGuestType.AdsHeart)
        {
            idlePos = _transAdsIdlePlace.anchoredPosition;
            doCheckMoveDirection(_transAdsIdlePlace.position);
        }
        else
        {
            var params1 = _transPlaceIdleArea.anchoredPosition;
            var params2 = _transPlaceIdleArea.sizeDelta;
            float randomX = UnityEngine.Random.Range(params1.x - params2.x / 2, params1.x + params2.x / 2);
            float randomY = UnityEngine.Random.Range(params1.y - params2.y / 2, params1.y + params2.y / 2);
            this.idlePos = new Vector2(randomX, randomY);
            doCheckMoveDirection(_transPlaceIdleArea.position);
        }
        // Must be set before refreshRequirementContent, which returns early for states before
        // GoToIdleArea.
        this._guestAIState = enumBFlowerShopGuest_GuestAIState.GoToIdleArea;

        this.makeRequirement();
        this.refreshRequirementContent();
    }

    private void _UpdateGotoIdleArea()
    {
        this.actionTime += Time.deltaTime;
        if (actionTime < limitTime)
        {
            this.myRect.anchoredPosition = Vector2.Lerp(this.doorPos, this.idlePos, actionTime / limitTime);
        }
        else
        {
            this.myRect.anchoredPosition = this.idlePos;
            this._InitIdle();
        }
    }

    /// <summary>
    /// Public entry to redraw the request panel; it does nothing outside the states that show one.
    /// </summary>
    public void RefreshRequirementContent()
    {
        this.refreshRequirementContent();
    }

    /// <summary>
    /// Redraws the request panel from arrayFlowerReq, or the heart display for AdsHeart guests.
    /// </summary>
    private void refreshRequirementContent()
    {
        if (this.GuestType == enumShopGuestType.ForShow)
        {
            var color = skeGraphics.color;
            color.a = 1;
            skeGraphics.color = color;
            this.GoRequirementContainer.SetActive(false);
            return;
        }

        // Relies on the enum order: the panel is drawn only from GoToIdleArea up to but excluding
        // Leaving.
        if (this._guestAIState < enumBFlowerShopGuest_GuestAIState.GoToIdleArea || this._guestAIState >= enumBFlowerShopGuest_GuestAIState.Leaving)
        {
            return;
        }

        this.GoRequirementContainer.SetActive(true);

        this.DisableAllItems();

        // Hidden for everyone and re-shown only for AdsHeart guests, so only they can open the ads
        // popup.
        btnSelf.gameObject.SetActive(false);

        if (this._reqData.GuestType == enumShopGuestType.AdsHeart)
        {
            btnSelf.gameObject.SetActive(true);
            GoHeart.SetActive(true);

            // 特殊客人加一个fx
            if (_fxHeart == null)
            {
                // The effect is created once per guest object and kept as a child, then
                // reactivated when the pooled object is reused.
                GameObject fxHeart = Resources.Load<GameObject>("Prefab/AdsHeartGuestFX");
                _fxHeart = GameObject.Instantiate(fxHeart, transform);
            }
            else
            {
                _fxHeart.SetActive(true);
            }
        }
        else if (this._reqData.GuestType != enumShopGuestType.AdsHeart)
        {
            if (this.arrayFlowerReq != null)
            {
                // Row i is shown in Items[i], so Items needs at least as many slots as the request
                // has rows; rows left at id 0 are logged and stay hidden.
                for(int i=0; i< arrayFlowerReq.GetLength(0); i++)
                {
                    if(arrayFlowerReq[i,0] != 0)
                    {
                        Items[i].myGameObject.SetActive(true);
                        Items[i].SetData(arrayFlowerReq[i, 0], arrayFlowerReq[i, 1]);
                    }
                    else
                    {
                        Weldenex.Debug.Log("<color=#ff0000>Create id=0 Flower</color>");
                    }
                }
            }
            // Hides an effect left over from an earlier AdsHeart use of this pooled object.
            if (_fxHeart != null)
            {
                _fxHeart.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Builds arrayFlowerReq with _reqData.require rows. A weighted roll can reserve row 0 for the
    /// plant nearest to unlocking; the remaining rows draw distinct ids from the shop's plant list,
    /// then fall back to unlocked flowers not yet requested. Each count is drawn by Random.Range
    /// between num_min and num_max.
    /// </summary>
    private void makeRequirement()
    {
        if (_reqData.GuestType == enumShopGuestType.AdsHeart)
        {
            return;
        }

        int reqNeedCount = _reqData.require;
        this.arrayFlowerReq = new int[reqNeedCount, 2];

        // 判定有没有新花要解锁的req
        bool isFlowerUnlock = false;
        // With weight 80 and unlockFlowerWeight 20 the roll falls in 0..99, and values 0..19
        // choose a new flower, a 20% chance.
        int totalWeight = _reqData.weight + _reqData.unlockFlowerWeight;
        int newFlower = UnityEngine.Random.Range(0, totalWeight);
        if (newFlower < _reqData.unlockFlowerWeight)
        {
            isFlowerUnlock = true;
        }

        // 填入新解鎖的花
        int startIndex = 0;
        if (isFlowerUnlock)
        {
            HBusinessPlantManager.HBPlantData plantData = Singleton<HBusinessPlantManager>.Instance.GetNearUnlockPlantData();
            if(plantData !=null)
            {
                // Advanced only when a plant was found, so without one row 0 goes to the ordinary
                // draw.
                startIndex++;
                this.arrayFlowerReq[0, 0] = plantData.id;
                this.arrayFlowerReq[0, 1] = UnityEngine.Random.Range(_reqData.num_min, _reqData.num_max);
            }
        }

        List<int> plantIds = Singleton<HBusinessShopManager>.Instance.GetPlantIds();

        // 面积花
        for (int i = startIndex; i < reqNeedCount; i++)
        {
            if (plantIds.Count > 0)
            {
                // 这里就是随机出来一个plantId
                int index = UnityEngine.Random.Range(0, plantIds.Count);
                int plantId = plantIds[index];
                // Removing the drawn id keeps ids distinct across rows.
                plantIds.RemoveAt(index);

                // 填入Req对应值
                this.arrayFlowerReq[i, 0] = plantId;
                this.arrayFlowerReq[i, 1] = UnityEngine.Random.Range(_reqData.num_min, _reqData.num_max);

                int plantCount = Singleton<HBusinessShopManager>.Instance.GetPlantCount(plantId);
                // Caps the count when the shop holds some of this plant but the request exceeds
                // shop count plus the plant state's quantity: a request of 7 with 3 in shop and
                // quantity 2 exceeds 5, so it becomes 3. With none in the shop the drawn count is
                // kept.
                if (plantCount > 0 && arrayFlowerReq[i, 1] > plantCount + Singleton<HBusinessPlantManager>.Instance.GetPlantState(plantId).quantity)
                {
                    arrayFlowerReq[i, 1] = plantCount;
                }
            }
            else
            {
                // Fallback once the shop list is used up: ids already in any row, including 0 for
                // empty rows, are removed from the list it gets, and if nothing is left the row
                // stays 0 and is hidden on display.
                List<int> allFlowers = Singleton<ShopGuestManager>.Instance.AllUnlockFlowers;
                for (int j=0; j<this.arrayFlowerReq.GetLength(0); j++)
                {
                    int tmpId = arrayFlowerReq[j, 0];
                    allFlowers.Remove(tmpId);
                }

                if (allFlowers.Count > 0)
                {

                    int index = UnityEngine.Random.Range(0, allFlowers.Count);
                    int plantId = allFlowers[index];

                    arrayFlowerReq[i, 0] = plantId;
                    arrayFlowerReq[i, 1] = UnityEngine.Random.Range(_reqData.num_min, _reqData.num_max);
                }
            }
        }
    }

    /// <summary>
    /// Idles for a random time between idleWaitingTimeMin and idleWaitingTimeMax. An AdsHeart guest
    /// arriving while its tutorial is incomplete marks it done and spawns a hand tip, which
    /// OnSelfClick later consumes.
    /// </summary>
    private void _InitIdle()
    {
        this.actionTime = 0;
        this.limitTime = UnityEngine.Random.Range(this.GuestAvatorAI.idleWaitingTimeMin, this.GuestAvatorAI.idleWaitingTimeMax);
        this.DoIdleAnim();
        this._guestAIState = enumBFlowerShopGuest_GuestAIState.WaitingInIdleArea;

        if (this._reqData.GuestType == enumShopGuestType.AdsHeart)
        {
            if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.BShopSpecialGuest))
            {
                Singleton<HSpecialTutorialManager>.Instance.Complete(HSpecialTutorialType.BShopSpecialGuest);
                GameObject tipHand = Resources.Load<GameObject>("Prefab/TipsHand");
                this._tipHand = GameObject.Instantiate(tipHand, transform);
            }
        }
    }

    /// <summary>
    /// AdsHeart guests never time out here; they leave only through OnAdsVedioClick or
    /// OnCancelClick. Others call _InitGoToCheckout every tick once the wait ends, until it changes
    /// state.
    /// </summary>
    private void _UpdateIdleInArea()
    {
        if (this._reqData.GuestType == enumShopGuestType.AdsHeart)
        {
            return;
        }

        this.actionTime += Time.deltaTime;
        if (this.actionTime >= this.limitTime)
        {
            this._InitGoToCheckout();
        }
    }

    /// <summary>
    /// Called repeatedly after idling. With enough stock the guest claims the single checkout slot,
    /// or returns and retries next tick if another guest holds it. Without enough stock the first
    /// call starts a countdown of GuestWaitingTimeWhenReqNoEnough seconds and later calls run it
    /// down; at zero the guest fails, leaves from its idle spot, and reports every requested flower
    /// the shop still lacks.
    /// </summary>
    private void _InitGoToCheckout()
    {
        if(isReqEnough())
        {
            if (CheckingGuest != null)
            {
                return;
            }

            CheckingGuest = this;

            this.actionTime = 0;
            this.limitTime = this.GuestAvatorAI.idleToCheckoutTime;
            this.DoWalkAnim();
            this._guestAIState = enumBFlowerShopGuest_GuestAIState.GoToCheckOut;
            
            doCheckMoveDirection(_transCheckOut.position);
        }
        else
        {
            if(waitTimeWhenNoEnough > 0)
            {
                waitTimeWhenNoEnough -= Time.deltaTime;
                if(waitTimeWhenNoEnough <= 0)
                {
                    // A waiting time of 3 means about 3 seconds of ticks after the idle wait
                    // before giving up; if stock arrives meanwhile the enough branch is taken
                    // instead.
                    _InitBuyState(false);
                    _InitLeave(idlePos);

                    // ↓tutorial
                    if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Business &&
                        SingletonMono<HCatSceneManager>.Instance.businessSceneType == HCatSceneManager.BusinessSceneType.Shop &&
                        _reqData.GuestType == enumShopGuestType.Normal &&
                        !Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.BShopNormalGuest))
                    {
                        Singleton<HSpecialTutorialManager>.Instance.Complete(HSpecialTutorialType.BShopNormalGuest);
                        PopupFloatingTips.ShowCatTips(HLocalizationManager.Localize("tutorial_tip_guest"), 1050);
                    }
                    // ↑tutorial

                    doCheckMoveDirection(_transPlaceDoor.position);

                    // Reports each requested flower whose shop count is below the requested count,
                    // skipping empty rows.
                    for (int i = 0; i < arrayFlowerReq.GetLength(0); i++)
                    {
                        if (arrayFlowerReq[i, 0] != 0)
                        {
                            int plantId = arrayFlowerReq[i, 0];
                            int plantCount1 = arrayFlowerReq[i, 1];
                            int plantCount2 = Singleton<HBusinessShopManager>.Instance.GetPlantCount(plantId);
                            if (plantCount2 < plantCount1)
                            {
                                Singleton<ShopGuestManager>.Instance.EnqueeNotEnoughFlower(plantId);
                            }
                        }
                    }
                }
            }
            else
            {
                waitTimeWhenNoEnough = Singleton<ShopGuestManager>.Instance.GuestWaitingTimeWhenReqNoEnough;
            }
        }
    }

    /// <summary>
    /// Checks the item slots against live shop counts; hidden slots count as enough, so empty rows
    /// never block checkout.
    /// </summary>
    private bool isReqEnough()
    {
        for(int i=0; i<Items.Length; i++)
        {
            if (!Items[i].IsEnough())
                return false;
        }
        return true;
    }

    /// <summary>
    /// Interpolates from the idle spot to the checkout anchor over idleToCheckoutTime.
    /// </summary>
    public void _UpdateGoToCheckOut()
    {
        this.actionTime += Time.deltaTime;
        if (this.actionTime < this.limitTime)
        {
            this.myRect.anchoredPosition = Vector2.Lerp(this.idlePos, this._transCheckOut.anchoredPosition, actionTime / limitTime);
        }
        else
        {
            this.myRect.anchoredPosition = this._transCheckOut.anchoredPosition;
            this._InitCheckOut();
        }
    }

    /// <summary>
    /// Plants are sold as soon as the guest reaches the counter, before the timer runs; the panel
    /// is hidden and the timer fill starts at 0.
    /// </summary>
    private void _InitCheckOut()
    {
        this.actionTime = 0;
        this.limitTime = CheckTimeDuration;
        this.DoIdleAnim();
        Singleton<HBusinessShopManager>.Instance.SellPlants(this.arrayFlowerReq);
        _InitBuyState(true);

        this.GoRequirementContainer.SetActive(false);
        this.DisableAllItems();
        GoCheckTimeShow.SetActive(true);
        resetTimeShow();

        this.GuestAIState = enumBFlowerShopGuest_GuestAIState.CheckOut;
    }

    private void resetTimeShow()
    {
        // Fill runs from 0 to 1 across CheckTimeDuration.
        imgCheckTimeShow.fillAmount = actionTime / limitTime;
    }

    /// <summary>
    /// Records the outcome for _UpdateCheckOut and shows the matching marker after clearing the
    /// slots.
    /// </summary>
    private void _InitBuyState(bool isSucess)
    {
        this._buySucess = isSucess;
        if (isSucess)
        {
            this.DisableAllItems();
            this.GoBuyOK.SetActive(true);
        }
        else
        {
            this.DisableAllItems();
            this.GoBuyFail.SetActive(true);
        }
    }

    /// <summary>
    /// Advances the timer; when it ends the panel reappears holding only the outcome marker and the
    /// guest leaves from the checkout anchor.
    /// </summary>
    private void _UpdateCheckOut()
    {
        this.actionTime += Time.deltaTime;

        resetTimeShow();

        if (this.actionTime >= this.limitTime)
        {
            this.DisableAllItems();
            this.GoRequirementContainer.SetActive(true);
            if (this._buySucess)
            {
                GoBuyOK.gameObject.SetActive(true);
            }
            else
            {
                GoBuyFail.gameObject.SetActive(true);
            }

            this._InitLeave(this._transCheckOut.anchoredPosition);
        }
    }

    /// <summary>
    /// Common exit for success, failure and ads outcomes: frees the checkout slot if this guest
    /// held it, reports the finished requirement to ShopGuestManager, and starts the walk from
    /// leavePos back to the door over leaveTime.
    /// </summary>
    public void _InitLeave(Vector2 leavePos)
    {
        if (CheckingGuest == this)
        {
            CheckingGuest = null;
        }

        this.leavePos = leavePos;
        this.actionTime = 0;
        this.limitTime = GuestAvatorAI.leaveTime;
        this.GuestAIState = enumBFlowerShopGuest_GuestAIState.Leaving;
        doCheckMoveDirection(_transPlaceDoor.position);

        Singleton<ShopGuestManager>.Instance.ShopGuestReqFinished(this._reqData);

        DoWalkAnim();
    }

    /// <summary>
    /// First phase walks from leavePos to the door; on arrival alpha jumps to 1 with target 0.5,
    /// and limitTime becomes -1 so later ticks take the else branch.
    /// </summary>
    public void _UpdateLeave()
    {
        if (actionTime < limitTime)
        {
            actionTime += Time.deltaTime;
            this.myRect.anchoredPosition = Vector2.Lerp(this.leavePos, _transPlaceDoor.anchoredPosition, actionTime / limitTime);
            
            if(actionTime >= limitTime)
            {
                currentAlpha = 1;
                aimAlpha = 0.5f;

                actionTime = 0;
                limitTime = -1;
            }
        }
        else
        {
            // Second phase drifts from the door toward the birth point using raw seconds as the
            // lerp fraction while fading; at 1 alpha per second the fade from 1 to 0.5 ends after
            // about 0.5 seconds, about halfway, and the guest is then reset to None and returned
            // to the scene pool.
            actionTime += Time.deltaTime;
            if(currentAlpha == aimAlpha)
            {
                this.GuestAIState = enumBFlowerShopGuest_GuestAIState.None;

                _scence.FreeShopGuestToPool(this);
            }
            else
            {
                this.myRect.anchoredPosition = Vector2.Lerp(_transPlaceDoor.anchoredPosition, _transPlaceBirth.anchoredPosition, actionTime);
            }
        }
    }

    /// <summary>
    /// Faces right when the target lies to the right in world x, otherwise left, by assigning the
    /// inspector-set euler angles to the skeleton.
    /// </summary>
    private void doCheckMoveDirection(Vector3 pos)
    {
        if (myRect.position.x < pos.x)
        {
            doMoveRight();
        }
        else
        {
            doMoveLeft();
        }
    }

    private void doMoveLeft()
    {
        skeGraphics.rectTransform.localEulerAngles = DirMoveLeft;
    }

    private void doMoveRight()
    {
        skeGraphics.rectTransform.localEulerAngles = DirMoveRight;
    }

    /// <summary>
    /// Acts only for AdsHeart guests not yet leaving. With the tutorial hand present, an alert is
    /// shown first and its OK opens the ads confirm; the hand is destroyed so later clicks open the
    /// confirm directly.
    /// </summary>
    public void OnSelfClick()
    {
        if(this._guestAIState != enumBFlowerShopGuest_GuestAIState.Leaving && _reqData.GuestType == enumShopGuestType.AdsHeart)
        {
            Weldenex.Debug.Log("特殊客人！！！！！");

            if (_tipHand == null)
            {
                SingletonMono<PopupManager>.Instance.ShowAdsHeartConfirm(this, OnAdsVedioClick, OnCancelClick);
            }
            else
            {
                SingletonMono<PopupManager>.Instance.ShowHPopup("PopupAlertShopMaster", new PopupAlert.Data()
                {
                    content = HLocalizationManager.Localize("tutorial_tip_special_guest"),
                    labelYes = HLocalizationManager.Localize("label_ok"),
                    onYesCallback = () =>
                    {
                        SingletonMono<PopupManager>.Instance.ShowAdsHeartConfirm(this, OnAdsVedioClick, OnCancelClick);
                    }
                });
                Destroy(_tipHand);
                _tipHand = null;
            }
        }
    }

    /// <summary>
    /// The reward runs only in the callback passed to the ad controller: it grants
    /// AdsHeartGuestBonusCount hearts, tells ShopGuestManager, closes the confirm and sends the
    /// guest away with GoBuyOK shown. The fly effect uses a fixed 12, not the bonus count.
    /// </summary>
    public void OnAdsVedioClick()
    {
        PrironorAdController.GetInstance().CheckAndShowVideoAd(1, delegate
        {
            int count = Singleton<ShopGuestManager>.Instance.AdsHeartGuestBonusCount;
            Singleton<HApartmentManager>.Instance.IncreaseHeart(count);
            Singleton<ShopGuestManager>.Instance.NewAdsHeartGuestClicked();
            SingletonMono<PopupManager>.Instance.CloseAdsHeartConfirm();
            _InitLeave(myRect.anchoredPosition);
            _FlyReward(12);
            DisableAllItems();
            GoBuyOK.SetActive(true);
        }, null, 32, NetEarnedMgr.AdWatchOverType.ShowRedBag, true, null, null, null, null, false);
    }

    /// <summary>
    /// Declining marks failure and sends the guest away from where it stands; ShopGuestManager is
    /// told in both the accept and decline paths.
    /// </summary>
    public void OnCancelClick()
    {
        DisableAllItems();
        GoBuyFail.SetActive(true);
        _InitLeave(myRect.anchoredPosition);
        Singleton<ShopGuestManager>.Instance.NewAdsHeartGuestClicked();
    }

    /// <summary>
    /// Hides every item slot and the outcome, heart and timer markers but leaves
    /// GoRequirementContainer as it is, so callers toggle the container themselves.
    /// </summary>
    private void DisableAllItems()
    {
        for(int i=0; i<this.Items.Length; i++)
        {
            this.Items[i].myGameObject.SetActive(false);
        }

        GoBuyOK.SetActive(false);
        GoBuyFail.SetActive(false);
        GoHeart.SetActive(false);
        GoCheckTimeShow.SetActive(false);
    }

    /// <summary>
    /// Plays the button sound every time, but flies heart sprites from the guest's head to the shop
    /// UI's heart icon only in the business shop scene with no other page open. The start FlyData's
    /// third value is numParticles * 3 with a floor of 50, so 10 particles give 50 and 20 give 60.
    /// </summary>
    private void _FlyReward(int heart)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.ShopButtons);

        var isShop = SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Business &&
                SingletonMono<HCatSceneManager>.Instance.businessSceneType == HCatSceneManager.BusinessSceneType.Shop;
        if (isShop && !SingletonMono<PopupManager>.Instance.HasOtherPageShow())
        {
            int numParticles = FlyUtility.GetNumParticles(heart);

            Sprite heartSprite = AllOtherSprite.Instance.GetOtherSprite("icon_heart_big");
            Vector3 from = GoHeadPosForShow.transform.position;

            Vector3 to = HBusinessShopHomeUI.instance.HeartPosition;

            FlyUtility.Apply(
                SingletonMono<PopupManager>.Instance.canvas,
                heartSprite,
                6000f,
                numParticles,
                new FlyData(0.5f, from, Mathf.Max(numParticles * 3f, 50f)),
                new FlyData(0.5f, to, 0f),
                null,
                true);
        }
    }
}
