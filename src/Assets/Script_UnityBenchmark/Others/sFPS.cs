/// <summary>
/// Pairs a float z with an integer frames-per-second value.
/// </summary>
public struct sFPS
{
    public float z;
    public int fps;
}
