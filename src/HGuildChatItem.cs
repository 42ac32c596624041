/*
 * Renders one row of a recycled guild chat list. OnRenderer reads the bound GuildMessage and shows
 * exactly one of three layouts: a system line, the local player's bubble, or another player's
 * bubble. It then hands the chosen group to _UpdateGroup to fill in. Every render sets the
 * visibility of all three layouts, so a reused row keeps nothing from the message it showed
 * before.
 */
using UnityEngine;
using UnityEngine.UI;
using Weldenex;
using System;

public class HGuildChatItem : DynamicInfinityItem
{
    [SerializeField]
    HGuildChatItemGroup _groupMe;

    [SerializeField]
    HGuildChatItemGroup _groupOther;

    [SerializeField]
    GameObject _groupSystem;

    [SerializeField]
    Text _txtSystemMsg;

    /// <summary>
    /// An identity of -1 marks a system message, which has only text. Any other identity is split
    /// by comparing the sender pid with the local player ID.
    /// </summary>
    protected override void OnRenderer()
    {
        GuildMessage data = GetData<GuildMessage>();
        if (data.identity == -1)
        {
            _groupSystem.SetActive(true);
            _groupMe.container.SetActive(false);
            _groupOther.container.SetActive(false);

            _txtSystemMsg.text = data.msg;
        }
        else
        {
            if (data.pid == PlayerPrefsManager.PlayerID)
            {
                _groupSystem.SetActive(false);
                _groupMe.container.SetActive(true);
                _groupOther.container.SetActive(false);

                _UpdateGroup(_groupMe, data);
            }
            else
            {
                _groupSystem.SetActive(false);
                _groupMe.container.SetActive(false);
                _groupOther.container.SetActive(true);

                _UpdateGroup(_groupOther, data);
            }
        }
        
    }

    void _UpdateGroup(HGuildChatItemGroup group, GuildMessage data)
    {
        // For the local player's own messages, the avatar and name come from the current profile
        // rather than the message. A profile change therefore shows up on old own messages too.
        group.imgAvatar.sprite = SingletonMono<AllCatSprite>.Instance.GetCatSprite(data.pid == PlayerPrefsManager.PlayerID ? Singleton<HUserProfileManager>.Instance.profile.avatar : data.img);
        group.txtName.text = data.pid == PlayerPrefsManager.PlayerID ? Singleton<HUserProfileManager>.Instance.profile.nickName : data.nick;
        group.txtTime.text = data.time;
        group.txtMsg.text = data.msg;
        // The bubble width is the measured text width plus 60 of padding. For example, text
        // measuring 200 gives a 260-wide background.
        group.transMsgBG.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _GetTextWidth(group.txtMsg, data.msg) + 60f);


        // Only identity 1 shows the title image. Identity 0 and any other value hide it.
        if (data.identity == 1)
        {
            group.imgTitle.enabled = true;
        }
        else
        {
            group.imgTitle.enabled = false;
        }
    }

 /// <summary>
 /// Gets the single-line preferred width of the string and divides it by pixelsPerUnit to get rect
 /// units. The result is capped at the text rect's width, so long messages wrap inside the rect
 /// instead of widening the bubble. Example: preferred 900, pixelsPerUnit 1, rect width 500 gives
 /// 500, so the bubble is 560.
 /// </summary>
 float _GetTextWidth(Text text, string data)
    {
        TextGenerator gen = text.cachedTextGeneratorForLayout;
        TextGenerationSettings genSettings = text.GetGenerationSettings(Vector2.zero);

        return Mathf.Min(gen.GetPreferredWidth(data, genSettings) / text.pixelsPerUnit, text.rectTransform.sizeDelta.x);
    }

    /// <summary>
    /// Serializable so that the me and other layouts can each be wired up in the Inspector as a set
    /// of references.
    /// </summary>
    [Serializable]
    public class HGuildChatItemGroup
    {
        public GameObject container;
        public Image imgAvatar;
        public Text txtName;
        public Image imgTitle;
        public Text txtTime;
        public RectTransform transMsgBG;
        public Text txtMsg;
    }
}
