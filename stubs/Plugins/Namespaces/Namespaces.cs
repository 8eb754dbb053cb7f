// Stands in for the namespaces of Amazon's GameCircle plug-in and of the console plug-in, which the game imports and uses nothing from.
// A namespace shows only with a type in it. Note: in code that sees this assembly, a bare `Console.` names this
// namespace, not System.Console; write System.Console there.
namespace GameCircleSDK
{
	internal static class GameCircleNamespace
	{
	}
}

namespace Console
{
	internal static class ConsoleNamespace
	{
	}
}
