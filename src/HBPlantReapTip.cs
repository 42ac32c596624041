/*
 * Shows a harvest bubble with the plant icon and amount; on reap it hides itself and flies reward
 * icons toward the plant book button. Init fills the bubble and shows it, while OnClick asks the
 * manager to reap the bed first and then calls Reap.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.UI.Utility;

public class HBPlantReapTip : MonoBehaviour
{
    [SerializeField]
    private Image _imgPlant;
    [SerializeField]
    private Text _txtCount;

    private int _quantity;
    private int _bedId;

    public void Init(int bedId, Sprite sprite, int quantity)
    {
        _bedId = bedId;
        _quantity = quantity;
        _imgPlant.sprite = sprite;
        _txtCount.text = "x" + quantity;

        gameObject.SetActive(true);
    }

    public void OnClick()
    {
        // A bed id of 0 or less, which is the value before Init runs, makes the click do nothing.
        if (_bedId > 0)
        {
            HBusinessPlantManager.Instance.ReapBed(_bedId);

            Reap();
        }
    }

    public void Reap()
    {
        gameObject.SetActive(false);

        if (_quantity > 0)
        {
            _FlyReward(_quantity);
            // Zeroed so that a second Reap hides the tip without flying the rewards again.
            _quantity = 0;
        }
    }

    private void _FlyReward(int count)
    {
        MusicManager.Instance.PlaySound(SoundName.CatEarnMoney);

        // One flying icon per three items, so 10 becomes 3; the start FlyData gets count*3 with a
        // floor of 50.
        count /= 3;

        var fromSprite = _imgPlant.sprite;
        var fromPos = _imgPlant.transform.position;
        var toPos = HBusinessHomeUI.instance.uiBPlant.transBook.position;

        FlyUtility.Apply(PopupManager.Instance.canvas, fromSprite, 1000f, count,
            new FlyData(1f, fromPos, Mathf.Max(count * 3f, 50f)),
            new FlyData(1f, toPos, 0f),
            null,
            true);
    }
}
