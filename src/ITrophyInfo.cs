/*
 * Exposes a TrophyId-keyed trophy's name, size, sprite and stand visibility.
 */
using DORNEMEX.TrophyData;
using UnityEngine;

public interface ITrophyInfo : IIdResourceType<TrophyId>
{
    string trophyName { get; }
    TrophySize size { get; }
    bool hideStand { get; }
    Sprite trophySprite { get; }
}
