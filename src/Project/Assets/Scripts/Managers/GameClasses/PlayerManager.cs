/*
 * Lazily created singleton holding the current Player, built by Init from the "state" object of
 * ConnectionManager's data; SetInitPlayer also saves it. The name, building and feedback getters
 * read player, so Init must run first. The feedback text carries the user id, name, level, release
 * and device.
 */
using SimpleJSON;
using UnityEngine;

public class PlayerManager
{
	private static PlayerManager _instance = null;
	public Player player;

	public static PlayerManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new PlayerManager();
			}
			return _instance;
		}
	}

	public void Init()
	{
		player = new Player();
		player.ParseUserData(ConnectionManager.Instance.objData["state"].AsObject);
	}

	public void SetInitPlayer()
	{
		Init();
		player.SaveData();
	}

	public PlayerBuilding GetBuildingByBuldingType(BuildingType type)
	{
		return player.GetBuildingByBuildingType(type);
	}

	public string GetPlayerName()
	{
		return player.allianceData.playerName;
	}

	public string GetFeedbackSubject()
	{
		return "Feedback " + ConnectionManager.userID;
	}

	public string GetFeedbackBody()
	{
		return string.Format("\n\n---\nplayer: {0}\nname: {1}\nlevel: {2}\nrelease: {3}\ndevice: {4} {5}", ConnectionManager.userID, GetPlayerName(), player.Level, Constants.Release, SystemInfo.deviceModel, SystemInfo.operatingSystem);
	}
}
