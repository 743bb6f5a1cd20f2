using System;
using UnityEngine;

namespace DORNEMEX
{
    /// <summary>
    /// Hot seat definition asset: the finish needed, the payout and the difficulty ranking. The
    /// team, driver and chassis belong to a hot seat made from it (HotSeat), so here they are
    /// empty.
    /// </summary>
    [Serializable]
    [CreateAssetMenu(fileName = "New Hot Seat Info.asset", menuName = "DORNEMEX/Career/Hot Seat Info")]
    public class HotSeatInfo : ScriptableObject, IHotSeat
    {
        [SerializeField] HotSeatIdAsset _id_asset;
        [SerializeField] int _finish_pos_required;
        [SerializeField] int _payout;
        [SerializeField] int _ranking;

        public HotSeatId id { get { return _id_asset.id; } }
        public int finishPosRequired { get { return _finish_pos_required; } }
        public int payout { get { return _payout; } }
        public int ranking { get { return _ranking; } }
        public IPersona personaToReplace { get { return null; } }
        public ITeamInfo team { get { return null; } }
        public TeamChassis allChassis { get { return null; } }
        public bool wasOfferDisplayed { get { return false; } }
    }
}
