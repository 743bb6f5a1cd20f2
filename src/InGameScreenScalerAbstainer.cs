using UnityEngine;

/// <summary>
/// When present in a scaled screen's object hierarchy, 
/// stops the screen from scaling this element
/// </summary>
public class InGameScreenScalerAbstainer : MonoBehaviour 
{

}
