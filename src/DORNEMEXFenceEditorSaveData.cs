using UnityEngine;
using System;
using static DORNEMEXFenceRenderer;
using UnityEngine.UI;
using TMPro;
using static DORNEMEXBuildCommandSet;
using DORNEMEX.Types;
using RaceManagement;
using EnhancedUI;
using DORNEMEX;
using static RaceManagement.RaceManager;
using AccidentID = DORNEMEXFenceRenderer.AccidentID;
using DORNEMEXGateData = DORNEMEXBuildCommand<DORNEMEXBuildCommandSet.GateData>;
using TriggerData = DORNEMEXBuildCommand<DORNEMEXBuildCommandSet.parameters<string, int, float, float[]>>;
using EventData = DORNEMEX.EventData;
using EasyAssetStreaming;
using Rect = UnityEngine.Rect;
using Random = UnityEngine.Random;

/// <summary>
/// Holds editor build data and preset as strings. They are serialized with the scene but hidden
/// from the inspector.
/// </summary>
public class DORNEMEXFenceEditorSaveData : MonoBehaviour
{
    [HideInInspector]
    public string build_data;
    [HideInInspector]
    public string preset;
}
