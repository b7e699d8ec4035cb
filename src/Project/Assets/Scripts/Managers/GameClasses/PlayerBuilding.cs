/*
 * Represents one player building: its type, its current level, and the BuildingData that
 * GameDataManager looks up by type. CreateJSONData saves only the level, as a string under
 * "level". Open raises a level-0 building to level 1 and leaves any other level unchanged.
 */
using UnityEngine;
using SimpleJSON;

public class PlayerBuilding
{
	private int _currentLevel;
	public BuildingType buildingType;
	public int upgradeTime;
	public BuildingData buildingData;

	public PlayerBuilding(BuildingType aBuildingType, int aCurrentLevel)
	{
		currentLevel = aCurrentLevel;
		buildingType = aBuildingType;
		buildingData = GameDataManager.Instance.GetBuildingByType(aBuildingType);
	}
	
	public int currentLevel
	{
		get
		{
			return _currentLevel;
		}
		set
		{
			_currentLevel = value;
		}
	}

	/// <summary>
	/// Virtual so that building subclasses can add their own fields to the saved object.
	/// </summary>
	public virtual JSONClass CreateJSONData()
	{
		return new JSONClass{
			{"level", currentLevel.ToString()}
		};
	}

	public void Open()
	{
		if(currentLevel == 0)
		{
			currentLevel = 1;
		}
	}
}
