/// <summary>
/// Three text case options, None, Lower and Upper, valued 0 to 2.
/// </summary>
public enum CustomTextCase
{
	None,
	Lower,
	Upper
}
