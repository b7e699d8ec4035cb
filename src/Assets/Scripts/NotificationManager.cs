/*
 * Base for platform notification managers: subclasses schedule, show and cancel local
 * notifications and supply the push token, while this class decides what to schedule. Going to
 * background cancels pending local notifications and, outside the tutorial, schedules new ones
 * from player state. Returning to foreground cancels them. Loading the Android main menu scene
 * outside any tutorial initializes notifications and sends the push token once over the commands
 * websocket.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public abstract class NotificationManager : MonoBehaviour, IForegroundController, IOnSceneLoadedObserver
{
	protected abstract void ScheduleNotification(string notificationStr, int remainingSeconds, int notificationId);
	protected abstract void ShowNotification(string notificationStr, int notificationId);
	protected abstract void CancelLocalNotifications();

	public abstract void InitializeNotifications();
	public abstract byte[] GetToken();
	public abstract string GetTokenString();
	
	/// <summary>
	/// One id per notification kind; all reminders share REMINDER_NOTIFICATION_ID.
	/// </summary>
	private const int FORGE_READY_NOTIFICATION_ID = 0;
	private const int ASSEMBLER_NOTIFICATION_ID = 1;
	private const int UPGRADE_NOTIFICATION_ID = 2;
	private const int TITAN_REPAIRED_NOTIFICATION_ID = 3;
	private const int URANIUM_FULL_NOTIFICATION_ID = 4;
	private const int TITANIUM_FULL_NOTIFICATION_ID = 5;
    private const int REMINDER_NOTIFICATION_ID = 6;
    private const int SKILLPOINTS_NOTIFICATION_ID = 7;
    private const int ATTACK_NOTIFICATION_ID = 8;
	private const int AUTOBATTLE_NOTIFICATION_ID = 9;
	
	private static NotificationManager _instance;
	/// <summary>
	/// Set after the first token send, so later scene loads skip it.
	/// </summary>
	public bool tokenSent;
	
	public static NotificationManager Instance
	{
		get { return _instance; }
	}
	
	protected NotificationManager()
	{
	}
    
    protected virtual void Start()
    {
        ApplicationPauseManager.Instance.Register(this);
        OnSceneLoadedManager.Subscribe(this);
        _instance = this;
    }
	
	protected virtual void Update()
    {
        // Holding S schedules the full set again on every frame the key is down.
        if (Input.GetKey(KeyCode.S))
        {
            CreateLocalNotifications();
        }
	}

    public void OnBackground()
    {
        // Cancelling first means scheduling starts from an empty set.
        CancelLocalNotifications();

        if (!TutorialManager.instance.active)
        {
            CreateLocalNotifications();
        }
    }

    public void OnForeground()
    {
        CancelLocalNotifications();
        
    }
    
	public void OnLevelWasLoadedEx(string sceneName)
	{
		// Any active tutorial, normal or battle, skips initialization and the token send.
		if (TutorialManager.instance.activeBattleTutorial != 0 || TutorialManager.instance.active)
		{ 
			return; 
		}

		if(sceneName == "MainMenuSceneAndroid" && !TutorialManager.instance.active)
		{
			InitializeNotifications();
			StartCoroutine(SendToken());
		}
	
	}

    public void ShowAttackNotification()
    {
        ShowNotification(LocalizationManager.Instance.GetText("tid_notification_attacked"), ATTACK_NOTIFICATION_ID);
    }

	private void ScheduleForgeReady(int remainingSeconds)
    {
        ScheduleNotification(LocalizationManager.Instance.GetText("tid_notification_forge_ready"), remainingSeconds, FORGE_READY_NOTIFICATION_ID);
    }
	
	private void ScheduleAssemblerNotification(int remainingSeconds)
    {
		ScheduleNotification(LocalizationManager.Instance.GetText("tid_notification_titan_assembled"), remainingSeconds, ASSEMBLER_NOTIFICATION_ID);
    }

	private void ScheduleTitanRepaired(int remainingSeconds)
	{
		ScheduleNotification(LocalizationManager.Instance.GetText("tid_notification_titan_repaired"), remainingSeconds, TITAN_REPAIRED_NOTIFICATION_ID);
	}

	private void ScheduleUraniumFull(int remainingSeconds)
	{
		ScheduleNotification(LocalizationManager.Instance.GetText("tid_notification_uranium_full"), remainingSeconds, URANIUM_FULL_NOTIFICATION_ID);
	}

	private void ScheduleTitaniumFull(int remainingSeconds)
	{
		ScheduleNotification(LocalizationManager.Instance.GetText("tid_notification_titanium_full"), remainingSeconds, TITANIUM_FULL_NOTIFICATION_ID);
	}

    private void ScheduleReminderNotification(int id, int remainingSeconds)
    {
        // The text id is built from the reminder key, e.g. key 2 uses tid_notification_reminder_2.
        ScheduleNotification(LocalizationManager.Instance.GetText("tid_notification_reminder_" + id), remainingSeconds, REMINDER_NOTIFICATION_ID);
    }

    private void ScheduleSkillPointsNotification(int remainingSeconds)
    {
        ScheduleNotification(LocalizationManager.Instance.GetText("tid_notification_skillpoints_full"), remainingSeconds, SKILLPOINTS_NOTIFICATION_ID);
    }

	private void ScheduleAutoBattleReady(int remainingSeconds)
    {
		ScheduleNotification(LocalizationManager.Instance.GetText("tid_notification_autobattle_ready"), remainingSeconds, AUTOBATTLE_NOTIFICATION_ID);
    }
	
    #region Token
    
    protected System.Collections.IEnumerator SendToken()
    {
        // Waits 3 seconds before reading the token; it is read through the static instance and
        // sent only if not empty and not yet sent.
        yield return new WaitForSeconds(3f);
        var token = Instance.GetTokenString();
        if (!tokenSent && !string.IsNullOrEmpty(token))
        {
            JSONClass jsonClass = new JSONClass();
            jsonClass["channel"] = "push_notification";
            jsonClass["type"] = "token";
            JSONClass data = new JSONClass();
            data["token"] = token;
            jsonClass["data"] = data;
            
            WebsocketsManager.Send(ConnectionManager.Instance.GetCommandsWebSocketUrl(), jsonClass.ToString());
            tokenSent = true;
        }
    }
    
    #endregion
    
    private void CreateLocalNotifications()
	{
		int currentTimestamp = Utils.GetTimestamp();

        // Reminders are scheduled before the player check, so they are created even without a
        // loaded player; each value is used directly as the delay in seconds.
        ObmelorDictionary<int, int> reminderNotifications = GameDataManager.Instance.reminderNotifications;
        if (reminderNotifications != null)
        {
            foreach (KeyValuePair<int, int> reminderNotification in reminderNotifications)
            {
                ScheduleReminderNotification(reminderNotification.Key, reminderNotification.Value);
            }
        }

		Player player = PlayerManager.Instance.player;
		if (player == null)
			return;

		foreach(Titan titan in player.titans.Values) 
		{
			if (titan == null) continue;
			else if (titan.HasAllPieces() &&  !titan.collected && titan.collect != -1 && titan.collect > currentTimestamp)
			{
				int remainingSeconds = titan.collect - currentTimestamp;				
				ScheduleAssemblerNotification(remainingSeconds);
			}
			// A repair end time in the future gives the remaining repair time as the delay.
			if (titan.endRepairTs > 0 && titan.endRepairTs - currentTimestamp > 0) 
			{
				ScheduleTitanRepaired(titan.endRepairTs - currentTimestamp);
			}
		}

		// Each extractor reports its time until full; zero or less schedules nothing.
		ExtractorUraniumBuilding building = (ExtractorUraniumBuilding)player.GetBuildingByBuildingType(BuildingType.EXTRACTOR_U);
		if (building != null)
		{
			int time = building.timeToFill();
			if (time > 0)
			{
				ScheduleUraniumFull(time);
			}
		}

		ExtractorTitaniumBuilding building2 = (ExtractorTitaniumBuilding)player.GetBuildingByBuildingType(BuildingType.EXTRACTOR_T);
		if (building2 != null)
		{
			int time = building2.timeToFill();
			if (time > 0)
			{
				ScheduleTitaniumFull(time);
			}
		}

        ForgeBuilding forge = player.forge;
		if (forge != null)
		{
			// Forge delay is the group's start timestamp plus the box wait time minus now, e.g.
			// start 1000, wait 3600, now 2000 gives 2600.
			ForgeBoxData data = GameDataManager.Instance.forgeBoxes[PlayerManager.Instance.player.GetCurrentFree()];
			int start = PlayerManager.Instance.player.objTimestamps["forge_" + data.group].AsInt;
			int time = start + data.forgeCost.waitTime - currentTimestamp;

            if (time > 0)
            {
                ScheduleForgeReady(time);
            }
		}

        AcademyBuilding academy = (AcademyBuilding)player.GetBuildingByBuildingType(BuildingType.ACADEMY);
        if (academy != null && academy.currentLevel > 0 && academy.startTs > 0)
        {
            SkillPointsData skillPointsData = GameDataManager.Instance.skillPointsData;
            // Points earned so far, capped at maxPoints; e.g. startTs 0, time2point 600, maxPoints
            // 10, now 2500 gives 4 points, so the points are full at 6000 and the delay is 3500.
            int total = Mathf.FloorToInt((currentTimestamp - academy.startTs) / (float)skillPointsData.time2point);
            total = Mathf.Min(total, skillPointsData.maxPoints);

            if (total < skillPointsData.maxPoints) 
			{
                int ts = academy.startTs + (skillPointsData.maxPoints * skillPointsData.time2point);
                ScheduleSkillPointsNotification(ts - currentTimestamp);
            }
        }
        
		if (player.autoBattleTs > 0)
        {
            AutoBattleData data = GameDataManager.Instance.autoBattleData;
			
			// Full time is autoBattleTs plus maxPoints intervals; only a positive remainder is
			// scheduled.
			int remainingTime = (player.autoBattleTs + data.maxPoints * data.timeToNextPoint) - currentTimestamp;
			
			if (remainingTime > 0)
			{
				ScheduleAutoBattleReady(remainingTime);	
			}
		}
	}
}
