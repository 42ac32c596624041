/*
 * One flower slot in a guest's request panel. SetData stores the flower id and required count,
 * shows the plant icon and an "x" count, and colors the count white or red from the shop stock at
 * that moment. IsEnough rechecks live stock on each call and treats a hidden slot as satisfied, so
 * ShopGuest can check every slot without knowing which rows are in use.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopGuestUIItem : MonoBehaviour {
    [Header("Flower Requirement")]
    public Image imgFlower;
    public Text txtCount;

    private int flowerId;
    private int reqnumber;

    private GameObject _myGameObject;

    public int FlowerId {  get { return flowerId; } }

    public GameObject myGameObject
    {
        get
        {
            if (_myGameObject == null)
            {
                _myGameObject = transform.gameObject;
            }

            return _myGameObject;
        }
    }

    public void SetData(int flowerId, int number)
    {
        this.flowerId = flowerId;
        this.reqnumber = number;
        int defaultNumber = Singleton<HBusinessShopManager>.Instance.GetPlantCount(flowerId);
        // Equal counts are enough: 3 in stock for a request of 3 shows white.
        if (defaultNumber >= number)
        {
            this.txtCount.color = Color.white;
        }
        else
        {
            this.txtCount.color = Color.red;
        }
        this.txtCount.text = "x" + number.ToString();
        Sprite spt = Singleton<HBusinessPlantManager>.Instance.GetPlantIcon(flowerId, 1);
        this.imgFlower.sprite = spt;
    }

    public bool IsEnough()
    {
        if(myGameObject.activeSelf == false)
        {
            return true;
        }

        int count = Singleton<HBusinessShopManager>.Instance.GetPlantCount(flowerId);
        if(count >= reqnumber)
        {
            return true;
        }

        return false;
    }
}
