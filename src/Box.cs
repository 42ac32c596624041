/*
 * Drives a tappable box on the board that opens into a cat or hands off to a popup, chosen by its
 * type. SetBoxData is the setup call: it parents the box under its sit, records type, level and
 * the two sit transforms, picks the sprite, and starts the drop animation, which then loops a
 * periodic shake. A click runs OnClick, which either opens the box directly through CommonDo or
 * passes the box to PopupManager. CommonDo spawns a cat at the stored level, updates
 * CatObjectGroup and counters, and destroys the box.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
public class Box : MonoBehaviour
{
    [SerializeField]
    Transform BoxTransform;
    [SerializeField]
    SpriteRenderer BoxSpriteRenderer;
    [SerializeField]
    Sprite[] BoxSprite = new Sprite[3];
    [SerializeField]
    GameObject CatPrefab;
    [SerializeField]
    GameObject ParitcleOpenBox;
    public int BoxType { get; private set; }
    public int SpawnLevel;
    public Transform BoxSit;
    public Transform CatSit;
    // Start is called before the first frame update
    void Start()
    {

    }
    void OnClick()
    {
        // Clicks are ignored while another page is showing or the tutorial runs; TutorialCommonDo
        // is how the tutorial opens a box past this guard.
        if (SingletonMono<PopupManager>.Instance.HasOtherPageShow() || PlayerPrefsManager.IsRunTutorial)
        {
            return;
        }


        // Type 0 opens at once. Types 1 and 2 go to the slot popup, type 3 goes to the ornament
        // popup only when ornaments can be upgraded, type 4 goes to the gold popup, and any other
        // type does nothing.
        if (BoxType == 0)
        {
            CommonDo();
        }
        else if (BoxType == 1 || BoxType == 2)
        {
            SingletonMono<PopupManager>.Instance.ShowPopupSlotBox(BoxType, CatSit, BoxSit, gameObject);
        }
        else if (BoxType == 3)
        {
            if (Singleton<OrnamentManager>.Instance.IsCanUpgradeOrnaments())
            {
                SingletonMono<PopupManager>.Instance.ShowPopupOrnamentSlotBox(gameObject);
            }
            else
            {
                SingletonMono<PopupManager>.Instance.ShowPopupSlotBox(BoxType, CatSit, BoxSit, gameObject);
            }
        }
        else if (BoxType == 4)
        {
            SingletonMono<PopupManager>.Instance.ShowHPopup("PopupGoldBox", gameObject);
        }
    }
    public void SetBoxData(int boxType, int spawnLevel, Transform boxSit, Transform catSit)
    {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.BoxShow);
        // The box is parented first so the drop animation's local positions are relative to the
        // sit.
        BoxTransform.SetParent(boxSit);
        StartCoroutine(PlayDrop());
        BoxType = boxType;
        // Types below 0 or above 5 fall back to 0.
        if (BoxType > 5 || BoxType < 0)
        {
            BoxType = 0;
        }

        SpawnLevel = spawnLevel;
        // The checks run in this order, so MinLevel wins over the game max. For example,
        // spawnLevel 0 with max 30 and MinLevel 4 becomes 1, stays 1, then ends as 4.
        if (SpawnLevel < 1)
        {
            SpawnLevel = 1;
        }
        if (SpawnLevel > SingletonMono<GameInfo>.Instance.GetGameMaxLevel()) 
        {
            SpawnLevel = SingletonMono<GameInfo>.Instance.GetGameMaxLevel();
        }
        if (SpawnLevel < PlayerPrefsManager.MinLevel)
        {
            SpawnLevel = PlayerPrefsManager.MinLevel;
        }
        BoxSit = boxSit;
        CatSit = catSit;
        BoxSpriteRenderer.sprite = BoxSprite[BoxType];
    }
    /// <summary>
    /// The box starts 0.25 units above the sit, falls to it over 0.15s, bounces up to 0.0625, and
    /// settles back before the shake loop starts.
    /// </summary>
    IEnumerator PlayDrop() {
        BoxTransform.localPosition = Vector3.up * 0.25f;
        BoxTransform.DOLocalMove(Vector3.zero, 0.15f);
        yield return new WaitForSeconds(0.15f);

        BoxTransform.DOLocalMove(Vector3.up * 0.0625f, 0.15f);
        yield return new WaitForSeconds(0.15f);

        BoxTransform.localPosition = Vector3.up * 0.0625f;
        BoxTransform.DOLocalMove(Vector3.zero, 0.15f);
        yield return new WaitForSeconds(0.15f);

        StartCoroutine(PlayShake());
    }

    /// <summary>
    /// Every 3 seconds the box plays a brief left-right wobble of about 5 degrees. The loop never
    /// exits on its own, so it ends only when the object is destroyed.
    /// </summary>
    IEnumerator PlayShake() {
        while (true) {
            yield return new WaitForSeconds(3);
            // The rotation is reset before and after each wobble so any drift from the tweens does
            // not build up.
            BoxTransform.localRotation = Quaternion.identity;
            BoxTransform.DORotate(Vector3.forward * (-5), 0.05f);
            yield return new WaitForSeconds(0.05f);
            BoxTransform.DORotate( Vector3.zero , 0.05f);
            yield return new WaitForSeconds(0.05f);
            BoxTransform.DORotate( Vector3.forward * (5) , 0.05f);
            yield return new WaitForSeconds(0.05f);
            BoxTransform.DORotate(Vector3.zero * (-5) , 0.05f);
            yield return new WaitForSeconds(0.05f);

            BoxTransform.DORotate(Vector3.forward * (-5), 0.05f);
            yield return new WaitForSeconds(0.05f);
            BoxTransform.DORotate(Vector3.zero, 0.10f);
            yield return new WaitForSeconds(0.05f);
            BoxTransform.DORotate(Vector3.forward * (5), 0.05f);
            yield return new WaitForSeconds(0.05f);
            BoxTransform.DORotate(Vector3.zero  , 0.05f);
            yield return new WaitForSeconds(0.05f);

            BoxTransform.localRotation = Quaternion.identity;

        }

    }

    public void OnMouseDown()
    {
        OnClick();
    }

    public void TutorialCommonDo() {
        CommonDo();
    }

    void CommonDo() {
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.OpenBox);
        // The cat takes this box's level and both sit transforms. The particle effect then appears
        // at the cat's position.
        var cat = Instantiate(CatPrefab);
        cat.GetComponent<Cat>().SetCatData(SpawnLevel, CatSit, BoxSit);
        SingletonMono<CatObjectGroup>.Instance.SaveGroupState();
        Instantiate(ParitcleOpenBox, cat.transform.position, Quaternion.Euler(-90, 0, 0));
        PlayerPrefsManager.OpenBoxTimes++;
        SingletonMono<CatObjectGroup>.Instance.CheckNoMoreMove();
        Destroy(gameObject);
        SingletonMono<CatObjectGroup>.Instance.CheckAutoCombine();

        TrackUtil.CustomEvent("common_box", PlayerPrefsManager.OpenBoxTimes.ToString(), string.Empty, string.Empty);
    }

    /// <summary>
    /// This sets SpawnLevel to the current PlayerPrefsManager.MinLevel.
    /// </summary>
    public void IAPUpgradeLevel() {
        SpawnLevel = PlayerPrefsManager.MinLevel;
    }

    /// <summary>
    /// Like IAPUpgradeLevel, this sets SpawnLevel to MinLevel.
    /// </summary>
    public void IAPDegrateLevel() {
        SpawnLevel = PlayerPrefsManager.MinLevel;
    }
}
