/// <summary>
/// Holds a value with a presence flag; Clear drops only the flag, so Value still returns the last
/// value set.
/// </summary>
public class Optional<T>
{
	private bool m_is_present;
	private T m_t;

	public Optional()
	{
		m_is_present = false;
	}
	
	public bool HasValue()
	{
		return m_is_present;
	}

	public T Value()
	{
		return m_t;
	}

	public void Set(T t)
	{
		m_t = t;
		m_is_present = true;
	}

	public void Clear()
	{
		m_is_present = false;
	}
}
