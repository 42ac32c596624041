/*
 * Displays one RewardItem as an icon, picked from _sprites by the reward id, plus a count label.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineRewardItem : MonoBehaviour
{
    [SerializeField] private Image _imgIcon ;
    [SerializeField] private Text _txtTitle ;
    [SerializeField] private Sprite[] _sprites;

    public void setItemData(RewardItem ItemData)
    {
        _imgIcon.sprite = _sprites[ItemData.id];
        // Counts under 10000 are truncated to whole numbers, so 2500.7 shows x2500. Larger counts
        // go through SystemTools.ToUnitString.
        if (ItemData.count < 10000)
        {
            _txtTitle.text = "x" + (int)ItemData.count;
        }
        else
        {
            _txtTitle.text = "x" + SystemTools.ToUnitString(ItemData.count);
        }
    }
}
/// <summary>
/// Plain reward record. Its id also indexes the icon sprites and the grant switch in
/// PopupOnlineReward.
/// </summary>
public class RewardItem
{
    public int id;
    public float count;
}
