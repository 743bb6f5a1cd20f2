/*
 * Crossfades between two fill bars, the old one showing the previous value and the new one the
 * update, using the inherited canvas-group fade.
 */
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI
{
	public class FillBarCrossFade : CanvasGroupCrossFade
	{
		#region Serialized Variables
		[UnityEngine.SerializeField] private FillBar m_fillbar_old;
		[UnityEngine.SerializeField] private FillBar m_fillbar_new;
		#endregion

		#region External API
		public void SetFillBar(float count, float total, bool animate)
		{
			// Only refresh the fillbar if the values given are different from the current values
			if (m_fillbar_new.GetFillBarCount() != count || m_fillbar_new.GetFillBarTotal() != total)
			{
				// The new bar's current values are copied to the old bar before being overwritten,
				// so the fade runs from the previous value to the new one.
				m_fillbar_old.SetFillBar(m_fillbar_new.GetFillBarCount(), m_fillbar_new.GetFillBarTotal(), false);
				m_fillbar_new.SetFillBar(count, total, false);
				SetCanvasGroup(animate);
			}
		}
		#endregion
	}
}
