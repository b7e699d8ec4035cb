/// <summary>
/// UIHelperImageSize modes
/// </summary>
public enum EUIHelperImageSize
{
	/// <summary>
	/// Default is zero, so an unset size mode means Default.
	/// </summary>
	Default = 0,
	WidthProportional,
	HeightProportional,
	AdjustAccordingToLod,
	NativeSize
}
