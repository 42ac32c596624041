/*
 * Shows one cat's picture and name with a share button. ShowSharePhoto stores a clamped id, fills
 * the image and name, and slides the popup in, and the share click passes that stored ID to
 * HCanvasShare.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PopupSharePhoto : Popup
{
    [SerializeField]
    private Image ImageCatIcon;
    [SerializeField]
    private Text TextName;
    [SerializeField]
    private GameObject ButtonShare;
    [SerializeField]
    private GameObject ButtonClose;
    [SerializeField]
    private PopupLDShareImage _PopupShareImageScript;

    private int ID;

    private void Start()
    {
        AddClickEvent(ButtonShare, OnClickEvent);
        AddClickEvent(ButtonClose, OnClickEvent);
    }

    public void ShowSharePhoto(int id)
    {
        ID = id;
        // The id is clamped to 1..max level: 0 becomes 1, and max level + 3 becomes max level.
        if (ID < 1)
        {
            ID = 1;
        }
        if (ID > GameInfo.Instance.GetGameMaxLevel())
        {
            ID = GameInfo.Instance.GetGameMaxLevel();
        }
        ImageCatIcon.sprite = AllCatSprite.Instance.GetCatSprite(ID);
        // The name lookup also takes the active scene's build index.
        TextName.text = CatManager.Instance.Name(ID, SceneManager.GetActiveScene().buildIndex);
        MoveInScreen();

         // Share is shown only when the share switch is on.
         ButtonShare.SetActive(HSwitchManager.Instance.isShareEnable);
      
    }

    private void OnClickEvent(GameObject gameObjectClick)
    {
        if (gameObjectClick.Equals(ButtonShare))
        {
            MusicManager.Instance.PlaySound(SoundName.Buttons);
            HCanvasShare.Show(HCanvasShare.Type.Cat, ID, "7", null, null);
        }
        else if (gameObjectClick.Equals(ButtonClose))
        {
            MusicManager.Instance.PlaySound(SoundName.Buttons);
            MoveOutScreen();
        }
    }
}
