/*
 * Positions and styles one point of a scatterplot. SetData sizes the point's container as a share
 * of the graph height, then sets labels, visibility and highlight colours.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DORNEMEX.UI.Elements.MachElements
{
public class ScatterplotPoint : MonoBehaviour
{

#pragma warning disable 0649 // Never assigned
   [SerializeField]
   RectTransform m_graph;

   [SerializeField]
   RectTransform m_point_container;

   [SerializeField]
   TextMeshProUGUI m_label;

   [SerializeField]
   TextMeshProUGUI m_point_label;

   [SerializeField]
   Image m_point;
#pragma warning restore 0649

   public void SetData(float value, string label, string point_label, bool is_highlighted, bool show_point = true, bool show_point_label = false)
   {
      // Height is graph height times (1 - value), so value belongs in 0..1. For a 200-unit graph,
      // value 0.25 gives 150 and value 1 gives 0.
      m_point_container.sizeDelta = new Vector2(m_point_container.sizeDelta.x, m_graph.sizeDelta.y * (1.0f - value));
      m_label.text = label;
      m_point_label.text = point_label;
      m_point.gameObject.SetActive(show_point);
      // Highlighted points are drawn at 1.5 times normal size.
      m_point.transform.localScale = is_highlighted? new Vector3(1.5f, 1.5f, 1f) : new Vector3(1f, 1f, 1f);
      m_point_label.gameObject.SetActive(show_point_label);

      m_label.color = is_highlighted ? MachStyleSupplier.graphPointColorHighlighted : MachStyleSupplier.graphLabelColor;
      m_point.color = is_highlighted ? MachStyleSupplier.graphPointColorHighlighted : MachStyleSupplier.graphPointColor;
      m_point_label.color = is_highlighted ? MachStyleSupplier.graphPointColorHighlighted : MachStyleSupplier.graphPointColor;
   }
}

}
