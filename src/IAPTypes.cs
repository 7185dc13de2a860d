/// <summary>
/// Purchase kinds where each coin pack is followed by its Sale variant, numbered implicitly.
/// </summary>
public enum IAPTypes
{
    CoinPack1,
    CoinPack1Sale,
    CoinPack2,
    CoinPack2Sale,
    CoinPack3,
    CoinPack3Sale,
    CoinPack4,
    CoinPack4Sale,
    CoinPack5,
    CoinPack5Sale,
    AdFree,
    Unknown,
    AndroidTest
}
