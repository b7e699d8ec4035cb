// The debug console: the shape of the functions its commands call.
public static class ConsoleManager
{
	public delegate void CallBackFunction();
}
