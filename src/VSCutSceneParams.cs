/*
 * Exposes one public float setting, raceIntroToRaceFadeDelay, on an overlay visual component.
 */
using UnityEngine;

using Overlay;


public class VSCutSceneParams : VisualComponent
{
    public float raceIntroToRaceFadeDelay;
}
