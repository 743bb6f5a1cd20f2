/*
 * Stores two hidden serialized strings, build data and a preset, with no behaviour of its own.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;
using DORNEMEX.Types;
using DORNEMEX;
using EventData = DORNEMEX.EventData;
using Rect = UnityEngine.Rect;
using Random = UnityEngine.Random;

public class DORNEMEXFenceEditorSaveData : MonoBehaviour
{
    [HideInInspector]
    public string build_data;
    [HideInInspector]
    public string preset;
}
