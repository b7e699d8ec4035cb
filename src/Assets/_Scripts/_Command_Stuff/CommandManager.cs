using UnityEngine;
using System;
using System.IO;
using System.Text;
using SimpleJSON;
using System.Collections.Generic;
using BestHTTP.WebSocket;
using System.Security.Cryptography;

public class CommandManager : MonoBehaviour, IRemoteDataSubscriber
{
    public                  StatsControl            waitForCommandResponse;
    public                  bool                    mustSentInitial;
    public                  static bool             IsOnline {
        get {
            return  _online;
        }
        set {
            DebugUtils.Log("##Set## " + value.ToString(), Color.red);
            _online = value;            
        }
    }
    public                     static CommandManager   Instance {
        get {
            return  _instance;
        }
        set {
            _instance   = value;
        }
    }

    static CommandManager   _instance   = null;
    static bool             _online     = false;

    string                                  _realUrl            = string.Empty;
    string                                  _cmdsFile           = string.Empty;
    bool                                    _alreadyConnected   = false;
    List<JSONClass>                         _sentPackets        = new List<JSONClass>();
    List<JSONClass>                         _packetsToSend      = new List<JSONClass>();
    Action<string>                          ConnectedCallback = null;
    Action<string>                          ErrorCallback     = null;
    bool                                    _showStatus         = false;
    float                                   _dispatchLastTime   = 0f;
    float                                   _dispatchDelay      = 0f;
    bool                                    _isDispatchReady    = false;
    bool                                    _sending            = false;

    public static int numCommand = 1;
    public static int numPacket  = 1;

    void    OnDestroy()
    {
        WebsocketsManager.UnSubscribe(_realUrl, this);
        
        ErrorCallback       = null;
        ConnectedCallback   = null;

        _packetsToSend.Clear();
        _packetsToSend = null;

        _sentPackets.Clear();
        _sentPackets = null;

        if (_instance == this) 
        {
            _instance   = null;
        }
    }

    void Start() 
    {
        _instance = this;
        
        _cmdsFile   = Application.persistentDataPath + "/cmds.txt";
    }

    public void InternetAvailable()
    {       
        _isDispatchReady    = true;
        mustSentInitial     = _packetsToSend.Count > 0;

        DebugUtils.Log("CommandManager::InternetAvailable", Color.yellow);        
        
        WebsocketsManager.OpenWebsocket(_realUrl, this);        
    }

    public void InternetNotAvailable()
    {
        IsOnline = false;

        CallErrorCallback();

        ErrorCallback = null;
    }

    public void ConnectionLost()
    {
    }
    

    
    public void Init(Action<string> aConnectedCallback, Action<string> aErrorConnectionCallback)
    {   
        IsOnline            = false;

        ConnectedCallback   = aConnectedCallback;
        ErrorCallback       = aErrorConnectionCallback;

        _realUrl            = ConnectionManager.Instance.GetCommandsWebSocketUrl();

        LoadPending();

        InternetAvailable();
    }

    public void     ResetCallbacks()
    {        
        ConnectedCallback   = null;
        ErrorCallback       = null;
    }

    public void     CallErrorCallback()
    {
        if (ErrorCallback != null) 
        {
            ErrorCallback(string.Empty);
        } 
        else 
        {
            if (ConnectionManager.Instance != null) 
            {
                ConnectionManager.Instance.showPopupConnectionLost = true;
            }
        }
    }

    void    Update()
    {   
        if (_isDispatchReady)
        {
            Dispatch();
        }
    }

    #region WebsocketManager Methods

    public bool OnOpen(WebSocket ws)
    {
        IsOnline = true;

        if (!_alreadyConnected && _packetsToSend.Count <= 0) 
        {
            if (ConnectedCallback != null)
            {            
                ConnectedCallback(string.Empty);
            }            
        }

        if (!mustSentInitial)
        {
            ConnectedCallback = null;
        }

        ErrorCallback     = null;        
        _alreadyConnected = true;

        int     max       = _sentPackets.Count;

        if (max > 0) 
        {
            for (int i = max -1; i >= 0; i --) 
            {
                _packetsToSend.Insert(0, _sentPackets[i]);
            }
            
            _sentPackets.Clear();
            _sending = false;
        }
        return false;
    }

