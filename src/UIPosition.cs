/*
 * Converts between main-camera world positions and local positions inside a RectTransform, going
 * through viewport coordinates.
 */
using UnityEngine;
using UnityEngine.Events;

public class UIPosition
{
    /// <summary>
    /// World物件座標轉換UI座標
    /// </summary>
    public static Vector2 WorldToUI(RectTransform r, Vector3 pos)
    {
        // To Viewport
        var viewportPos = (Vector2)Camera.main.WorldToViewportPoint(pos);
        // (0~1) to (-1~1)
        var result = (viewportPos - r.pivot) * 2f;
        // 区域
        float x_size = r.rect.width/2f;
        float y_size = r.rect.height/2f;
        // For example, viewport x 0.75 with pivot 0.5 becomes 0.5, and times half of an 800 width
        // gives 200.
        return new Vector2(result.x * x_size, result.y * y_size);
    }

    /// <summary>
    /// UI座標轉成World座標
    /// </summary>
    public static Vector3 UIToWorld(RectTransform r, Vector3 uiPos)
    {
        // 区域
        float x_size = r.rect.width / 2;
        float y_size = r.rect.height / 2;
        // UI座標轉成(-1~1)
        Vector3 viewportPos = new Vector3((uiPos.x/x_size + 1)/2, (uiPos.y/y_size + 1)/2, uiPos.z);
        // Unlike WorldToUI there is no pivot term: 200 in an 800-wide rect gives (200/400+1)/2 =
        // 0.75.
        return Camera.main.ViewportToWorldPoint(viewportPos);
    }
}
