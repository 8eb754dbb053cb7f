/// <summary>
/// Four difficulty levels, from Default at 0 up to Nightmare at 3.
/// </summary>
public enum EGameDifficulty
{
    Default    = 0,
    Hard       = 1,
    Insane     = 2,
    Nightmare  = 3
}
