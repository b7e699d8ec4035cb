/// <summary>
/// HTTP Methods that can be invoked.
/// </summary>
public enum EHTTPMethod
{
	/// <summary>
	/// Get is zero, so an unset method means Get; Patch is 5.
	/// </summary>
	Get = 0,
	Head,
	Post,
	Put,
	Delete,
	Patch
}
