/*
 * Binds a row of child RollingSeasonTile objects to rolling-season data and plays an Update
 * animation on request. It keeps no totals. Animate_Update wraps a single non-looping animator in
 * a one-block sequence and waits on the animation system until that sequence finishes.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DORNEMEX.AudioSystem;
using DORNEMEX.Input;

namespace DORNEMEX.UI.Elements.MachElements
{

public class RollingSeasonTrackDisplay : MonoBehaviour
{
#pragma warning disable 0649 // Never assigned
   [SerializeField]
   Transform m_button_attach_point = null;
   
   [SerializeField]
   Animator m_anim = null;

   /// <summary>
   /// Created per instance, so sequences played here run on this display's own animation system.
   /// </summary>
   DORNEMEXAnimationSystem m_anim_system = new DORNEMEXAnimationSystem();
#pragma warning restore 0649

   const string UPDATE = "Update";

   const bool IS_NOT_SKIPPABLE = false;
   const bool IS_NOT_LOOPING = false;
   const bool IS_SKIPPABLE = true;

   List<RollingSeasonDataElement> m_data;
   const int ROLLING_SEASON_RACE_COUNT = 4;

   public void Initialize(List<RollingSeasonDataElement> data_els, bool is_leader)
   {
      m_data = data_els;

      List<RollingSeasonTile> tiles = new List<RollingSeasonTile>();

      for (int i = 0; i < m_button_attach_point.childCount; i++)
      {
         RollingSeasonTile tile = m_button_attach_point.GetChild(i).GetComponent<RollingSeasonTile>();
         tiles.Add(tile);
      }
      
      // Tiles and data are paired by index, so data_els must hold at least as many elements as
      // there are child tiles.
      for (int i = 0; i < tiles.Count; i++)
      {
         ((IMachListable<IMachMenuButtonDisplayable>)tiles[i]).SetData(m_data[i]);
      }
   }

   public IEnumerator Animate_Update(bool plays_sound)
   {
      List<IAnimatableSequenceBlock> blocks = new List<IAnimatableSequenceBlock>();
      DORNEMEXAnimator update = new DORNEMEXAnimator(m_anim, UPDATE, loop: IS_NOT_LOOPING);
      blocks.Add(new DORNEMEXAnimSequenceAnimator(update));
      DORNEMEXAnimSequence seq = new DORNEMEXAnimSequence(blocks);


      yield return m_anim_system.PlayTransition(seq);
   }
}

}
