/*
 * Declares a component deriving from IGO_ColorSetter that adds no members.
 */
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.UI;
using DORNEMEX.Types;

public class IGO_UIStyle_Image_StatusGood : IGO_ColorSetter
{
}
