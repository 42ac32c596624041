/*
 * Debug panel for adding levels, money and boxes during play. Start moves the panel into view when
 * IsTestMode is set and far off to the right otherwise, so the controls exist in both cases but
 * can be reached only in test mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestMode : MonoBehaviour
{
    [SerializeField]
    RectTransform TestGroupRectTransform;
    [SerializeField]
    InputField InputFieldLv;
    [SerializeField]
    InputField InputFieldCoin;
    [SerializeField]
    GameObject BoxPrefab;
    [SerializeField]
    bool IsTestMode = false;

    // Use this for initialization
    void Start()
    {
        if (IsTestMode)
        {
            TestGroupRectTransform.anchoredPosition = Vector2.up * 925;
        }
        else
        {
            TestGroupRectTransform.anchoredPosition = Vector2.right * 10000;
        }
    }
    // Update is called once per frame
    void Update()
    {
    }

    public static int[] cheatActionCounters = new int[3] { 0, 0, 0 };

    //添加等级
    public void AddLevel()
    {
        SingletonMono<GameInfo>.Instance.Level++;
    }

    public void AddMoney()
    {
        // float.Parse throws on empty or non-numeric text, so the field must hold a number before
        // the button is used.
        float d = float.Parse(InputFieldCoin.text);
        SingletonMono<GameInfo>.Instance.Money += d;
    }
    public void SpawnCat()
    {
        int lv = int.Parse(InputFieldLv.text);
        // Levels outside 1 to the game's maximum are ignored without feedback.
        if (lv < 1 || lv > SingletonMono<GameInfo>.Instance.GetGameMaxLevel())
        {
            return;
        }
        for (int i = 0; i < SingletonMono<CatObjectGroup>.Instance.CatStandList.Count; i++)
        {
            // Picks the first stand with neither a cat nor a box, places one box there and saves
            // the group state. When every stand is occupied, nothing happens.
            if (SingletonMono<CatObjectGroup>.Instance.CatStandList[i].CatSit.childCount <= 0 &&
                SingletonMono<CatObjectGroup>.Instance.CatStandList[i].BoxSit.childCount <= 0)
            {
                var boxObj = Instantiate(BoxPrefab);

                boxObj.GetComponent<Box>().SetBoxData(0, lv, SingletonMono<CatObjectGroup>.Instance.CatStandList[i].BoxSit,
                    SingletonMono<CatObjectGroup>.Instance.CatStandList[i].CatSit);
                SingletonMono<CatObjectGroup>.Instance.SaveGroupState();
                break;
            }
        }
    }

    public static void ShowCheatPanel()
    {
        // Relies on an object named TestGroup; GameObject.Find returns null when none is active.
        var cheatObj = GameObject.Find("TestGroup");
        cheatObj.transform.localPosition = new Vector3(0, 600, 0);
    }
}
