/*
 * Shop-master cat for one business sub-scene. UpdateContent, called from outside, decides whether
 * its Spine skeleton or a pulsing add button appears, and sets up the shop tutorial when the
 * tutorial is unfinished. Pressing the add button during that tutorial step hands the cat into the
 * shop and moves the tutorial on. OnSecond refreshes the hunger or dead tip, and while the cat is
 * well fed each refresh advances a counter that spawns a speech bubble. The cat button opens the
 * feeding popup only in the shop after the upper shelf is complete.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;

public class HBusinessMaster: MonoBehaviour
{
    [SerializeField]
    Button          _btnAdd;

    [SerializeField]
    SkeletonGraphic _skeleton;

    [SerializeField]
    HCatSceneManager.BusinessSceneType _sceneType;

    [SerializeField]
    GameObject      _conTip;

    [SerializeField]
    Image           _imgHunger;

    [SerializeField]
    Image           _imgDead;

    [SerializeField]
    Button          _btnCat;

    [SerializeField]
    GameObject      _prefabBubble;

    /// <summary>
    /// Counts bubble-timer steps, adding one per _UpdateBubble call, compared against
    /// _nextBubbleDuration.
    /// </summary>
    float           _time;
    float           _nextBubbleDuration;

    // ----------------------------------------------
    void Start()
    {
        _btnAdd.onClick.AddListener(_OnClickBtnAdd);
        _btnCat.onClick.AddListener(_OnClickBtnCat);
        // The float Random.Range gives 10 to 15, so the first bubble target lies between 17 and 22
        // steps.
        _nextBubbleDuration = UnityEngine.Random.Range(10f, 15f) + 7f;
    }

    void _OnClickBtnCat()
    {
        if (_sceneType == HCatSceneManager.BusinessSceneType.Shop
            && Singleton<HBusinessShopManager>.Instance.states.isCompleteUpperShelf) {

            SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);
            SingletonMono<PopupManager>.Instance.ShowHPopup("PopupFeedShopCat");

            TrackUtil.CustomEvent("flowershop", "cat_feed");
        }   
    }

    void _OnClickBtnAdd()
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.Buttons);

        // HSpecialTutorial ------------------------------
        if (Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.BShop)) {
            Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.None);
            PopupSpecialTutorial.Instance.Close();
            
            TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "cat_flowershop", "4");
            SingletonMono<PopupManager>.Instance.ShowHPopup("PopupAlertShopMaster", new PopupAlert.Data() {
                content = HLocalizationManager.Localize("tutorial_bshop_masterin_inalert"),
                labelYes = HLocalizationManager.Localize("btn_shop_master"),
                labelNo = null,
                onYesCallback = () => {
                    // Confirming moves cat 1 into the shop scene and marks the BShop tutorial
                    // complete, so the next UpdateContent shows the skeleton instead of the add
                    // button. It then starts and notifies the upper-shelf step.
                    Singleton<CatBringUpManager>.Instance.CatToNewScene(1, HCatSceneManager.BusinessSceneType.Shop);
                    Singleton<HSpecialTutorialManager>.Instance.Complete(HSpecialTutorialType.BShop);

                    TrackUtil.CustomEvent("tutorial" + Singleton<HSpecialTutorialManager>.Instance.route, "cat_flowershop", "5");

                    Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.BShopUpperShelf);
                    Singleton<HSpecialTutorialManager>.Instance.Notify(HSpecialTutorialStep.BShopUpperShelf, null);
                },
                onNoCallback = null
            });
        }
    }

    // ---------------------------------------------------------------
    public void UpdateContent()
    {
        // Layout only changes while this master's sub-scene is current; the tip refresh below runs
        // regardless.
        if(SingletonMono<HCatSceneManager>.Instance.businessSceneType == _sceneType) {
			switch (_sceneType) {
				case HCatSceneManager.BusinessSceneType.Default:
                    // On the default scene the skeleton is visible only while the shop is still
                    // locked.
                    _skeleton.gameObject.SetActive(!Singleton<HBusinessShopManager>.Instance.states.isUnlocked);
                    _btnAdd.gameObject.SetActive(false);
                    break;
				case HCatSceneManager.BusinessSceneType.Shop:
                    if (Singleton<HSpecialTutorialManager>.Instance.IsComplete(HSpecialTutorialType.BShop)) {
                        _skeleton.gameObject.SetActive(true);
                        // The pulse tween is killed before the button is hidden so it does not
                        // keep running on an inactive object.
                        _btnAdd.transform.DOKill();
                        _btnAdd.gameObject.SetActive(false);
                    } else {
                        _skeleton.gameObject.SetActive(false);
                        _btnAdd.gameObject.SetActive(true);
                        _btnAdd.transform.DOKill();
                        // Killing the old tween and resetting the scale first makes each call
                        // start one fresh pulse from 1 to 1.5 and back every second, instead of
                        // stacking tweens or starting mid-pulse.
                        _btnAdd.transform.localScale = Vector3.one;
                        _btnAdd.transform.DOScale(Vector3.one * 1.5f, 1f).SetEase(Ease.InOutSine)
                                .SetLoops(-1, LoopType.Yoyo);


                        Singleton<HSpecialTutorialManager>.Instance.Run(HSpecialTutorialStep.BShop);
                        PopupSpecialTutorial.Instance.ShowHand(_btnAdd.gameObject, new Vector3(60, -80, 0), 
                                "tutorial_bshop_masterin", Vector3.down * 400);
                    }
                    break;
				default:
                    _skeleton.gameObject.SetActive(false);
                    _btnAdd.gameObject.SetActive(false);
                    break;
			}
        }
        _UpdateTip();
    }

    public void OnSecond()
    {
        _UpdateTip();   
    }

    void _UpdateTip()
    {
        // The tip applies only to the shop master, only in Business mode on its own scene, and
        // only once the upper shelf is complete; otherwise it is hidden.
        if (SingletonMono<HCatSceneManager>.Instance.mode == HCatSceneManager.Mode.Business 
            && SingletonMono<HCatSceneManager>.Instance.businessSceneType == _sceneType
            && _sceneType == HCatSceneManager.BusinessSceneType.Shop
            && Singleton<HBusinessShopManager>.Instance.states.isCompleteUpperShelf ) {

            var hunger = Singleton<HBusinessShopManager>.Instance.GetHungerPoint();
            // A hunger of 0 or less shows the dead icon. Up to the "bshop_hunger_point" config
            // value (default 20) shows the hungry icon. For example, 15 shows hungry, while 25
            // hides the tip and advances the bubble timer.
            if (hunger <= 0) {
                _imgDead.enabled    = true;
                _imgHunger.enabled  = false;
                _conTip.SetActive(true);
            } else if (hunger <= Singleton<HConfigManager>.Instance.GetOrDefault("bshop_hunger_point", 20)) {
                _imgDead.enabled    = false;
                _imgHunger.enabled  = true;
                _conTip.SetActive(true);
            } else {
                _conTip.SetActive(false);
                _UpdateBubble();
            }
        } else {
            _conTip.SetActive(false);
        }
    }

    void _UpdateBubble()
    {
        // When the count passes the target, the target is subtracted rather than the count reset,
        // so the fraction carries over. For example, with a target of 18.4 the 19th step leaves
        // 0.6. A new 17–22 target is then drawn, and a bubble is spawned and placed 35 units below
        // this transform.
        if (_prefabBubble != null) {
            ++_time;
            if (_time > _nextBubbleDuration && _nextBubbleDuration > 1) {
                _time -= _nextBubbleDuration;
                _nextBubbleDuration = UnityEngine.Random.Range(10f, 15f) + 7f; // Calm Duration
                var script  = UnityEngine.GameObject.Instantiate(_prefabBubble).GetComponent<HCatBubble>();
                script.UpdateContent(transform, Vector3.down * 35f);
            }
        }
    }
}
