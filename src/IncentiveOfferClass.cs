/// <summary>
/// Three offer rank classes, A to C, with implicit values 0, 1 and 2.
/// </summary>
public enum IncentiveOfferClass
{
    IOC_RANK_A,
    IOC_RANK_B,
    IOC_RANK_C,
}
