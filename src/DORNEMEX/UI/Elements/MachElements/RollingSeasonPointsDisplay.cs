/*
 * Shows one player's rolling-season results as child RollingSeasonTile objects plus a points
 * total, and animates that total counting up. Initialize binds each tile to its data element, adds
 * up points from the first four, and snaps the leader animation to its end. Animate_Update then
 * plays the Update animation and counts the display up from zero. m_data is set only in
 * Initialize, so Initialize must run before Animate_Update.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using TMPro;

using DORNEMEX.AudioSystem;
using DORNEMEX.Input;

namespace DORNEMEX.UI.Elements.MachElements
{

public class RollingSeasonPointsDisplay : MonoBehaviour
{
#pragma warning disable 0649 // Never assigned
   [SerializeField]
   TextMeshProUGUI m_player_title = null;

   [SerializeField]
   TextMeshProUGUI m_total_points_display = null;

   [SerializeField]
   Transform m_button_attach_point = null;

   [SerializeField]
   Animator m_anim = null;
#pragma warning restore 0649

   const string UPDATE = "Update";
   const string PRESENT = "Present Leader";
   const string UNPRESENT = "UnPresent Leader";

   const bool IS_NOT_SKIPPABLE = false;
   const bool IS_NOT_LOOPING = false;
   const bool IS_SKIPPABLE = true;

   List<RollingSeasonDataElement> m_data;
   int m_total_points;

   const int ROLLING_SEASON_RACE_COUNT = 4;

   public void SetPlayerNumber(int player_number)
   {
      m_player_title.text = "Player " + player_number;
   }

   public void SetPlayerName(string name)
   {
      m_player_title.text = name;
   }

   public void Initialize(List<RollingSeasonDataElement> data_els, bool is_leader)
   {
      m_data = data_els;

      List<RollingSeasonTile> tiles = new List<RollingSeasonTile>();

      for (int i = 0; i < m_button_attach_point.childCount; i++)
      {
         RollingSeasonTile tile = m_button_attach_point.GetChild(i).GetComponent<RollingSeasonTile>();
         tiles.Add(tile);
      }
      
      // Tiles are paired with data by index, so the list needs at least as many elements as there
      // are child tiles, or indexing throws.
      for (int i = 0; i < tiles.Count; i++)
      {
         ((IMachListable<IMachMenuButtonDisplayable>)tiles[i]).SetData(m_data[i]);
         //only count the first 4 races of data
         m_total_points += i < ROLLING_SEASON_RACE_COUNT? m_data[i].GetInt() : 0;
      }
         

      set_total_points_display(m_total_points);

      // The leader animation is skipped to its end instead of played, so the row starts in its
      // final presented or unpresented state.
      Animate_Show_Leader(is_leader).SkipToEnd();
   }

   public IEnumerator Animate_Update(bool plays_sound)
   {
      m_total_points = 0;
      DORNEMEXAnimator update = new DORNEMEXAnimator(m_anim, UPDATE, loop: IS_NOT_LOOPING);

      yield return update.Animate();

      set_total_points_display(m_total_points);

      for (int i = 1; i < m_data.Count; i++)
      {
         m_total_points += m_data[i].GetInt();
      }
         

      IPlayerControls pc = InputSys.Global().GetPlayerControls(0);
      pc.ClearButtonHits();

      var wait_cr = new WaitForSeconds(0.01f);
      // Each step waits 0.01 s. Pressing skip sets i to the total, which is shown once before the
      // loop ends. For a total of 30 and a press at i = 5, the display jumps from 5 to 30.
      for (int i = 0; i <= m_total_points; i++)
      {
            
         if (pc.ButtonHit(GameDigitalControlType.UI_SKIP_ANIMATION))
            i = m_total_points;

         int current = i;
         if (plays_sound)
            DORNEMEXAudio.PlayUISound(UISound.Count);

         set_total_points_display(current);
         yield return wait_cr;
            
      }

      set_total_points_display(m_total_points);
   }

   public DORNEMEXAnimator Animate_Show_Leader(bool show)
   {
      DORNEMEXAnimator anim;

      if (show)
         anim = new DORNEMEXAnimator(m_anim, PRESENT, loop: IS_NOT_LOOPING);
      else
         anim = new DORNEMEXAnimator(m_anim, UNPRESENT, loop: IS_NOT_LOOPING);

      return anim;
   }

   void set_total_points_display(int points)
   {
      // Zero and negative values show as blank text, so the count first appears at 1.
      if (points > 0)
         m_total_points_display.text = points.ToString();
      else
         m_total_points_display.text = "";
   }
}

}
