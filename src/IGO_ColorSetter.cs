/*
 * Declares an empty MonoBehaviour base class with no fields or methods.
 */
using UnityEngine;

public class IGO_ColorSetter : MonoBehaviour {
  
}
