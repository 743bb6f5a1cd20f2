/// <summary>
/// Immutable record of one result at a track: the finishing place and the points stored for it.
/// </summary>
public class RollingSeasonEvent
{
    public TrackId TrackId { get; private set; }
    public int Place { get; private set; }
    public int Points { get; private set; }

    public RollingSeasonEvent(TrackId track_id, int place, int points)
    {
        this.TrackId = track_id;
        this.Place = place;
        this.Points = points;
    }
}
