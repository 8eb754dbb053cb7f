// Stands in for Steamworks.NET's SteamManager (global namespace): whether the stand-in Steam runs.
/// <summary>Initialized is the setting SteamStandIn.Running (on unless GAME_STEAM says off).</summary>
public static class SteamManager
{
	/// <summary>
	/// A static class here, not a MonoBehaviour as in Steamworks.NET.
	/// </summary>
	public static bool Initialized
	{
		get { return Steamworks.SteamStandIn.Running; }
	}
}
