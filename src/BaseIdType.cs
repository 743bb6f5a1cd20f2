/// <summary>
/// The value comparison behind BaseIdType's equality (declared with the rest in CarAppearanceId.cs).
/// </summary>
public abstract partial class BaseIdType<TVal, TId>
{
    private bool eq(TId other) { return m_val.Equals(other.m_val); }
}
