/*
 * Logs the inspector-set stateName to the Unity console each time the animator enters this state.
 */
using DORNEMEX.AudioSystem;
using System;
using UnityEngine;

public class LogState : StateMachineBehaviour
{

    public string stateName;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, Int32 layerIndex)
    {

        Debug.Log("Entered this state: " + stateName);

    }
}
