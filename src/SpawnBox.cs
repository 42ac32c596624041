/*
 * Spawns boxes onto empty cat stands on a countdown and displays that countdown on the spawn
 * button. Update hands each frame to a SpawnBoxStateContent state machine, whose states lower
 * SpawnTimer, call CloneBox when it reaches zero and switch to a "full" display when no stand is
 * free; each tap on the button takes one second off the timer. The SpawnTimer setter keeps the
 * text and fill image in step with the value. Awake must set the static instance before Start
 * builds the state machine, because the state constructors reach back through SpawnBox.Instance.
 * When the app resumes, boxes owed for the time away are spawned at once.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// 卡片类
/// </summary>
public class SpawnBox : MonoBehaviour
{
    /// <summary>
    /// 生成卡牌物体
    /// </summary>
    [SerializeField]
    private GameObject BoxPrefab;

    /// <summary>
    /// 按钮精灵
    /// </summary>
    [SerializeField]
    private GameObject ButtonSpawnBox;

    /// <summary>
    /// 生成卡牌按钮变换组件
    /// </summary>
    [SerializeField]
    private RectTransform ImageSpawnBoxRectTransform;
    /// <summary>
    /// 生成卡牌按钮图片组件
    /// </summary>
    [SerializeField]
    private Image ImageSpawnBox;

    /// <summary>
    /// 生成卡牌倒计时文本组件
    /// </summary>
    [SerializeField]
    private Text TextSpawnTimer;
    /// <summary>
    /// 生成卡牌倒计时变换组件
    /// </summary>
    [SerializeField]
    private RectTransform TimerRectTransform;
    /// <summary>
    /// 满格变换组件
    /// </summary>
    [SerializeField]
    private RectTransform FullRectTransform;
    /// <summary>
    /// 提示手变换组件
    /// </summary>
    [SerializeField]
    private RectTransform TipsHandRectTransform;
    /// <summary>
    /// Both images are enabled only when background index 0 is current (see _UpdateBackground).
    /// </summary>
    [SerializeField]
    private Image _imgBackground1;
    [SerializeField]
    private Image _imgBackground2;
    [SerializeField]
    private GameObject[] _backgrounds;


    /// <summary>
    /// Seconds left until the next automatic spawn; written through SpawnTimer so the UI follows
    /// it.
    /// </summary>
    private float spawntimer = 10f;

    /// <summary>
    /// Chance, given an ornament upgrade is possible, that a rare spawn becomes type 3 instead of
    /// type 1.
    /// </summary>
    private float _ornamentHackProbability = 2.0f / 12.0f;

    /// <summary>
    /// 状态容器
    /// </summary>
    private SpawnBoxStateContent SpawnBoxStateContentScript;

    /// <summary>
    /// 不点击生成卡牌按钮时间
    /// </summary>
    private float CheckNoTapTimer;
    /// <summary>
    /// 是否正满格
    /// </summary>
    private bool IsFull;

    /// <summary>
    /// 应用暂停时间
    /// </summary>
    private System.DateTime PauseTime = DateTime.Now;

    /// <summary>
    /// Counts resumes from pause; WaitToClone skips its catch-up spawn while this is below 1.
    /// </summary>
    private int FocusTimes;

    public static SpawnBox Instance
    {
        get
        {
            return instance;
        }
        set
        {
            instance = value;
        }
    }

    /// <summary>
    /// 生成卡牌倒计时
    /// </summary>
    public float SpawnTimer
    {
        get
        {
            return spawntimer;
        }
        set
        {
            // Example with SpawnTime 10: a value of 3.2 shows "4" (Ceil) and a fill of (10 - 3.2)
            // / 10 = 0.68, so the image fills as the countdown nears zero.
            spawntimer = value;
            TextSpawnTimer.text = Mathf.Ceil(spawntimer).ToString();
            ImageSpawnBox.fillAmount = (PlayerPrefsManager.SpawnTime - spawntimer) / PlayerPrefsManager.SpawnTime;
        }
    }

    private void Awake()
    {
        // Must run before Start so the state constructors created there can reach
        // SpawnBox.Instance.
        instance = this;
        SpawnTimer = PlayerPrefsManager.SpawnTime;
    }

    private void Start()
    {
        EventTriggerListener.Get(ButtonSpawnBox).onDown += onDownEvent;
        EventTriggerListener.Get(ButtonSpawnBox).onUp += onUpEvent;
        // The content's constructor builds the first update state, which calls ShowFull through
        // Instance, so this has to follow Awake.
        SpawnBoxStateContentScript = new SpawnBoxStateContent();

        HBGManager.Instance.onStateUpdated += Instance_onStateUpdated;
        HCatSceneManager.Instance.onModeChanged += Instance_onModeChanged;
        _UpdateBackground();
    }

    private void Instance_onModeChanged()
    {
        _UpdateBackground();
    }

    private void Instance_onStateUpdated()
    {
        _UpdateBackground();
    }

    private void _UpdateBackground()
    {
        // Outside Default mode every background and both images are hidden.
        if (HCatSceneManager.Instance.mode != HCatSceneManager.Mode.Default) {
            for (int i = 0; i < _backgrounds.Length; i++) {
                if (_backgrounds[i] != null)
                    _backgrounds[i].SetActive(false);
            }
            _imgBackground1.enabled = false;
            _imgBackground2.enabled = false;
        } else {
            // In Default mode only the entry whose index matches the current background is active;
            // null slots are skipped.
            int index = HBGManager.Instance.GetCurrentBackground();
            for (int i = 0; i < _backgrounds.Length; i++) {
                if (_backgrounds[i] != null)
                    _backgrounds[i].SetActive(index == i);
            }
            _imgBackground1.enabled = index == 0;
            _imgBackground2.enabled = index == 0;
        }
    }

    /// <summary>
    /// 生成卡牌方法（当任意条件达成，就会每一帧执行）
    /// </summary>
    private void Update()
    {
        // Nothing spawns or counts down until the Board tutorial is complete.
        if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Board)) {
            return;
        }
        SpawnBoxStateContentScript.StateWork();
        MathNoTapTimer();
    }

    /// <summary>
    /// 按下生成按钮
    /// </summary>
    /// <param name="gameObjectDown">触发按钮</param>
    private void onDownEvent(GameObject gameObjectDown)
    {
        // A tap counts only when at least one stand is free. Each counted tap takes one second off
        // the timer and resets the idle timer; when the timer reaches zero the update state spawns
        // a box.
        if (gameObjectDown.Equals(ButtonSpawnBox) && CheckStandHasEmpty(1))
        {
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.TapBox);
            SpawnTimer--;
            CheckNoTapTimer = 0f;
            // Shrinks the button to 90% while held; onUpEvent restores the scale.
            ImageSpawnBoxRectTransform.localScale = Vector2.one * 0.9f;
            PlayerPrefsManager.TapBox++;
        }
    }
    /// <summary>
    /// 松开生成按钮
    /// </summary>
    /// <param name="gameObjectUp">触发物体</param>
    private void onUpEvent(GameObject gameObjectUp)
    {
        if (gameObjectUp.Equals(ButtonSpawnBox))
        {
            ImageSpawnBoxRectTransform.localScale = Vector2.one;
        }
    }

    /// <summary>
    /// 计算点击生成按钮CD
    /// </summary>
    private void MathNoTapTimer()
    {
        if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Board)) {
            return;
        }
        CheckNoTapTimer += Time.deltaTime;

        // The hint hand appears after 12 seconds without a counted tap, but only while stands are
        // not full, no special tutorial is running and no popup or tutorial overlay is showing. In
        // every other case it is parked off-screen at x = 10000.
        if (CheckNoTapTimer >= 12f && !IsFull
            && !Singleton<HSpecialTutorialManager>.Instance.IsRunning()
            && !SingletonMono<PopupManager>.Instance.HasOtherPageShow()
            && !PopupSpecialTutorial.Instance.IsShow
            ) {
            TipsHandRectTransform.anchoredPosition = Vector2.right * 135f + Vector2.up * -70f;
        } else {
            TipsHandRectTransform.anchoredPosition = Vector2.right * 10000;
        }
    }

    /// <summary>
    /// 查看当前卡位是否有空位
    /// </summary>
    /// <returns>返回是否有空为</returns>
    public bool CheckStandHasEmpty(int count = 1)
    {
        // Counts free stands until count of them are found. For example, with count 2 and free
        // stands at indices 1 and 4, it returns true at index 4; with no free stand it returns
        // false, even for count 0.
        for (int i = 0; i < SingletonMono<CatObjectGroup>.Instance.CatStandList.Count; i++)
        {
            // A stand is free only when neither its cat slot nor its box slot has a child.
            if (SingletonMono<CatObjectGroup>.Instance.CatStandList[i].CatSit.childCount <= 0
                && SingletonMono<CatObjectGroup>.Instance.CatStandList[i].BoxSit.childCount <= 0
                    )
            {
                count--;
                if (count <= 0) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 卡位实例化卡牌功能
    /// </summary>
    public void CloneBox()
    {
        // Collects every free stand so one can be chosen at random.
        List<int> m_ListStand = new List<int>();

        for (int i = 0; i < SingletonMono<CatObjectGroup>.Instance.CatStandList.Count; i++)
        {
            if (SingletonMono<CatObjectGroup>.Instance.CatStandList[i].CatSit.childCount <= 0
                && SingletonMono<CatObjectGroup>.Instance.CatStandList[i].BoxSit.childCount <= 0)
            {
                m_ListStand.Add(i);
            }
        }

        // With no free stand nothing is spawned or saved.
        if (m_ListStand.Count <= 0)
        {
            return;
        }

        // The integer form of Random.Range excludes the upper bound, so the index is always within
        // the list.
        int m_NumberRandomStand = UnityEngine.Random.Range(0, m_ListStand.Count);
        if (m_NumberRandomStand < 0)
        {
            m_NumberRandomStand = 0;
        }
        if (m_NumberRandomStand > m_ListStand.Count - 1)
        {
            m_NumberRandomStand = m_ListStand.Count - 1;
        }
        int m_NumberStand = m_ListStand[m_NumberRandomStand];


        int randomType = 0;
        // By default the box is type 0 at the lowest level in play.
        int level = PlayerPrefsManager.MinLevel;
        // From MaxLevel 5, a 7% roll gives a rare box. If ornaments can be upgraded it becomes
        // type 3 with probability 2/12; otherwise it becomes type 1 at MinLevel + 1 to MinLevel +
        // 4, since the int upper bound is exclusive. Only when that roll fails can a gold box
        // (type 4) appear, on a 50% roll, and the manager is told of it.
        if (PlayerPrefsManager.MaxLevel >= 5 && UnityEngine.Random.Range(0, 100) < 7) {
            if (Singleton<OrnamentManager>.Instance.IsCanUpgradeOrnaments() && UnityEngine.Random.Range(0f, 1f) < _ornamentHackProbability) {
                randomType = 3;
            } else {
                randomType = 1;
                level = UnityEngine.Random.Range(PlayerPrefsManager.MinLevel + 1, PlayerPrefsManager.MinLevel + 5);
            }
        } else if (Singleton<HAdShareStateManager>.Instance.IsSpawnGoldBoxEnable() && UnityEngine.Random.Range(0, 100) < 50) {
            randomType = 4;
            Singleton<HAdShareStateManager>.Instance.SpawnGoldBox();
        }
        //实例化卡牌
        GameObject m_ObjectBox = Instantiate<GameObject>(BoxPrefab);
        //设置卡牌信息
        m_ObjectBox.GetComponent<Box>()
            .SetBoxData(
            randomType,
            level,
            SingletonMono<CatObjectGroup>.Instance.CatStandList[m_NumberStand].BoxSit,
            SingletonMono<CatObjectGroup>.Instance.CatStandList[m_NumberStand].CatSit
        );

        // Saves the stand layout after each spawn, so the new box is part of the stored state.
        SingletonMono<CatObjectGroup>.Instance.SaveGroupState();
    }
    /// <summary>
    /// Places one box per requested type in the first free stands, in stand order rather than at
    /// random, and returns whether it did so.
    /// </summary>
    public bool CloneBox(params int[] boxTypes)
    {
        List<int> m_ListStand = new List<int>();

        for (int i = 0; i < SingletonMono<CatObjectGroup>.Instance.CatStandList.Count; i++) {
            if (SingletonMono<CatObjectGroup>.Instance.CatStandList[i].CatSit.childCount <= 0
                && SingletonMono<CatObjectGroup>.Instance.CatStandList[i].BoxSit.childCount <= 0) {
                m_ListStand.Add(i);
            }
        }

        // All or nothing: if there are fewer free stands than requested types, nothing is spawned
        // and false is returned.
        if (m_ListStand.Count < boxTypes.Length) {
            return false;
        }

        for (int i = 0; i < boxTypes.Length; i++) {
            int level = PlayerPrefsManager.MinLevel;
            // Type 1 gets a random level from MinLevel + 1 to MinLevel + 4, type 2 is always level
            // 1, and any other type uses MinLevel.
            if (boxTypes[i] == 1) {
                level = UnityEngine.Random.Range(PlayerPrefsManager.MinLevel + 1, PlayerPrefsManager.MinLevel + 5);
            } else if (boxTypes[i] == 2) {
                level = 1;
            }

            //实例化卡牌
            GameObject m_ObjectBox = Instantiate(BoxPrefab);
            //设置卡牌信息
            m_ObjectBox.GetComponent<Box>()
                .SetBoxData(
                boxTypes[i],
                level,
                SingletonMono<CatObjectGroup>.Instance.CatStandList[m_ListStand[i]].BoxSit,
                SingletonMono<CatObjectGroup>.Instance.CatStandList[m_ListStand[i]].CatSit
            );
        }

        SingletonMono<CatObjectGroup>.Instance.SaveGroupState();
        return true;
    }

    /// <summary>
    /// 设置为满格状态
    /// </summary>
    public void ShowFull(bool show)
    {
        // Full mode moves the timer off-screen and centres the full marker; non-full mode puts the
        // timer at y = 127 and hides the marker. IsFull also suppresses the hint hand.
        TimerRectTransform.anchoredPosition = show ? (Vector2.right * 10000) : (Vector2.up * 127f);
        FullRectTransform.anchoredPosition = show ? Vector2.zero : (Vector2.right * 10000);
        IsFull = show;
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause) {
            // Records the pause moment from UnbiasedTime, the same source WaitToClone reads on
            // resume.
            PauseTime = Singleton<UnbiasedTime>.Instance.Now();
        } else {
            // FocusTimes is raised right after the coroutine starts, so by the check after the 0.1
            // s wait it is already at least 1.
            StartCoroutine(WaitToClone());
            FocusTimes++;
        }
    }

    private IEnumerator WaitToClone()
    {
        yield return new WaitForSeconds(0.1f);
        if (!Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.Board) || FocusTimes < 1)
            yield break;
        // Whole seconds away divided by SpawnTime with integer division. For example, 95 s away
        // with SpawnTime 10 owes 9 boxes; CloneBox returns early once the stands are full, so
        // extra iterations spawn nothing.
        int spawnBoxToEmptyTimes = (int)(new TimeSpan(Singleton<UnbiasedTime>.Instance.Now().Ticks - PauseTime.Ticks)).TotalSeconds / PlayerPrefsManager.SpawnTime;
        for (int i = 1; i <= spawnBoxToEmptyTimes; i++) {
            CloneBox();
        }
    }

    public int GetSpawnTimeTpl(int level)
    {
        // Below MaxLevel 6 the times are 6 s at level 0 and 3 s above it; from MaxLevel 6 they are
        // 10 s and 5 s.
        if (PlayerPrefsManager.MaxLevel < 6) {
            return level > 0 ? 3 : 6;
        } else {
            return level > 0 ? 5 : 10;
        }
    }

    public int GetSpawnLevelTpl()
    {
        // Maps the current spawn time back to a level: above 5 s gives 0, so 10 or 6 give 0, while
        // 5 or 3 give 1.
        return PlayerPrefsManager.SpawnTime > 5 ? 0 : 1;
    }

    private static SpawnBox instance = null;
}
