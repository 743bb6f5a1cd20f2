namespace DORNEMEX.UI.Elements
{
	using TMPro;
	using UI.MachUI;
	using UnityEngine;
	using UnityEngine.UI;

	[DisallowMultipleComponent]
	public partial class ButtonPrompt
	{
		public void SetPrompt(string text, string image)
		{
			SetButtonPromptText(text);
			SetButtonPromptImage(image);
		}

		public void SetButtonPromptImage(string image)
		{
			m_Image.sprite = UIInputGuide.Instance.GetSprite(image);
		}

		/// <summary>
		/// Show and hide differ: showing activates the GameObject and restores the alpha, while hiding keeps it
		/// active and sets the CanvasGroup alpha to zero.
		/// </summary>
		public void ShowWithNoAnimation( bool show )
		{
			if (show)
			{
				gameObject.SetActive(true);
				if (null != _cg)
					_cg.alpha = 1f;
			}
			else
			{
				Animatable.SkipToStart(m_textAnimatables);
				SetOpacityZero();
			}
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
