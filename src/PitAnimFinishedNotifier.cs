/*
 * Runs the e_AnimationOver callback once, then clears it so later calls do nothing.
 */
using System;
using UnityEngine;

public class PitAnimFinishedNotifier : MonoBehaviour
{
  public Action e_AnimationOver;
  public void AnimationOver()
  {
    if (e_AnimationOver != null)
    {
      e_AnimationOver();
      e_AnimationOver = null;
    }
  }
}
