/*
 * Keeps this object's LayoutElement minimum width equal to the width of its first child's
 * RectTransform. It checks every frame and writes only when the width differs from the last one
 * seen, which starts at 115.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParentRectSizer : MonoBehaviour
{
    float m_child_width;
    float m_old_width = 115;
    Transform m_child_transform;
    LayoutElement m_layout_element;

    void Start()
    {
        m_child_transform = transform.GetChild(0).transform;
        m_layout_element = GetComponent < LayoutElement>();
    }
    void Update()
    {
        m_child_width = m_child_transform.GetComponent<RectTransform>().sizeDelta.x;

        if(m_old_width != m_child_width)
        {
            m_layout_element.minWidth = m_child_width;
            m_old_width = m_child_width;
        }
    }
}
