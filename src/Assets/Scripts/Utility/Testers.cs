/// <summary>
/// Holds one global static flag, Test, which starts false and can be set by any code.
/// </summary>
public class Testers
{
	public static bool Test = false;
}
