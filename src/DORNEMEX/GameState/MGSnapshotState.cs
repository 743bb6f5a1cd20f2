/*
 * Plain data rows that season screens display: a standings row per participant, a row with the
 * wins and points a participant still needs, and a row for one finisher of an event, plus a holder
 * that pairs a list of standings rows with an elimination count. The standings row does not store
 * its car number sprite. It looks the sprite up from its persona id unless an override sprite has
 * been set on it. The other two rows carry their sprite directly.
 */
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.GameState;

namespace DORNEMEX.GameState
{
	/// <summary>
	/// Pairs a list of standings rows with an elimination count. The class sets no defaults, so the
	/// list stays null until it is assigned.
	/// </summary>
	public class BracketSnapshot
	{
		public List<SPParticipantStandingsDisplayRow> standings;
		public int elimination_count;
	}

	public struct SPParticipantStandingsDisplayRow
	{
		/// <summary>
		/// Returns the override when one has been set. Otherwise it asks PersonaAssetWarehouse for
		/// the car number image of personaId, so a row without an override depends on that persona
		/// id being usable for the lookup.
		/// </summary>
		public Sprite LookupDriverNumberImg()
		{
			if (m_driver_number_img_override != null)
			{
				return m_driver_number_img_override;
			}
			return PersonaAssetWarehouse.GetCarNumberImageByPersonaId(personaId);
		}

		/// <summary>
		/// This is a struct, so the override is set only on the copy the call is made on. A row
		/// read out of a list or array must be stored back for the change to be seen. Passing null
		/// brings back the persona lookup.
		/// </summary>
		public void SetDriverNumberImgOverride(Sprite driver_number_img_override)
		{
			m_driver_number_img_override = driver_number_img_override;
		}

		public SPParticipantStandingsDisplayRow(ParticipantId participant_id, PersonaId persona_id, string driver_name, int points_pos, int bracket_pos, string driver_number,
			int wins_in_current_bracket, int win_total, int champ_points, int playoff_points, int unapplied_playoff_points, int plus_minus, bool adv, bool playoff_point_eligible)
		{
			participantId = participant_id;
			personaId = persona_id;
			driverName = driver_name;
			pointsPos = points_pos;
			bracketPos = bracket_pos;
			m_driver_number_img_override = null;
			driverNumber = driver_number;
			winsInCurrentBracket = wins_in_current_bracket;
			winTotal = win_total;
			championshipPoints = champ_points;
			playoffPoints = playoff_points;
			unappliedPlayoffPoints = unapplied_playoff_points;
			plusMinus = plus_minus;
			advancing = adv;
			playoffPointEligible = playoff_point_eligible;
		}

		/// <summary>
		/// Copies every field except the number image override, which starts null, so the copy
		/// falls back to the persona lookup. Plain assignment of the struct keeps the override
		/// instead.
		/// </summary>
		public SPParticipantStandingsDisplayRow(SPParticipantStandingsDisplayRow display_row)
		{
			participantId = display_row.participantId;
			personaId = display_row.personaId;
			driverName = display_row.driverName;
			pointsPos = display_row.pointsPos;
			bracketPos = display_row.bracketPos;
			m_driver_number_img_override = null;
			driverNumber = display_row.driverNumber;
			winsInCurrentBracket = display_row.winsInCurrentBracket;
			winTotal = display_row.winTotal;
			championshipPoints = display_row.championshipPoints;
			playoffPoints = display_row.playoffPoints;
			unappliedPlayoffPoints = display_row.unappliedPlayoffPoints;
			plusMinus = display_row.plusMinus;
			advancing = display_row.advancing;
			playoffPointEligible = display_row.playoffPointEligible;
		}

		public ParticipantId participantId;
		public PersonaId personaId;		// as per ParticipantSeasonInfo : persona id of player, 0 for non players
		public string driverName;
		public int pointsPos;	// sorted by points (always 1st pos leader)
		public int bracketPos;	// as a result of the current bracket (resets for elimination brackets)
		public string driverNumber;
		public int winsInCurrentBracket;
		public int winTotal;
		public int championshipPoints;
		public int playoffPoints;
		public int unappliedPlayoffPoints;	// Like playoff points, but not yet applied due to the personas not being in playoffs yet
		public int plusMinus;
		public bool advancing;	// true if the persona has clinched and is advancing
		public bool playoffPointEligible;	// true if the persona is in a bracket that rewards playoff points

		/// <summary>
		/// Null means no override. Rows made with the default constructor also start with null.
		/// </summary>
		Sprite m_driver_number_img_override;
	}

	/// <summary>
	/// Unlike the standings row, this row and the result row take the sprite as a constructor
	/// argument and do no persona lookup.
	/// </summary>
	public struct SPParticipantCriteriaNeededDisplayRow
	{
		public SPParticipantCriteriaNeededDisplayRow(ParticipantId participant_id, string driver_name, Sprite driver_number_img, string driver_number, int wins_needed, int points_needed)
		{
			participantId = participant_id;
			driverName = driver_name;
			driverNumberImg = driver_number_img;
			driverNumber = driver_number;
			winsNeeded = wins_needed;
			pointsNeeded = points_needed;
		}

		public ParticipantId participantId;
		public string driverName;
		public Sprite driverNumberImg;
		public string driverNumber;
		public int winsNeeded;
		public int pointsNeeded;
	}

	public struct SPParticipantResultDisplayRow
	{
		public SPParticipantResultDisplayRow(ParticipantId participant_id, int finish_pos, string driver_name, Sprite driver_number_img, string driver_number, int points_this_event)
		{
			participantId = participant_id;
			finishPos = finish_pos;
			driverName = driver_name;
			driverNumberImg = driver_number_img;
			driverNumber = driver_number;
			pointsThisEvent = points_this_event;
		}

		public ParticipantId participantId;
		public int finishPos;
		public string driverName;
		public Sprite driverNumberImg;
		public string driverNumber;
		public int pointsThisEvent;
	}
}
