/*
 * Fixes the pitting option controller's value type to int for subclasses.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class AIntPittingOptionController : APittingOptionController<int>
{
}
