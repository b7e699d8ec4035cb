// Stands in for the sign-in service (Google Play Games / Game Center accounts and achievements): never signed in.
using System;
using SimpleJSON;

public class AccountsManager
{
	static readonly AccountsManager _instance = new AccountsManager();

	public static AccountsManager Instance
	{
		get { return _instance; }
	}

	public bool IsSignedIn()
	{
		return false;
	}

	public void SilentSignIn()
	{
	}

	public void AndroidSignIn(Action onSignedIn)
	{
	}

	public void AndroidSignOut()
	{
	}

	public void ShowAchievementsUI()
	{
	}

	public void AchievementProgress(int[] steps, string[] ids, int progress)
	{
	}

	public void BackendKongResponse(JSONClass data)
	{
	}
}
