/// <summary>
/// Two camera kinds; MAIN_UI is 0, which is also the default value.
/// </summary>
public enum CameraType
{
	MAIN_UI = 0,
	SCENE
}
