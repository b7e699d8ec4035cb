/// <summary>
/// Kinds of button click, with NORMAL as the zero default value.
/// </summary>
public enum ButtonClicks
{
	NORMAL = 0,
	BACK,
	CONFIRM,
	ERROR
}
