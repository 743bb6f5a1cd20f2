/*
 * Component with an empty Update, so it does nothing each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DORNEMEX.Types;

public class VSBurnoutMode : MonoBehaviour
{
    void Update()
    {
    }
}
