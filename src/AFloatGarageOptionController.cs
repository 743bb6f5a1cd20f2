/*
 * Fixes the garage option controller's value type to float for subclasses.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class AFloatGarageOptionController : AGarageOptionController<float>
{
}
