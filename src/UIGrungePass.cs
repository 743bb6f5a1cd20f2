/*
 * At Start, lays a tiled grunge texture over this UI element, clipped to the element's rectangle
 * and placed at a random offset. It builds a mask child that fills the element and puts the grunge
 * image under it, with the sprite chosen by the configured amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGrungePass : MonoBehaviour
{
    private enum Amount
    {
        NONE,
        LIGHT,
        MEDIUM,
        HEAVY,
    };

    [SerializeField] Amount m_grunge_amount = Amount.LIGHT;

    void Start()
    {
        // The mask stretches to fill its parent. Its Image only defines the clip shape, since the
        // graphic is hidden, and ignoreLayout stops layout groups from moving it.
        var mask = add_child(gameObject);
        mask.name = "GrungeMask";
        mask.AddComponent<Image>();
        mask.AddComponent<Mask>().showMaskGraphic = false;
        mask.AddComponent<LayoutElement>().ignoreLayout = true;

        var img = add_child(mask);
        img.name = "GrungeImage";

        RectTransform rect_trans = img.GetComponent<RectTransform>();
        // The anchors are still stretched from add_child, so this makes the image 1024 units wider
        // and taller than the mask.
        rect_trans.sizeDelta = new Vector2(1024, 1024);
        rect_trans.SetAsLastSibling();
        img.AddComponent<LayoutElement>().ignoreLayout = true;
        Image grunge_image = img.AddComponent<Image>();
        // Tiled repeats the sprite across the whole rect instead of stretching it.
        grunge_image.type = Image.Type.Tiled;

        switch(m_grunge_amount)
        {
            case Amount.NONE:   { grunge_image.sprite = MachStyleSupplier.grungeSpriteNone;    break; }
            case Amount.LIGHT:  { grunge_image.sprite = MachStyleSupplier.grungeSpriteLight;   break; }
            case Amount.MEDIUM: { grunge_image.sprite = MachStyleSupplier.grungeSpriteMedium;  break; }
            case Amount.HEAVY:  { grunge_image.sprite = MachStyleSupplier.grungeSpriteHeavy;   break; }
        }

        RectTransform this_rect_trans = gameObject.GetComponent<RectTransform>();
        // Example: a panel whose sizeDelta is 800 by 600 gives bounds of 112 and 212, so the
        // offset is drawn from -112..112 by -212..212.
        float x_bound = (1024 - this_rect_trans.sizeDelta.x) / 2;
        float y_bound = (1024 - this_rect_trans.sizeDelta.y) / 2;
        rect_trans.anchoredPosition = new Vector2(UnityEngine.Random.Range(-x_bound, x_bound), UnityEngine.Random.Range(-y_bound, y_bound));
    }

    private GameObject add_child(GameObject parent, bool fill_parent = true)
    {
        GameObject child = new GameObject();
        // Starts at this object's world position. Assigning transform.parent keeps that world
        // placement, and the scale is reset to one after parenting.
        child.transform.SetPositionAndRotation(this.transform.position, Quaternion.identity);
        child.transform.parent = parent.transform;
        child.transform.localScale = Vector3.one;        
        RectTransform rect_trans = child.AddComponent<RectTransform>();
        // Stretches the anchors to the parent's corners with a zero size delta, so the child
        // matches the parent's rect.
        if (fill_parent)
        {
            rect_trans.anchorMin = Vector2.zero;
            rect_trans.anchorMax = Vector2.one;
            rect_trans.sizeDelta = Vector2.zero;
        }       
        return child;
    }
}