    public bool OnClosed(WebSocket ws, UInt16 code, string message)
    {        
        return false;
    }

    public bool OnMessage(WebSocket ws, string message)
    {
        return ParseResponse(message);
    }

    public bool OnError(WebSocket ws, Exception ex)
    {        
        IsOnline = false;

        CallErrorCallback();

        ErrorCallback = null;
        
        return false;
    }

    public bool OnMessageNotHandled(WebSocket ws, string message)
    {   
        Debug.LogError("Failed: " + message);
        _sending = false;
        ConnectionManager.Instance.errorIsInvalidtimestamp |= message.Contains("invalid timestamp");
        ConnectionManager.Instance.showPopupCommandError = true;   
        ConnectionManager.Instance.actionCallback = ConnectedCallback;
        return true;
    }

    #endregion

	public void AddCommand(Command cmd, bool sendWhileTutorial = false)
    {
        if (TutorialManager.instance.active && !sendWhileTutorial)
        {
            return;
        }
        int       max       = _packetsToSend.Count;		
		JSONClass cmdJson   = cmd.ToJSON();
		JSONClass dataPacks = null;

        if (max <= 0)
        {
			dataPacks = new JSONClass();
            dataPacks["session"] = new JSONData(uint.Parse(ConnectionManager.Instance.sessionID));
            dataPacks["pack"]    = new JSONData(numPacket);					
			_packetsToSend.Add(dataPacks);
			numPacket ++;
        }
        else
        {
			dataPacks = _packetsToSend[max-1];
        }
		
		if (!dataPacks.ContainsKey("cmds")) 
		{
			dataPacks["cmds"] = new JSONClass ();
		}

        dataPacks["cmds"].Add(numCommand.ToString(), cmdJson);
        numCommand ++;
		dataPacks["sign"] = new JSONData(GenerateSignature (dataPacks ["cmds"].AsObject));

        Debug.LogFormat("<color=cyan>{0}</color>", dataPacks);
    }

	void Dispatch() 
    {
        if ((Time.realtimeSinceStartup - _dispatchLastTime) >= _dispatchDelay)
        {            
	        if (_online && !_sending) 
	        {
				SendNextCommand ();
			}
            
            _dispatchDelay      = GameDataManager.Instance != null && GameDataManager.Instance.globals != null ? GameDataManager.Instance.GetGlobal(GLOBAL.COMMANDS_DELAY).AsFloat: 5;
            _dispatchLastTime   = Time.realtimeSinceStartup;
        }
	}

	void SetSendig(bool sending) 
	{
		_sending = sending;		
	}

	void SendNextCommand()
    {
		int       max         = _packetsToSend.Count;
        if (max > 0)
        {            
            JSONClass dataPacket  = _packetsToSend[0];
            _sending = true;
            #if DEBUG_MODE|| DEVELOPMENT_BUILD
            Debug.Log(dataPacket);
            #endif
			DebugUtils.Log(dataPacket, Color.magenta);
            WebsocketsManager.Send(_realUrl, dataPacket);
            ConnectionManager.Instance.sessionID = ObmelorRandomManager.Instance.seed;
            _sentPackets.Add(dataPacket);
            _packetsToSend.RemoveAt(0); 
        }
        else
        {
            _sending   = false;
        }
    }

    public void SendTimeRequest()
    {
        JSONClass   cmdJson = new JSONClass();

        cmdJson.Add("channel", "settings");
        cmdJson.Add("type", "return");

        cmdJson.Add("data", new JSONClass());
        WebsocketsManager.Send(_realUrl, cmdJson.ToString());        
	}
    
