/// <summary>
/// Who drives a car in a race and how it looks: the driver's persona, the season participant
/// it scores for, and the car appearance.
/// </summary>
public class CarPassport
{
    public PersonaId persona_id;
    public ParticipantId participant_id;
    public CarAppearanceId appearance_id;

    public CarPassport(PersonaId persona_id, ParticipantId participant_id, CarAppearanceId appearance_id)
    {
        this.persona_id = persona_id;
        this.participant_id = participant_id;
        this.appearance_id = appearance_id;
    }
}
