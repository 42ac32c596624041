/*
 * Floating red bag that appears every 150 seconds and stays for about 45. Update counts the time,
 * starts the drop animation, switches to the idle animation after one second and drives the
 * countdown text. Reset hides the bag and restarts the cycle, either when the countdown ends or
 * when the bag is tapped; a tap also opens the red bag popup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class UIRedBag : MonoBehaviour
{
    public Animation anim;
    public GameObject btnClose;
    public GameObject btnPlay;
    public GameObject root;

    public Text lbCd;
    public static UIRedBag Instance;

    const float WAIT_TIME = 150.0F;
    private float timer = 0.0f;
    private bool isShowRedBag = false;
    private float idleTimer = 0.0f;
    private bool isPlayIdleAnim = false;

    private float diaoxiaTime = 1.0f;
    private void Awake()
    {
        // A later instance overwrites this static reference.
        Instance = this;
    }

    void Start()
    {
        root.SetActive(false);
        
        EventTriggerListener.Get(btnPlay).onClick += OnClickBtnPlay;
        EventTriggerListener.Get(btnClose).onClick += OnClickBtnClose;
    }

#region UIEvent
    void OnClickBtnPlay(GameObject go)
    {
        Debug.LogError("打开天降红包界面1");
        Reset();

        SingletonMono<PopupManager>.Instance.ShowHPopup("UIRedBagYu", new UIRedBagYu.Data
        {
            dlogID = 37,
            title = "天降红包",
        });
        TrackUtil.CustomEvent("Redbag", "floatingredbag");
    }

    void Reset()
    {
        timer = 0.0f;
        idleTimer = 0.0f;
        isShowRedBag = false;
        isPlayIdleAnim = false;
        root.SetActive(false);
    }

    void OnClickBtnClose(GameObject go)
    {
    }
#endregion

    public  void PlayAnim()
    {
        // Plays only while the bag is due, so calls from elsewhere before the 150 seconds are up
        // do nothing.
        if (anim == null || !isShowRedBag)
        {
            return;
        }

        root.SetActive(true);
        
        anim.Play("redbag");
        TrackUtil.CustomEvent("RedBag", "redpacket");
    }

    public void PlayIdleAnim()
    {
        if (anim == null || !isPlayIdleAnim)
        {
            return;
        }

        root.SetActive(true);

        anim.Play("redbagIdle");
    }

    void Update()
    {
        timer += Time.deltaTime;
        if(timer > WAIT_TIME && !isShowRedBag)
        {
            // Resetting here makes the 150 seconds count from this moment; Reset clears it again
            // when the bag goes away.
            timer = 0.0f;
            isShowRedBag = true;
            PlayAnim();
        }


        if (isShowRedBag)
        {
            idleTimer += Time.deltaTime;
            if(idleTimer > diaoxiaTime && !isPlayIdleAnim)
            {
                isPlayIdleAnim = true;
                PlayIdleAnim();
            }

            // With diaoxiaTime 1 this is 46 minus the idle time, truncated toward zero; at 45.5
            // seconds it is (int)0.5 = 0, so the bag resets once the idle time passes 45.
            int left = (int)(45f - idleTimer + diaoxiaTime);

            lbCd.text = SystemTools.TimeString(left);

            if (left <= 0)
            {
                Reset();
            }
        }
    }
}
