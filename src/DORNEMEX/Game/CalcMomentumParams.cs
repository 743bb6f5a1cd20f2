/*
 * Input bundle of momentum, finish position, rank and league for a momentum calculation.
 */
using UnityEngine;

namespace DORNEMEX.Game
{
  public struct CalcMomentumParams
  {
    public int momentum;
    public int finishPos;
    public int rank;
    public LeagueId league;
  }
}
