/*
 * Each frame, clamps selectedAmt to [minAmt, maxAmt] and moves the handle horizontally along the
 * travel path in proportion to that value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX
{
    public class InputSlider : MonoBehaviour
    {
        public RectTransform travelPath;
        public Image handleImage;
        public float selectedAmt;
        public float minAmt;
        public float maxAmt = 100;

        // Update is called once per frame
        void Update()
        {
            UpdateData();
        }

        public void UpdateData()
        {

            // clamp
            if (selectedAmt <= minAmt)
            {
                selectedAmt = minAmt;
            }
            if (selectedAmt >= maxAmt)
            {
                selectedAmt = maxAmt;
            }

            // For example, with min 0, max 100 and value 25, the ratio is 0.25, so on a 400-wide
            // path the handle sits at x = 100.
            float ratio = (float)(selectedAmt - minAmt) / (float)(maxAmt - minAmt);
            float xPos = travelPath.sizeDelta.x * ratio;
            // The handle is written only when its x actually changes, and its y position is kept
            // as it was.
            if (xPos != handleImage.rectTransform.anchoredPosition.x)
            {
                handleImage.rectTransform.anchoredPosition = new Vector2(xPos, handleImage.rectTransform.anchoredPosition.y);
            }
        }
    }
}
