// The start: does the host's part on the engine stand-in.
public static class Program
{
	public static int Main(string[] args)
	{
		return 0;
	}
}
