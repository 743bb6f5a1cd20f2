/// <summary>
/// Wraps an int as a participant id with value equality, where only -1 counts as invalid. Two fixed
/// quick-race player ids use -2 and -3, which IsValid reports as valid.
/// </summary>
public class ParticipantId
{
	// note: making this public to avoid writing an  exhasutive list of property access methods
	public int m_val;

	public ParticipantId()
	{
	}

	public ParticipantId(int val)
	{
		m_val = val;
	}

	private const int INVALID_ID_VALUE = -1;

	public static ParticipantId INVALID_ID					= new ParticipantId(INVALID_ID_VALUE);
	public static ParticipantId[] QUICKRACE_PLAYER_ID		= { new ParticipantId(-2), new ParticipantId(-3) };

	public bool IsValid() 							{ return (m_val == INVALID_ID_VALUE) ? false: true; }

	/// <summary>
	/// The sign gives the ordering: 5 compared with 3 gives 2. Passing null throws.
	/// </summary>
	public int Compare(ParticipantId p_id)			{ return m_val - p_id.m_val; }

	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;

		var casted = obj as ParticipantId;
		// The cast to object forces a reference check here instead of calling the overloaded
		// operator.
		if ((object)casted == null)
			return false;

		return m_val == casted.m_val;
	}

	public override int GetHashCode()
	{
		return m_val.GetHashCode();
	}

	/// <summary>
	/// Two nulls are equal and one null is unequal; only after that are the values compared.
	/// </summary>
	public static bool operator == (ParticipantId left, ParticipantId right)
	{
		if (ReferenceEquals (left, right))
			return true;
		if (ReferenceEquals (left, null) || ReferenceEquals (right, null))
			return false;

		return (left.m_val == right.m_val);
	}

	public static bool operator != (ParticipantId left, ParticipantId right)
	{
		return !(left == right);
	}
}
