/// <summary>
/// Thirteen debug console screens, with Off at 0 and the others following in order.
/// </summary>
public enum DebugConsoleScreen
{
    Off,
    Main,
    Save,
    Gameplay,
    Logs,
    Camera,
    Details,
    Physics,
    Demo,
    Cloud,
    SysInfo,
    GamePad,
    Cards
}
