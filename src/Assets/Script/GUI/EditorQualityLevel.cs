/// <summary>
/// Six quality levels, Fastest at 0 through Fantastic at 5, numbered like CustomQualityLevel.
/// </summary>
public enum EditorQualityLevel
{
    Fastest   = 0,
    Fast      = 1,
    Simple    = 2,
    Good      = 3,
    Beautiful = 4,
    Fantastic = 5
}
