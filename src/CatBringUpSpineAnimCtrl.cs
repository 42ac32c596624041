/*
 * Plays every animation in a Spine SkeletonGraphic's skeleton data one after another and wraps
 * back to the first. Each animation is set without looping, so its Complete event fires and
 * setAnimationShow advances the index.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class CatBringUpSpineAnimCtrl : MonoBehaviour {

    SkeletonGraphic skeGraphics;
    Spine.Animation[] allAnims;

    int currentIndex;

    void Awake()
    {
        skeGraphics = GetComponent<SkeletonGraphic>();
        skeGraphics.AnimationState.Complete += setAnimationShow;
        // The animation list comes from the skeleton data asset, so the order follows the skeleton
        // data.
        var anims = skeGraphics.SkeletonDataAsset.GetAnimationStateData().skeletonData.Animations;
        if (anims != null)
        {
            allAnims = anims.Items;
        }
        currentIndex = 0;
        PlayAnim(0);
    }

    void PlayAnim(int index)
    {
        // Out-of-range or missing animations are skipped without playing anything.
        if (allAnims != null && allAnims.Length > index)
        {
            skeGraphics.AnimationState.SetAnimation(0, allAnims[index].Name, false);
        }
    }

    void setAnimationShow(TrackEntry trackEntry){
        if (allAnims != null)
        {
            currentIndex++;
            // Wraps the index; with three animations the order is 0, 1, 2, 0 and so on.
            currentIndex = currentIndex % allAnims.Length;
            PlayAnim(currentIndex);
        }
    }
}
