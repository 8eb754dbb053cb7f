/// <summary>
/// Water rendering choice, Off, Simple or Detailed, valued 0 to 2.
/// </summary>
public enum WaterRenderMode
{
    Off,
    Simple,
    Detailed
}
