/*
 * Reads checkpoint definitions from JSON keyed by integer strings, and uses them two ways. On
 * startup it maps the player's saved checkpoint to a scene to load, preparing tutorial or battle
 * state for it; during the tutorial it sends a checkpoint command for each entry whose battle and
 * step match. A saved value of -777 means there is no pending checkpoint.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Built from the JSON keys battle, step, battle_to_go and step_to_go; gotoStep is read as a short.
/// </summary>
public struct CheckPoint
{
    public int battle;
    public int step;
    public int gotoBattle;
    public short gotoStep;
    public CheckPoint(JSONClass data)
    {
        this.battle = data["battle"].AsInt;
        this.step = data["step"].AsInt;
        this.gotoBattle = data["battle_to_go"].AsInt;
        this.gotoStep = data["step_to_go"].AsShort;
    }
}

public class CheckPointsManager
{
    public ObmelorDictionary<int, CheckPoint> checkPoints;
    public CheckPointsManager(JSONClass data)
    {
        this.checkPoints = new ObmelorDictionary<int, CheckPoint>();
        foreach(KeyValuePair<string, JSONNode> kv in data)
        {
            // int.Parse throws if a key is not a whole number.
            this.checkPoints.Add(int.Parse(kv.Key), new CheckPoint(kv.Value.AsObject));
        }
    }

    /// <summary>
    /// Returns a scene name or an empty string. Once a name is found, the player's checkpoint is
    /// reset to -777 and DONT_LOAD_CHECKPOINT is set, so later calls return empty.
    /// </summary>
    public string CheckCheckPoint(bool isInLogin)
    {
        Player player = PlayerManager.Instance.player;
        string WorldToLoad = string.Empty;
        if (player.checkPoint != -777 && !MainMenuStaticVariables.DONT_LOAD_CHECKPOINT)
        {
            WorldToLoad = CheckCheckPoint(player.checkPoint, isInLogin);
            if(!string.IsNullOrEmpty(WorldToLoad))
            {
                player.checkPoint = -777;
                MainMenuStaticVariables.DONT_LOAD_CHECKPOINT = true;
            }
        }
        return WorldToLoad;
    }
    private string CheckCheckPoint(int checkPoint, bool isInLogin)
    {
        // Looks up entry checkPoint + 1: a saved value of 2 reads entry 3. With no such entry
        // nothing is loaded.
        if (!this.checkPoints.ContainsKey(checkPoint + 1))
        {
            return string.Empty;
        }
        // Only at login: checkpoint 0 loads TutorialHangarScene, and checkpoint 1 loads
        // BattleEditor with titan "1" on NORMAL level data index 2, after logging the battle
        // start.
        if (isInLogin)
        {
            if (checkPoint == 0)
            {
                TutorialManager.instance.panscan.SetActive(false);
                UILoadingPanelControl.SHOW_ON_LOAD = true;
                GlobalVariables.PAUSE = false;
                Time.timeScale = 1;
                return "TutorialHangarScene";
            }

            if (checkPoint == 1)
            {
                TutorialManager.instance.panscan.SetActive(false);
                UILoadingPanelControl.SHOW_ON_LOAD = true;
                GlobalVariables.PAUSE = false;
                Time.timeScale = 1;
                GlobalVariables.SELECTED_TITANS = new Titan[1] { PlayerManager.Instance.player.titans["1"] };
                UIAndCreationControl.CURRENT_LOADED_LEVEL = "2";
                LevelGeneratorData levelData = GameDataManager.Instance.levelGeneratorData[PVEMode.NORMAL][2];
                GlobalVariables.ruinLevelGenerationData = levelData;
                TutorialManager.instance.runPvEStartCommand = true;
                AnalyticsManager.Instance.BattleStart(GlobalVariables.ruinLevelGenerationData.levelId, GlobalVariables.SELECTED_TITANS, GlobalVariables.ruinLevelGenerationData.maxTitans);
                return "BattleEditor";
            }
        }
        // Other checkpoints above 1 resume only from MainMenuSceneAndroid, continuing the
        // mandatory tutorial at the entry's gotoBattle and gotoStep; the inner scene check repeats
        // this one.
        if (checkPoint > 1 && SceneLoaderHelper.GetActiveSceneName() == "MainMenuSceneAndroid")
        {
            CheckPoint progressInfo = this.checkPoints[checkPoint + 1];
            TutorialManager.instance.activeBattleTutorial = progressInfo.gotoBattle;
            if (SceneLoaderHelper.GetActiveSceneName() == "MainMenuSceneAndroid")
            {
                TutorialManager.instance.ContinueMandatoryTutorialFromMenu(progressInfo.gotoBattle, progressInfo.gotoStep);
            }
            return "MainMenuSceneAndroid";
        }
        return string.Empty;
    }

    public void CheckForCheckPointAndRegister(int battle, int step)
    {
        // Every entry matching both battle and step sends its key, so duplicate definitions send
        // several commands.
        foreach (KeyValuePair<int, CheckPoint> kv in this.checkPoints)
        {
            if (kv.Value.battle == battle)
            {
                if (kv.Value.step == step)
                {
                    this.SendCommand(kv.Key);
                }
            }
        }
    }

    private void SendCommand(int checkPoint)
    {
        CommandManager.Instance.SendCheckPointCommand(checkPoint);
    }
}
