using System;

/// <summary>
/// EEvent kind.
/// </summary>
[Flags]
public enum EEventKind
{
	/// <summary>
	/// Powers of two combine; MouseButtonDown | MouseButtonUp equals 3.
	/// </summary>
	None = 0,
	MouseButtonDown = 1,
	MouseButtonUp = 2,
	MouseButton = 4
}
