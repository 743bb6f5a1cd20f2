using System;

/// <summary>
/// A part's index in its league's car part list.
/// </summary>
[Serializable]
public class CarPartId : BaseIdType<int, CarPartId>
{
    // needed for serialization
    public CarPartId() {}
    public CarPartId(int val) : base(val) {}
}
