/*
 * Cycles a Spine SkeletonGraphic through a fixed list of one-shot animations. It starts from the
 * first entry only while the shelving tutorial runs, and otherwise from the second. Each
 * completion advances to the next entry and wraps to index 1, so the first animation plays at most
 * once per enable.
 */
using UnityEngine;
using Spine.Unity;

public class HCatMasterAnimCtrl : MonoBehaviour
{
    private int _index;
    private string[] _allAnimations = { "mao_dianzhang", "mao_dun", "mao_zhanli" };
    private SkeletonGraphic _skeleton;

    void Awake()
    {
        _skeleton = GetComponent<SkeletonGraphic>();
        _skeleton.AnimationState.Complete += _OnAnimationComplete;
    }

    void OnEnable()
    {
        _index = Singleton<HSpecialTutorialManager>.Instance.IsRunning(HSpecialTutorialStep.BShopUpperShelf) ? 0 : 1;
        _PlayAnim(_index);
    }

    private void _PlayAnim(int index)
    {
        if (_allAnimations != null && _allAnimations.Length > index)
        {
            _skeleton.AnimationState.SetAnimation(0, _allAnimations[index], false);
        }
    }

    private void _OnAnimationComplete(Spine.TrackEntry trackEntry)
    {
        if (_allAnimations != null)
        {
            _index = _index + 1;
            if (_index >= _allAnimations.Length)
            {
                _index = 1;
            }
            _PlayAnim(_index);
        }
    }
}
