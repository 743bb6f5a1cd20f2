/*
 * ScriptableObject asset, created from the DORNEMEX/QualitySettings asset menu, that holds one
 * ShadowSettings value for each named view or screen context listed below.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New DORNEMEXQualitySettings.asset", menuName = "DORNEMEX/QualitySettings")]
public class DORNEMEXQualitySettings : ScriptableObject
{
    [Header("Shadow Settings")]
	public DORNEMEX.ShadowSettings defaultShadowSettings;
	public DORNEMEX.ShadowSettings nearChaseShadowSettings;
	public DORNEMEX.ShadowSettings tvCamShadowSettings;
	public DORNEMEX.ShadowSettings pitboxShadowSettings;
	public DORNEMEX.ShadowSettings racedayShadowSettings;
	public DORNEMEX.ShadowSettings splitscreenShadowSettings;
	public DORNEMEX.ShadowSettings defaultUIShadowSettings;
	public DORNEMEX.ShadowSettings characterCreatorShadowSettings;
}
