using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DORNEMEX.Types;
using Core.Types;

public class VSBurnoutMode : MonoBehaviour
{
    void Update()
    {
    }
}
