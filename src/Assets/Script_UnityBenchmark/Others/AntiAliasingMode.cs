	
/// <summary>
/// Anti-aliasing choice, Disabled or 2x, 4x and 8x, valued 0 to 3.
/// </summary>
public enum AntiAliasingMode
{
    Disabled,
    AA2x ,
    AA4x ,
    AA8x 
}
