/*
 * Fixes the pitting option controller's value type to float for subclasses.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class AFloatPittingOptionController : APittingOptionController<float>
{
}
