// Stands in for the video-ad service (IronSource): there is never an ad to show.
public class SSonic
{
	static readonly SSonic _instance = new SSonic();

	public static SSonic Instance
	{
		get { return _instance; }
	}

	public void Init()
	{
	}

	public bool ShowVideo(string type, SSonicEventData data)
	{
		return false;
	}
}
