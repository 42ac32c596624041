/*
 * At Start, replaces each original background's sprite with the new-year sprite at the same index.
 */
using UnityEngine;

public class PrironorActivityManager : MonoBehaviour
{
    public GameObject[] originalBackgrounds;
    public GameObject activityBackground;

    public Camera camera;
    public Sprite[] newYearBackgroundsSprite;

    public Color backgroundColor;

    private void Start() {
        // Backgrounds
        for(int i = 0; i < originalBackgrounds.Length; i++) {
            // The sprite array must be at least as long as the background array, and each
            // background needs a SpriteRenderer.
            originalBackgrounds[i].GetComponent<SpriteRenderer>().sprite = newYearBackgroundsSprite[i];
        }
    }
}