	bool ParseResponse(string data)
    {
		bool parsed = false;
        JSONClass  response = JSON.Parse(data).AsObject;
        if (response["status"].Value == "success")
        {
            int     packId       = response["data"].AsObject["pack"].AsInt;
            JSONClass  sentPacket   = _sentPackets[0];

            _sentPackets.RemoveAt(0);

            JSONClass  sentPacketObj = JSON.Parse(sentPacket).AsObject;
            if (packId == sentPacketObj["pack"].AsInt)
            {
                string  cmd     = sentPacket.ToString();
				bool   hasReset = cmd.Contains("player_reset") || cmd.Contains("collections_get");

                SetSendig(false);
                
                if (hasReset)
				{
					ConnectionManager.Instance.backToMainmenu = true;
				}

                if (waitForCommandResponse != null)
	            {
	                waitForCommandResponse.GoToHangarAfterCinematic();
	                waitForCommandResponse = null;
	            }

                Debug.Log(string.Format("Packet {0} success", packId));
            }
            else
            {
                //corrupto el command packet, proco command error 
                _sending = false;
                _packetsToSend.Clear();
                _sentPackets.Clear();
                numPacket ++;

                ConnectionManager.Instance.showPopupCommandError = true;   
                ConnectionManager.Instance.actionCallback = ConnectedCallback;
                mustSentInitial     = false;
            }            

            parsed = true;
        }

        if (mustSentInitial && _packetsToSend.Count <= 0)
        {
            ConnectionManager.Instance.actionCallback = ConnectedCallback;
            mustSentInitial     = false;
        }

		return parsed;
    }

	public uint GenerateSignature(JSONClass obj) {

		List<string>    keys            = new List<string>();

		foreach (string item in obj.Keys) {
			keys.Add (item);
		}

		keys.Sort ();

        JSONClass        source          = new JSONClass();

		foreach (string k in keys) {
			source [k] = obj [k].AsObject;
		}		        
		string     cmdsSerialized  = Constants.CommandsSignature;
                   cmdsSerialized += Constants.Release;
                   cmdsSerialized += ConnectionManager.userID;
                   cmdsSerialized += ConnectionManager.Instance.sessionID;
                   cmdsSerialized += source.ToString().Replace(" ", string.Empty);

		uint       result          = xxHash.CalculateHash(Encoding.UTF8.GetBytes(cmdsSerialized));
		
		return result;
	}

	
    [Serializable]
    protected class CommandsStorage 
    {
        public List<string> commands = new List<string>();
    }

    void    StorePending()
    {
        int     maxToSend   = _packetsToSend.Count;
        int     maxSent     = _sentPackets.Count;

        if (maxToSend <= 0 && maxSent <= 0)
        {
            return;
        }

        CommandsStorage storage = new CommandsStorage();

        List<string>        packs   = storage.commands;

        if (maxSent > 0)
        {
            for (int i = 0; i < maxSent; i++)
            {
                packs.Add(_sentPackets[i].SaveToBase64());
            }
            _sentPackets.Clear();
        }

        for (int i = 0; i < maxToSend; i++)
        {
            packs.Add(_packetsToSend[i].SaveToBase64());
        }

		File.WriteAllText(_cmdsFile, JsonUtility.ToJson(storage));

        _packetsToSend.Clear();
    }

    void    LoadPending()
    {
        _packetsToSend.Clear();

        if (File.Exists(_cmdsFile))
        {
            string  json    = File.ReadAllText(_cmdsFile);

            CommandsStorage     storage = JsonUtility.FromJson<CommandsStorage>(json);

            List<string>        packs   = storage.commands;

            for (int j = 0, max = packs.Count; j < max; j++)
            {
                _packetsToSend.Add(JSONNode.LoadFromBase64(packs[j]).AsObject);
            }

            try
            {
                File.Delete(_cmdsFile);

            }
            catch (System.Exception )
            {

            }           
        } 
    }

    public void Paused()
    {        
        _sending            = false;
		IsOnline    		= false;

        StorePending();
    }

    public void UnPaused()
    {
        _sending  = false;

        LoadPending();

        mustSentInitial           = _packetsToSend.Count > 0;
        IsOnline    = WebsocketsManager.IsOpen(_realUrl);
    }        

#region COMMANDS

