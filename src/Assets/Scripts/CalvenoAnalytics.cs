/*
 * Queues analytics events as JSON strings keyed by tracker name and sends them one at a time
 * through ConnectionManager. It also saves unsent events to a text file while the app is in the
 * background. SendEvent only enqueues. Update calls Dispatch about every DispatchDelay seconds,
 * and each response that ends in ParseResponse removes the head and requests the next, so one
 * Dispatch keeps sending until the queue empties or an error stops it. On background the queue is
 * written out and cleared; on foreground it is reloaded from that file, which is then deleted.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class CalvenoAnalytics : MonoBehaviour, IForegroundController
{
	private const float DispatchDelay = 10.0f; // 10 seconds
	private static CalvenoAnalytics _instance = null;
	private string _analyticsFile = string.Empty;

	/// <summary>
	/// One queued event: the serialized JSON body, and whether it goes through SendFunnel rather
	/// than SendEvent.
	/// </summary>
	public struct CalvenoAnalyticsPacket
	{
		public bool isFunnel;
		public string packet;
	}

	/// <summary>
	/// Head of the queue at the time of the last request; it is peeked, not removed, so an error
	/// leaves it first in line.
	/// </summary>
	private KeyValuePair<string, CalvenoAnalyticsPacket> _currentPacket;
	private Queue<KeyValuePair<string, CalvenoAnalyticsPacket>> _packets = new Queue<KeyValuePair<string, CalvenoAnalyticsPacket>>();
	/// <summary>
	/// True while a send chain is in flight, which stops Dispatch from starting a second chain;
	/// cleared when the queue is found empty or on error.
	/// </summary>
	private bool _sending;

    private int _endSessionTs;
    private float _lastDispatchTime;

    public static CalvenoAnalytics Instance
    {
        get { return _instance; }
        set { _instance = value; }
    }

    void Start()
    {
        _instance = this;
        ApplicationPauseManager.Instance.Register(this);
		// The path must be set before Init, since LoadPending reads it.
		_analyticsFile = Application.persistentDataPath + "/anal.txt";
		Init();
    }

    public void Init()
    {
		LoadPending();
    }

    public void Update()
    {
        if ((Time.realtimeSinceStartup - _lastDispatchTime) > DispatchDelay)
        {
            Dispatch();
            _lastDispatchTime = Time.realtimeSinceStartup;
        }
    }

    private void Dispatch()
    {
        if (!_sending)
        {
            SendNextEvent();
        }
    }

	public void SendEvent(string tracker, Dictionary<string, object> dic, bool isFunnel = false)
    {
		JSONClass packet = new JSONClass();
		foreach (var keyValue in dic)
		{
			// Every value is stored as its ToString text, and a null value becomes an empty
			// string.
			packet[keyValue.Key] = (keyValue.Value == null ? string.Empty : keyValue.Value.ToString());
		}
        
        // ConnectionManager adds to the packet here, before it is serialized on the line below.
        ConnectionManager.Instance.SetEventData(packet);
		
		CalvenoAnalyticsPacket a = new CalvenoAnalyticsPacket { isFunnel = isFunnel, packet = packet.ToString() };
		
		var kv = new KeyValuePair<string, CalvenoAnalyticsPacket>(tracker, a);
		_packets.Enqueue(kv);
    }

    private void SendNextEvent()
    {
        var connectionManager = ConnectionManager.Instance;
        if (connectionManager == null)
        {
            return;
        }

        // An empty queue ends the chain by clearing _sending, so the next Dispatch may start
        // again.
        _sending = _packets.Count > 0;
		if (_sending)
		{
			_currentPacket = _packets.Peek();
			var requested = false;

			if (_currentPacket.Value.isFunnel)
            {
				requested = connectionManager.SendFunnel(_currentPacket.Key, _currentPacket.Value, ParseResponse, ParseError);
            }
			else 
			{
				requested = connectionManager.SendEvent(_currentPacket.Key, _currentPacket.Value, ParseResponse, ParseError);
			}

			// If no request was issued, the head is treated as answered: ParseResponse drops it
			// and moves on, so that event is discarded rather than retried.
			if (!requested)
			{
				ParseResponse(string.Empty);
			}
		}
    }
    
    /// <summary>
    /// Success path: removes the sent packet, then the finally block requests the next one, even
    /// when Dequeue threw on an empty queue.
    /// </summary>
    private void ParseResponse(string response)
    {
        try
        {
            _packets.Dequeue();
        }
        catch (Exception)
        {
            return;
        }
        finally
        {
            SendNextEvent();
        }
    }

    /// <summary>
    /// On error the packet stays at the head and _sending is cleared, so the next Dispatch, up to
    /// DispatchDelay seconds later, sends it again.
    /// </summary>
    private void ParseError(string message)
    {
        _sending = false;
    }

	public void StorePending()
    {
		if (_packets.Count == 0)
		{
			return;
		}
		
		var writer = new StreamWriter(_analyticsFile);
		foreach (var kv in _packets)
		{
			// Each line is isFunnel|tracker|json; the bool prints as True or False, which
			// bool.Parse reads back.
			writer.WriteLine(kv.Value.isFunnel + "|" + kv.Key + "|" + kv.Value.packet);
		}
		
		writer.Close();
		// Clearing keeps the saved events from being sent from memory as well as after LoadPending
		// reloads them.
		_packets.Clear();
    }
    
    private void LoadPending()
    {
		_packets.Clear();
		
		if (File.Exists(_analyticsFile))
		{
			StreamReader reader = new StreamReader(_analyticsFile);
			while (reader.Peek() >= 0)
			{
				var currentLine = reader.ReadLine();
				// The limit of 3 parts keeps any '|' inside the JSON body in the last part; the
				// else branch reads two-part lines as tracker|json with isFunnel false.
				var arr = currentLine.Split(new char[] {'|'}, 3);
				if (arr.Length == 3)
				{
					CalvenoAnalyticsPacket a = new CalvenoAnalyticsPacket{ isFunnel = bool.Parse(arr[0]), packet = arr[2] };
					_packets.Enqueue(new KeyValuePair<string, CalvenoAnalyticsPacket>(arr[1], a));
				}
				else
				{
					CalvenoAnalyticsPacket a = new CalvenoAnalyticsPacket{ isFunnel = false, packet = arr[1] };
					_packets.Enqueue(new KeyValuePair<string, CalvenoAnalyticsPacket>(arr[0], a));
				}
			}
			
			reader.Close();
			// Deleting the file after reading keeps the same events from being loaded twice.
			File.Delete(_analyticsFile);
		}
    }
	
    public void OnBackground()
    {
        _endSessionTs = Utils.GetTimestamp();
			
        StorePending();
    }

    public void OnForeground()
    {
        ConnectionManager.ConstantRandomSessionId = Utils.GenerateRandomSessionId();
        ConnectionManager.sessionStart = Utils.GetTimestamp();

        // Only checked after a previous background, and not in the login scene.
        if (_endSessionTs != 0 && SceneLoaderHelper.GetActiveSceneName() != "LoginScene")
        {
            int currentTs = Utils.GetTimestamp();
            // A gap above 600, in Utils.GetTimestamp units, counts as a new session and is
            // reported with the fresh session id.
            if (currentTs - _endSessionTs > 600)
            {
                // send new session start
                AnalyticsManager.Instance.SessionStart(ConnectionManager.ConstantRandomSessionId, ConnectionManager.sessionStart, true);
            }
        }

        // LoadPending replaces the whole queue with the file contents.
        LoadPending();
    }
}
