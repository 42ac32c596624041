/*
 * Lets the player switch between two looks of the furniture piece currently being tried, then
 * confirm the choice. Each item's button sends its index to HApartmentManager.TryFurnitureAce.
 * UpdateContent redraws icons and highlights from the manager's try state, and during the
 * furniture tutorial it starts looping arrow tweens. OnClickBtnOK stops those tweens, advances the
 * tutorial, may show one follow-up popup, equips the chosen look and then resets the try state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HAdjustFurnitureAce : MonoBehaviour
{
    /// <summary>
    /// One selectable look; its position in _items is the look index sent to and read back from the
    /// manager.
    /// </summary>
    [Serializable]
    public class Item
    {
        public Image imgSelected;
        public Image imgSelected2;
        public Image imgIcon;
        public GameObject btnItem;
        public GameObject conArrow;
        /// <summary>
        /// Stays null until UpdateContent creates the looping arrow tween during the tutorial;
        /// OnClickBtnOK kills it.
        /// </summary>
        public Sequence sequence;
    }

    [SerializeField]
    HAdjustFurnitureAce.Item[] _items;

    #region monobehaviour
    void Start()
    {
        for (int i = 0; i < _items.Length; i++)
        {
            // Every item's button shares one handler, which identifies the clicked item by
            // comparing GameObjects.
            EventTriggerListener.Get(_items[i].btnItem).onClick += _OnClickItem;
        }
    }
    #endregion

    #region button
    void _OnClickItem(GameObject go)
    {
        // FindIndex gives -1 when go matches no item's btnItem, so the guard below ignores such
        // clicks.
        int index = Array.FindIndex(_items, delegate (HAdjustFurnitureAce.Item it) { return it.btnItem == go; });
        if (index >= 0)
        {
            // Passes the manager's current furniture id and buy flag back unchanged, so only the
            // chosen look changes, to the clicked index.
            Singleton<HApartmentManager>.Instance.TryFurnitureAce(Singleton<HApartmentManager>.Instance.currentTryFurnitureId, index, Singleton<HApartmentManager>.Instance.isBuyBeforeTryAce);
        }
    }
    #endregion

    #region method
    public void UpdateContent()
    {
        // An id of 0 means nothing is being tried, and then nothing is redrawn.
        if (Singleton<HApartmentManager>.Instance.currentTryFurnitureId > 0)
        {
            HFurnitureData data = Singleton<HApartmentManager>.Instance.GetFurnitureData(Singleton<HApartmentManager>.Instance.currentTryFurnitureId);
            // Only the first two items get icons: index 0 shows the base icon and index 1 the
            // alternative icon, so _items needs at least two entries.
            _items[0].imgIcon.sprite = AllOtherSprite.Instance.GetFurnitureIconSprite(data.icon);
            _items[1].imgIcon.sprite = AllOtherSprite.Instance.GetFurnitureIconSprite(data.aceIcon);
            for (int i = 0; i < _items.Length; i++)
            {
                // Only the item whose index equals the manager's current look shows both selection
                // images; for example, a look of 1 highlights the second item.
                if (i == Singleton<HApartmentManager>.Instance.currentTryFurnitureAce)
                {
                    _items[i].imgSelected.enabled = true;
                    _items[i].imgSelected2.enabled = true;
                }
                else
                {
                    _items[i].imgSelected.enabled = false;
                    _items[i].imgSelected2.enabled = false;
                }
                // Arrows are hidden on every redraw; the tutorial branch below shows them again.
                _items[i].conArrow.SetActive(false);
            }

            // The hint appears only while furniture id 1 is being tried during this tutorial step,
            // which is moved on to the OK step that OnClickBtnOK also accepts.
            if (Singleton<HApartmentManager>.Instance.currentTryFurnitureId == 1 && Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Apartment_FurnitureAce))
            {
                PopupSpecialTutorial.Instance.ShowHand(this.gameObject, new Vector3(60f, 70f, 0), null, false, Vector3.back, 0f);
                Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.Apartment_FurnitureAceOK);

                for (int i = 0; i < _items.Length; i++)
                {
                    Transform trans = _items[i].conArrow.transform;
                    float y = trans.localPosition.y;
                    // Each arrow rises 100 units over 1 second and returns over 1 second, looping
                    // forever, starting from its position at this moment.
                    Sequence s = DOTween.Sequence();
                    s.Append(trans.DOLocalMoveY(y + 100f, 1f).SetEase(Ease.InOutSine));
                    s.Append(trans.DOLocalMoveY(y, 1f).SetEase(Ease.InOutSine));
                    s.SetLoops(-1);
                    _items[i].sequence = s;
                    _items[i].conArrow.SetActive(true);
                }
            }
        }
    }

    public void OnClickBtnOK()
    {
        if (Singleton<HApartmentManager>.Instance.currentTryFurnitureId > 0)
        {
            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
            for (int i = 0; i < _items.Length; i++)
            {
                // Only items that received a tween are touched; killing it stops the bobbing
                // before the arrow is hidden.
                if (_items[i].sequence != null)
                {
                    _items[i].sequence.Kill();
                    _items[i].conArrow.SetActive(false);
                }
            }

            // Either tutorial step counts, so confirming moves on to the book step whether or not
            // the hint was shown.
            if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Apartment_FurnitureAce)
                || Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.Apartment_FurnitureAceOK))
            {
                Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.Apartment_Book);
                TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "furniture_ace", "" + Singleton<HApartmentManager>.Instance.currentTryFurnitureAce, "");
            }

            //当且仅当购买时试用家具弹窗
            if (Singleton<HApartmentManager>.Instance.isBuyBeforeTryAce)
            {
                // At most one popup is shown, checked in this order: the to-be-continue popup when
                // every furniture has a state entry; otherwise the first of Garden, GardenExtend
                // and Study that is still locked while the scene before it is complete.
                if (Singleton<HApartmentManager>.Instance.furnituresState.Count >= Singleton<HApartmentManager>.Instance.furnitures.Length)
                {
                    SingletonMono<PopupManager>.Instance.ShowHPopup("PopupToBeContinue", null);
                }
                else if (!Singleton<HApartmentManager>.Instance.IsUnlocked(HCatSceneManager.ApartmentSceneType.Garden)
                    && Singleton<HApartmentManager>.Instance.IsApartmentSceneComplete(HCatSceneManager.ApartmentSceneType.Default))
                {
                    SingletonMono<PopupManager>.Instance.ShowHPopup("PopupApartmentSceneOpened", HCatSceneManager.ApartmentSceneType.Garden);
                }
                else if (!Singleton<HApartmentManager>.Instance.IsUnlocked(HCatSceneManager.ApartmentSceneType.GardenExtend)
                    && Singleton<HApartmentManager>.Instance.IsApartmentSceneComplete(HCatSceneManager.ApartmentSceneType.Garden))
                {
                    SingletonMono<PopupManager>.Instance.ShowHPopup("PopupApartmentSceneOpened", HCatSceneManager.ApartmentSceneType.GardenExtend);
                }
                else if (!Singleton<HApartmentManager>.Instance.IsUnlocked(HCatSceneManager.ApartmentSceneType.Study)
                    && Singleton<HApartmentManager>.Instance.IsApartmentSceneComplete(HCatSceneManager.ApartmentSceneType.GardenExtend))
                {
                    SingletonMono<PopupManager>.Instance.ShowHPopup("PopupApartmentSceneOpened", HCatSceneManager.ApartmentSceneType.Study);
                }
            }
            // Equips using the manager's current id and look before the call below passes id 0,
            // look 0 and no buy flag.
            Singleton<HApartmentManager>.Instance.EquipFurniture(Singleton<HApartmentManager>.Instance.currentTryFurnitureId, Singleton<HApartmentManager>.Instance.currentTryFurnitureAce, 0);
            Singleton<HApartmentManager>.Instance.TryFurnitureAce(0, 0, false);
        }
    }
    #endregion
}
