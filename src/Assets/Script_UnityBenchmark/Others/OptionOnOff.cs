/// <summary>
/// Two-state setting with Off at 0 and On at 1.
/// </summary>
public enum OptionOnOff
{
    Off,
    On
}
