// Stands in for Prime31's P31Error, the error that its social plug-ins hand to failure handlers (IDFacebookWrapper overrides them).
namespace Prime31
{
	public class P31Error
	{
	}
}

// Stands in for Prime31's REST kit: the game imports the namespace and uses nothing from it.
namespace P31RestKit
{
	internal static class RestKitNamespace
	{
	}
}