    public void SendTutorialEndCommand(string tutId)
    {      
        try
        {
			TutorialEndCommand cmd      = new TutorialEndCommand (tutId);
            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendCheckPointCommand(int checkPoint)
    {
        try
        {
			CheckPointCommand cmd  = new CheckPointCommand(checkPoint);
            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendOfferPurchaseCommand(string idStore, List<int> pieces)
    {        
        try
        {
            OfferPurchaseCommand    cmd = new OfferPurchaseCommand(idStore, pieces);

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendOfferClaimCommand(string type, int titanId, List<int> pieces = null)
    {
        try
        {
            OfferClaimCommand   cmd     = new OfferClaimCommand(type, titanId, pieces); 

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }    

    public void SendTimeBoxClaimCommand(int boxId, PlayerTitanPart ptp = null)
    {       
        try
        {
            TimeBoxClaimCommand     cmd     = new TimeBoxClaimCommand(boxId, ptp);

			AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }    
    
    public void SendPlayerLevelUpCommand(string[] ptpsUids)
    {
        try
        {
            PlayerLevelUpCommand     cmd     = new PlayerLevelUpCommand(ptpsUids);

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }    

    
    public void SendAllianceEditCommand()
    {
        
        try
        {            
            AllianceEditCommand     cmd     = new AllianceEditCommand();

            AddCommand(cmd);

        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendTitansDefendingCommand(List<int> titans)
    {
        try
        {
            TitansDefendingCommand     cmd     = new TitansDefendingCommand(titans);

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

	public void SendPilotPromoteCommand(string aPilot)
	{
        try
        {
    		PilotPromoteCommand     cmd     = new PilotPromoteCommand(aPilot);
    
            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
	}

    public void SendClaimGiftAlliance(string hash, List<string> pieces)
    {
        try
        {            
            ClaimAllianceGiftCommand     cmd     = new ClaimAllianceGiftCommand(hash, pieces);

            AddCommand(cmd);

        }
        catch (Exception)
        {
            ConnectionManager.Instance.SendError("Command: ", Environment.StackTrace);
        }
    }

    public void SendPlayerMessageAlliance(string to, string text, List<KeyValuePair<string,PlayerTitanPart>> pieces, List<Artifact> artifacts, int t, int u)
    {
        try
        {            
            SendAlliancePlayerMessageCommand     cmd     = new SendAlliancePlayerMessageCommand(to, text, pieces, artifacts, t, u);

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendForgeRandomCommand(string ptpUid, int forgeType)
    {       
        try
        {
            ForgeRandomCommand     cmd     = new ForgeRandomCommand(ptpUid, forgeType);

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendForgePackageCommand(List<PlayerTitanPart> ptps, int packageId)
    {
        try
        {            
            ForgePackageCommand     cmd     = new ForgePackageCommand(ptps, packageId);

            AddCommand(cmd);

        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendForgeSpeedupCommand(int forgeType)
    {
        try
        {            
            ForgeSpeedupCommand     cmd     = new ForgeSpeedupCommand(forgeType);

            AddCommand(cmd);                        
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendUpgradeStartCommand(BuildingType aBuildingType)
    {
        try
        {
            UpgradeStartCommand     cmd     = new UpgradeStartCommand(aBuildingType);
            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendUpgradeNowCommand(BuildingType aBuildingType)
    {
        try
        {
            UpgradeNowCommand cmd     = new UpgradeNowCommand(aBuildingType);

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendUpgradeFinishCommand(BuildingType aBuildingType)
    {
        try
        {            
	        UpgradeFinishCommand     cmd     = new UpgradeFinishCommand(aBuildingType);
            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendUpgradeDoneCommand(BuildingType aBuildingType)
    {
        try
        {            
            UpgradeDoneCommand     cmd     = new UpgradeDoneCommand(aBuildingType);

            AddCommand(cmd);

        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendAssembleStartCommand(Titan t)
    {
        try
        {
            AssembleStartCommand     cmd     = new AssembleStartCommand(t);

            AddCommand(cmd);
                    
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendAssembleUpdateCommand(Titan t, Titan original)
    {
        try
        {
            AssembleUpdateCommand     cmd     = new AssembleUpdateCommand(t, original);

            AddCommand(cmd);

        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendAssembleSpeedupCommand()
    {
        try
        {
            AssemblerSpeedupCommand     cmd     = new AssemblerSpeedupCommand();

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendAssembleClaimCommand(Titan t)
    {
        try
        {            
            AssembleClaimCommand     cmd     = new AssembleClaimCommand(t);

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendPveEventStartCommand(int eventId, Titan titan)
    {
        try
        {            
            PveEventStartCommand     cmd     = new PveEventStartCommand(eventId, titan);

            AddCommand(cmd);

        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendPVEStartCommand(int pve, List<Titan> titans, bool sendWhileTutorial = false)
    {
        try
        {
            PVEStartCommand     cmd     = new PVEStartCommand(pve, titans);

            AddCommand(cmd, sendWhileTutorial);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendPieceRankCommand(Titan aBase)
    {
        try
        {            
            RankPieceCommand     cmd     = new RankPieceCommand(aBase);

            AddCommand(cmd);
            
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendPieceFuseCommand(Titan aBase, List<PlayerTitanPart> materials)
    {
        try
        {
            FusePieceCommand     cmd     = new FusePieceCommand(aBase, materials);

            AddCommand(cmd);
            
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

	public void SendSkillUpgradeCommand(string pilot, string skill)
	{
        try
        {
    		SkillUpgradeCommand     cmd     = new SkillUpgradeCommand(pilot, skill);
    
            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
	}

	public void SendSkillPointsBuyCommand()
	{
        try
        {
    		SkillPointsCommand     cmd     = new SkillPointsCommand();
    
            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
	}

    public void SendPveEventEndCommand(int eventId, ObmelorDictionary<string, int> turretsDestroyed, List<GameObject> titans, bool win, float remainingTime)
    {
        try
        {
            PveEventEndCommand     cmd     = new PveEventEndCommand(eventId, titans, turretsDestroyed, win, remainingTime);

			AddCommand(cmd);

        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }

		PlayerManager.Instance.player.SaveData();        
    }

	public void SendPVEEndCommand(int ruinID, ObmelorDictionary<string, int> turretsDestroyed, List<GameObject> allTitans, bool win, bool retreat)    
	{        
        try
        {
			PVEEndCommand     cmd     = new PVEEndCommand(ruinID, allTitans, turretsDestroyed, win, retreat);

            AddCommand(cmd);

        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }

        PlayerManager.Instance.player.SaveData();
    }

	public void SendPVPEndCommand(string battleId, string enemyId, string pvp, ObmelorDictionary<string, int> turrets, JSONClass titansJson, JSONClass statsJson, bool win, List<PlayerTitanPart> pieces, bool retreat)    
	{        
        try
        {
			PVPEndCommand     cmd     = new PVPEndCommand(battleId, enemyId, pvp, turrets, titansJson, statsJson, win, pieces, retreat);

            AddCommand(cmd);

        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }

        PlayerManager.Instance.player.SaveData();
    }        

	public void SendResourcesConvertCommand(int b2c)
	{
        try
        {            
    		ResourcesConvertCommand     cmd     = new ResourcesConvertCommand(b2c);
            AddCommand(cmd);

        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }

        PlayerManager.Instance.player.SaveData();
	}    

	public void SendExtractorsCollectCommand(string r, bool minRequired)
	{        
        try
        {            
    		ExtractorsCollectCommand     cmd     = new ExtractorsCollectCommand(r, minRequired);

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
	}	

    public void SendTitanStartRepairCommand(Titan titan)
    {        
        try
        {
            TitanStartRepairCommand     cmd     = new TitanStartRepairCommand(titan);


            AddCommand(cmd);        

        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendTitanRepairCommand(Titan titan)
    {
        try
        {
            TitanRepairCommand     cmd     = new TitanRepairCommand(titan);

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendTitanRepairAll()
    {
        try
        {
            RepairAllCommand     cmd     = new RepairAllCommand();

            AddCommand(cmd, true);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }    

    public void SendRewardClaimCommand(string reward, int id)
    {
        try
        {            
            RewardClaimCommand     cmd     = new RewardClaimCommand(reward, id);

            AddCommand(cmd, true);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendInitStateCommand()
    {
        try
        {
            InitStateCommand initState = new InitStateCommand ();

            AddCommand(initState, true);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendTitanSpeedupRepairCommand(Titan t)
	{        
        try
        {
            TitanSpeedupRepairCommand     cmd     = new TitanSpeedupRepairCommand(t);

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
	}

    #region ADMIN COMMANDS

    public void SendAdminResourcesSetCommand(int t, int u, int c)
    {
        try
        {            
            AdminResourcesSetCommand     cmd     = new AdminResourcesSetCommand(t, u, c);

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }    
    #endregion

    public void SendTitanDisassembleTitanCommand(Titan t)
    {
        try
        {
            TitanDisassembleCommand     cmd     = new TitanDisassembleCommand(t);

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendPVEAutoBattleCommand(int pveId, List<GameObject> titans, int turrets, bool win)
	{        
        try
        {
            PVEAutoBattleCommand     cmd     = new PVEAutoBattleCommand(pveId, titans, turrets, win);

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
	}

    public void SendPVEAutoBattleBuyCommand()
	{        
        try
        {
            AutoBattleBuyCommand cmd     = new AutoBattleBuyCommand();

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
	}

    public void SendPVPStartCommand(string defender, string map, List<Titan> titans)
    {        
        try
        {
            PVPStartCommand     cmd     = new PVPStartCommand(defender, map, titans);

			AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendPVPDefenderCommand(string battleId)
    {        
        try
        {
            PVPReceivedCommand     cmd     = new PVPReceivedCommand(battleId);

			AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendScoutCommand()
    {        
        try
        {
            ScoutCommand     cmd     = new ScoutCommand ();

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendScoutBuyCommand()
    {        
        try
        {
            ScoutBuyCommand     cmd     = new ScoutBuyCommand();

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

	public void SendPVPClaimCommand(string ranking, PlayerTitanPart ptp)
    {        
        try
        {            
            PVPClaimCommand     cmd     = new PVPClaimCommand(ranking, ptp);

            AddCommand(cmd);

        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendGoalClaim(string group, int goal)
    {        
        try
        {
            GoalClaimCommand     cmd     = new GoalClaimCommand(group, goal);

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendMarketClaim(int item, int piece)
    {
        try
        {            
            MarketClaimCommand     cmd     = new MarketClaimCommand(item, piece);

            AddCommand(cmd);

        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendDefenseBuyCommand()
    {
        try
        {            
            DefenseBuyCommand     cmd     = new DefenseBuyCommand();

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendDefensesUpgradeCommand(Dictionary<string, Dictionary<int, int>> dic)
    {
        try
        {            
            DefensesUpgradeCommand     cmd     = new DefensesUpgradeCommand(dic);

            AddCommand(cmd);

        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendCollectionStartCommand(Titan t)
    {
        try
        {
            CollectionStartCommand   cmd = new CollectionStartCommand(t);

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendCollectionUpdateCommand(Titan t)
    {
        try
        {
            CollectionUpdateCommand   cmd = new CollectionUpdateCommand(t);

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendCollectionSpeedupCommand(Titan t)
    {
        try
        {
            CollectionSpeedupCommand   cmd = new CollectionSpeedupCommand(t);

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }

    public void SendCollectionClaimCommand(Titan t)
    {
        try
        {
            CollectionClaimCommand   cmd = new CollectionClaimCommand(t);

            AddCommand(cmd);
        }
        catch (Exception e)
        {
            ConnectionManager.Instance.SendError("Command: ", e + ":" + Environment.StackTrace);
        }
    }
	#endregion
}
