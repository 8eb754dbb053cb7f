/// <summary>
/// Two news kinds, STAGE and EXTRAPLANE, with fixed values 0 and 1.
/// </summary>
public enum ENewsType
{
	STAGE = 0,
	EXTRAPLANE = 1,
}
