/*
 * Declares a text-styling component deriving from IGO_ColorSetter with no members.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DORNEMEX.UI;
using DORNEMEX.Types;

public class IGO_UIStyle_Text_NeutralWhite : IGO_ColorSetter
{
}
