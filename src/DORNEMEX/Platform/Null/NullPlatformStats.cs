/*
 * Accepts race, win and mileage totals for stats reporting and discards them.
 */
using UnityEngine;
using DORNEMEX;
using DORNEMEX.AudioSystem;
using DORNEMEX.GameState;
using Overlay;

namespace DORNEMEX.Platform.Null
{
    public class NullPlatformStats : IPlatformStats
	{
        public void UpdateStats(int races, int wins, float miles)
        {
        }
	}
}
