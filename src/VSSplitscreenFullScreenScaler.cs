/*
 * When cloned for splitscreen, shrinks this element to 40 percent on X and Y, leaving Z and its
 * position unchanged.
 */
using UnityEngine;

public class VSSplitscreenFullScreenScaler : MonoBehaviour, IVisualNotifyClonedForSplitscreen
{
    void IVisualNotifyClonedForSplitscreen.OnClonedForSplitscreen()
    {
        var rt = GetComponent<RectTransform>();
        rt.localScale = new Vector3(0.4f, 0.4f, 1.0f);
    }
}
