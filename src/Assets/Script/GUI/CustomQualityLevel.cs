/// <summary>
/// Six quality tiers valued 0 to 5, from VeryLow up to Ultra.
/// </summary>
public enum CustomQualityLevel
{
    VeryLow = 0,
    Low = 1,
    Medium = 2,
    High = 3,
    VeryHigh = 4,
    Ultra = 5
}
