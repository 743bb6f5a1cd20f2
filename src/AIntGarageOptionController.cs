/*
 * Fixes the garage option controller's value type to int for subclasses.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class AIntGarageOptionController : AGarageOptionController<int>
{
}
