/*
 * Shows a controller-button icon beside a text label and keeps both in step with the serialized
 * button and text fields. The class runs in edit mode, and the base element reruns Start from
 * OnValidate when not playing, so inspector edits reach UpdateData straight away. At run time the
 * object turns itself off on enable when the platform's command-line options ask for prompts to be
 * hidden. SetGrayscale swaps the image material, text colour and group alpha to show a prompt as
 * disabled.
 */
namespace DORNEMEX.UI.Elements
{
    using UnityEngine;

    using Utility;

    using DORNEMEX.Input;
    using DORNEMEX.Types;
    using DORNEMEX.UI.Elements.MachElements;
    using DORNEMEX.AudioSystem;

    using TMPro;

    using UnityEngine.UI;

    using UnityEngine.EventSystems;

    [ExecuteInEditMode]
    public partial class ButtonPrompt : AButtonElement, IButtonPromptElement
    {
        public string buttonPromptText = "New Prompt";
        public DORNEMEX.Input.CONTROLLER_BUTTONS buttonPromptButton;
        [HideInInspector]
        public ButtonPromptImage myButtonImage;
        [HideInInspector]
        public TextMeshProUGUI myTextField;
        [HideInInspector]
        public Image myImage;
        [HideInInspector]
        public LayoutElement myLayoutElement;


        private void OnEnable()
        {
            // The instance check comes first so that enables with no platform proxy yet, such as
            // in the editor, never touch platformFeatures.
            if( BaseSingleton<PlatformProxy>.isInstantiated &&
                PlatformProxy.platformFeatures.GetCommandLineParams().ShouldHideButtonPrompts() )
            {
                gameObject.SetActive(false);
            }
        }

        protected override void Element_Start()
        {
            UpdateData();
        }

        public void SetButtonPromptText( string newText )
        {
            buttonPromptText = newText;
            // The text is only written when it differs, so repeated UpdateData calls leave an
            // unchanged label alone.
            if ( myTextField.text != buttonPromptText )
            {
                myTextField.text = buttonPromptText;
            }
        }

        public void UpdateData()
        {
            // The enum's numeric value is the index into the prompt sprite array.
            myButtonImage.SetImageNum( (int) buttonPromptButton );
            SetButtonPromptText( buttonPromptText );
        }

        public void ShowImageAndText(bool show)
        {
            myButtonImage.gameObject.SetActive(show);
            myTextField.gameObject.SetActive(show);
        }

        public bool HasHiddenTextOrImage()
        {
            if(!myButtonImage.gameObject.activeSelf) return true;
            if(!myTextField.gameObject.activeSelf) return true;
            return false;
        }

        public void SetGrayscale(bool grayscale )
        {
            var image = myButtonImage.GetComponent<Image>();
            // A null material returns the image to the UI default.
            image.material = grayscale ? MachStyleSupplier.grayscaleUIMaterial : null;
            myTextField.color = grayscale ? MachStyleSupplier.buttonPromptDisabledTextColor : MachStyleSupplier.buttonPromptTextColor;
            var canvas_group = GetComponent<CanvasGroup>();
            if(canvas_group != null)
                canvas_group.alpha = grayscale ? .5f : 1f;
        }
    }
}
