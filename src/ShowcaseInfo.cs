/*
 * Defines a showcase id type, its id asset, and a showcase asset listing sponsors for the current
 * and next series. OnEnable turns the serialized sponsor id assets into plain SponsorId lists when
 * the asset loads, and the properties return those cached lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX;

[Serializable]
public class ShowcaseId : BaseIdType<string, ShowcaseId>
{
    private ShowcaseId(string val) : base(val) {}
}

[CreateAssetMenu(fileName = "New Showcase Id.asset", menuName = "DORNEMEX/Career/Showcase Id")]
public class ShowcaseIdAsset : BaseIdAsset<string, ShowcaseId> {}

[Serializable]
[CreateAssetMenu(fileName = "New Showcase Info.asset", menuName = "DORNEMEX/Career/Showcase Info")]
public class ShowcaseInfo : ScriptableObject, IShowcaseInfo, IIdResourceType<ShowcaseId>
{
    [SerializeField] private ShowcaseIdAsset _id_asset;
    [SerializeField] private List<SponsorIdAsset> _current_series_sponsor_id_assets;
    [SerializeField] private List<SponsorIdAsset> _next_series_sponsor_id_assets;
    
    private List<SponsorId> m_current_series_sponsor_ids;
    private List<SponsorId> m_next_series_sponsor_ids;

    /// <summary>
    /// If a serialized list is null, the matching cached list stays null and its property returns
    /// null. Later edits to the asset lists do not refresh the cache until OnEnable runs again.
    /// </summary>
    private void OnEnable()
    {
        if(_current_series_sponsor_id_assets != null)
        {
            m_current_series_sponsor_ids = _current_series_sponsor_id_assets.ConvertAll(new Converter<SponsorIdAsset, SponsorId>( (SponsorIdAsset sia) => { return sia.id; } ) );
        }

        if(_next_series_sponsor_id_assets != null)
        {
            m_next_series_sponsor_ids    = _next_series_sponsor_id_assets.ConvertAll(new Converter<SponsorIdAsset, SponsorId>( (SponsorIdAsset sia) => { return sia.id; } ) );
        }
    }

    public ShowcaseId               id                      { get { return _id_asset.id; } }
    public List<SponsorId>          currentSeriesSponsorIds { get { return m_current_series_sponsor_ids; } }
    public List<SponsorId>          nextSeriesSponsorIds    { get { return m_next_series_sponsor_ids; } }
}
