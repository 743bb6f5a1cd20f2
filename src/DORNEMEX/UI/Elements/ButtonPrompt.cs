namespace DORNEMEX.UI.Elements
{
	using TMPro;
	using UI.MachUI;
	using UnityEngine;
	using UnityEngine.UI;

	[DisallowMultipleComponent]
	public class ButtonPrompt : MonoBehaviour
	{
		public void SetPrompt(string text, string image)
		{
			SetButtonPromptText(text);
			SetButtonPromptImage(image);
		}

		public void SetButtonPromptText(string text)
		{
			m_Text.text = text;
			Animatable.Start(m_textAnimatables, text);
		}

		public void SetButtonPromptImage(string image)
		{
			m_Image.sprite = UIInputGuide.Instance.GetSprite(image);
		}

		/// <summary>
		/// Show and hide differ: showing only activates the GameObject, while hiding keeps it
		/// active and sets the CanvasGroup alpha to zero.
		/// </summary>
		public void ShowWithNoAnimation( bool show )
		{
			if (show)
				gameObject.SetActive(true);
			else
			{
				Animatable.SkipToStart(m_textAnimatables);
				SetOpacityZero();
			}
		}

		/// <summary>
		/// Toggles the child groups; the root object stays active.
		/// </summary>
		public void ShowImageAndText(bool show)
		{
			m_imageGroup.gameObject.SetActive(show);
			m_textGroup.gameObject.SetActive(show);

			if( show)
				Animatable.Start(m_textAnimatables);
			else
				Animatable.SkipToStart(m_textAnimatables);
		}

		public void SetOpacityZero()
		{
			// Looked up once and cached. Needs a CanvasGroup on this same GameObject.
			if (null == _cg)
				_cg = gameObject.GetComponent<CanvasGroup>();
			_cg.alpha = 0f;
		}

		private CanvasGroup _cg;

		[SerializeField] private TextMeshProUGUI m_Text;
		[SerializeField] private Image m_Image;
		[SerializeField] private Animatable[] m_textAnimatables = null;
		[SerializeField] private RectTransform m_textGroup = null;
		[SerializeField] private RectTransform m_imageGroup = null;
	}
}
