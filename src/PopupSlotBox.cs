/*
 * Opens a box by spinning a slot, then turns the box into a cat. ShowSlotBox stores the box and
 * its two seats, picks the cat level and starts the spin coroutine. _isPlaying keeps the receive
 * button from acting until the spin has shown the cat's sprite and name. Receiving spawns a cat at
 * the stored seats, destroys the box, saves the board and counts the opening, then checks for
 * moves and auto-combine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Opens a rare (1), gift (2) or ornament-fallback (3) box: a slot spin shows which cat is inside,
/// and the cat takes the box's place when the player receives it.
/// </summary>
public class PopupSlotBox : Popup
{
    [SerializeField]
    private GameObject CatPrefab;
    [SerializeField]
    private Animator _slotAnimator;
    [SerializeField]
    private Image _imgCat;
    [SerializeField]
    private Text _txtName;
    [SerializeField]
    private Button _btnReceive;

    private GameObject _readyBox;
    private Transform _catSit;
    private Transform _boxSit;
    private int _level;
    private bool _isPlaying;

    private void Start()
    {
        _btnReceive.onClick.AddListener(_OnClickBtnReceive);
    }

    public void ShowSlotBox(int boxType, Transform targetCatSit, Transform targetBoxSit, GameObject readyBox)
    {
        _readyBox = readyBox;
        _catSit = targetCatSit;
        _boxSit = targetBoxSit;
        // A rare box already holds its level; the others roll the rare box's range, 1 to 4 above
        // the spawn level.
        Box box = readyBox != null ? readyBox.GetComponent<Box>() : null;
        // Random.Range with ints leaves out its upper bound, so with MinLevel 3 the roll is 4 to
        // 7. A rare box whose object has no Box component rolls as well.
        _level = boxType == 1 && box != null ? box.SpawnLevel
            : Random.Range(PlayerPrefsManager.MinLevel + 1, PlayerPrefsManager.MinLevel + 5);
        // The clamp keeps the level a valid cat. For example, a roll of 7 with a game max level of
        // 5 gives 5.
        _level = Mathf.Clamp(_level, 1, SingletonMono<GameInfo>.Instance.GetGameMaxLevel());
        MoveInScreen();
        StartCoroutine(_PlaySlot());
    }

    private IEnumerator _PlaySlot()
    {
        _isPlaying = true;
        _btnReceive.gameObject.SetActive(false);
        _imgCat.enabled = false;
        _txtName.text = string.Empty;
        _slotAnimator.SetBool("Spin", true);
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.SpinStart);
        yield return new WaitForSeconds(1.7f);
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.SpinStop);
        _slotAnimator.SetBool("Spin", false);
        _imgCat.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(_level);
        _imgCat.enabled = true;
        _txtName.text = Singleton<CatManager>.Instance.Name(_level, SceneManager.GetActiveScene().buildIndex);
        _btnReceive.gameObject.SetActive(true);
        _isPlaying = false;
    }

    private void _OnClickBtnReceive()
    {
        if (_isPlaying)
        {
            return;
        }
        MoveOutScreen();
        SingletonMono<MusicManager>.Instance.PlaySound(SoundName.OpenBox);
        // SetCatData places the cat with the seats stored by ShowSlotBox. The box is destroyed
        // only if it still exists.
        var cat = Instantiate(CatPrefab);
        cat.GetComponent<Cat>().SetCatData(_level, _catSit, _boxSit);
        if (_readyBox != null)
        {
            Destroy(_readyBox);
        }
        SingletonMono<CatObjectGroup>.Instance.SaveGroupState();
        // This box-opened counter is the one PopupAchievement shows in achievement slot 3.
        PlayerPrefsManager.OpenBoxTimes++;
        Singleton<HDailyTaskManager>.Instance.IncProgress(HDailyTaskManager.Type.OpenBox);
        SingletonMono<CatObjectGroup>.Instance.CheckNoMoreMove();
        SingletonMono<CatObjectGroup>.Instance.CheckAutoCombine();
    }
}
