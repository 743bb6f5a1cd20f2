/*
 * Plays "slide_on" or "slide_off" on the Animator of child "SetupChooser0" for player 0, or
 * "SetupChooser1" for any other number.
 */
using UnityEngine;
using DORNEMEX;
using Overlay;


public class VSGarageSetupCustomOrRecommendedBars : MonoBehaviour
{
    void Awake()
    {

    }

    public void GarageCustomOrRecommendedEditting(int player_num)
    {
        Animator slide_anim = VSUtil.FindChildComponent<Animator>(gameObject, player_num == 0 ? "SetupChooser0" : "SetupChooser1");
        slide_anim.Play("slide_on");
    }

    public void LeavingGarageCustomOrRecommendedEditting(int player_num)
    {
        Animator slide_anim = VSUtil.FindChildComponent<Animator>(gameObject, player_num == 0 ? "SetupChooser0" : "SetupChooser1");
        slide_anim.Play("slide_off");
    }

    void OnEnable()
    {

    }
}
