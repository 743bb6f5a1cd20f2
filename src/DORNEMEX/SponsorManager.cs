using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.GameState;

namespace DORNEMEX
{
    /// <summary>
    /// A league's sponsors for one career season: lookups by id and by team, their logos, and the
    /// requirements a player must meet to sign each one.
    /// </summary>
    public class SponsorManager
    {
        private const string LOGO_RESOURCE_FOLDER = "SponsorLogos";

        private ISponsorInfoList m_sponsors;
        private Dictionary<SponsorId, Sprite> m_logos = new Dictionary<SponsorId, Sprite>();

        /// <summary>
        /// The season schedule is not needed for any lookup here.
        /// </summary>
        public SponsorManager(ISponsorInfoList sponsors, List<SeasonEvent> schedule)
        {
            m_sponsors = sponsors;
        }

        /// <summary>
        /// Loads each sponsor's logo (resource SponsorLogos/ID, ID being the sponsor id).
        /// </summary>
        public IEnumerator HookUpSponsorLogos()
        {
            for (int i = 0; i < m_sponsors.Count; i++)
            {
                SponsorId id = m_sponsors[i].id;
                ResourceRequest req = DORNEMEXUnityResources.LoadAsync(LOGO_RESOURCE_FOLDER + "/" + id.ToString());
                yield return req;
                m_logos[id] = req.asset as Sprite;
            }
        }

        public void CleanUp()
        {
            m_logos.Clear();
        }

        public ISponsorInfo GetSponsor(SponsorId id)
        {
            return m_sponsors.GetById(id);
        }

        /// <summary>
        /// Null for a sponsor whose logo is not loaded.
        /// </summary>
        public Sprite GetLogo(SponsorId id)
        {
            Sprite logo;
            return (id != null && m_logos.TryGetValue(id, out logo)) ? logo : null;
        }

        public List<ISponsorInfo> GetAllSponsors()
        {
            List<ISponsorInfo> l = new List<ISponsorInfo>(m_sponsors.Count);
            for (int i = 0; i < m_sponsors.Count; i++)
            {
                l.Add(m_sponsors[i]);
            }
            return l;
        }

        /// <summary>
        /// The team's sponsor, or null when the team has none here.
        /// </summary>
        public SponsorDisplay GetSponsorByTeam(ITeamInfo team)
        {
            ISponsorInfo sponsor = team.sponsorId != null ? m_sponsors.GetById(team.sponsorId) : null;
            return sponsor != null ? new SponsorDisplay(sponsor, GetLogo(sponsor.id)) : null;
        }

        /// <summary>
        /// The lowest ranked sponsor (the first of equals), which a new team starts with.
        /// </summary>
        public SponsorDisplay GetDefaultSponsor()
        {
            ISponsorInfo best = null;
            for (int i = 0; i < m_sponsors.Count; i++)
            {
                if (best == null || m_sponsors[i].rank < best.rank)
                {
                    best = m_sponsors[i];
                }
            }
            return best != null ? new SponsorDisplay(best, GetLogo(best.id)) : null;
        }

        /// <summary>
        /// Standings positions are 0-based; a position at or better than the requirement meets it.
        /// </summary>
        public bool CheckPos(ISponsorInfo sponsor, int standings_position)
        {
            return standings_position <= sponsor.posReq;
        }

        public bool CheckFans(ISponsorInfo sponsor, int fans)
        {
            return fans >= sponsor.fanReq;
        }

        public bool CheckAlignment(ISponsorInfo sponsor, int reputation)
        {
            return reputation >= sponsor.alignReq;
        }

        /// <summary>
        /// The sponsors whose position, fan and alignment requirements are all met.
        /// </summary>
        public List<ISponsorInfo> GetSignableSponsors(int standings_position, int fans, int reputation)
        {
            List<ISponsorInfo> l = new List<ISponsorInfo>();
            for (int i = 0; i < m_sponsors.Count; i++)
            {
                ISponsorInfo s = m_sponsors[i];
                if (CheckPos(s, standings_position) && CheckFans(s, fans) && CheckAlignment(s, reputation))
                {
                    l.Add(s);
                }
            }
            return l;
        }
    }
}
