/// <summary>
/// Entry point that hands control straight to _SmallBasicProgram._Main.
/// </summary>
internal static class _Start
{
	private static void Main()
	{
		_SmallBasicProgram._Main();
	}
}
