/*
 * When cloned for splitscreen, scales this HUD element to 60 percent and pulls its anchored
 * position in by the same factor, so (100, -50) becomes (60, -30).
 */
using UnityEngine;

public class VSSplitscreenHUDScaler : MonoBehaviour, IVisualNotifyClonedForSplitscreen
{
    void IVisualNotifyClonedForSplitscreen.OnClonedForSplitscreen()
    {
        float scale = 0.6f;
        RectTransform rt = GetComponent<RectTransform>();
        rt.localScale = new Vector3(scale, scale, 1.0f);

        Vector2 pos = rt.anchoredPosition;
        pos.x *= scale;
        pos.y *= scale;
        rt.anchoredPosition = pos;
    }
}
