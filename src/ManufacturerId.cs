/// <summary>
/// Serializable string-valued id type built on BaseIdType.
/// </summary>
[System.Serializable]
public class ManufacturerId : BaseIdType<string, ManufacturerId>
{
	public ManufacturerId()
	{
	}

	private ManufacturerId(string val) : base(val)
	{
	}
}
