/*
 * Awake publishes the scene's instance. Start shows the controller's loading blocker and requests
 * player/info for the user id. A reply with a nonzero alliance id stores that alliance, otherwise
 * the alliance info is cleared; either way controller.Init then opens the screens. A failed
 * request opens them with the alliance info already held.
 */
using SimpleJSON;
using UnityEngine;

// The alliance scene's manager: asks the server which alliance the player is in, then opens the alliance screens.
public class MegaManagerAlliance : MonoBehaviour
{
    public static MegaManagerAlliance Instance { get; private set; }

    public AllianceController controller;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Init();
    }

    void OnDestroy()
    {
        controller = null;
        // Clears Instance only if it still points here, so a newer instance set in its Awake is
        // kept.
        if (Instance == this)
            Instance = null;
    }

    public void Init()
    {
        controller.blocker.gameObject.SetActive(true);
        controller.blocker.Init("tid_loading");
        ObmelorDictionary<string, string> dict = Utils.CreateCommonDictionary("-1");
        dict.Add("info", ConnectionManager.userID);
        PVPCommunicationManager.Instance.StartCallService("player/info", "GET", dict, GotPlayer, DidntGetPlayer);
    }

    void GotPlayer(JSONClass json)
    {
        JSONClass alliance = json["data"].AsObject["alliance"].AsObject;
        if (alliance["id"].AsInt != 0)
            PlayerManager.Instance.player.SetAllianceInfo(alliance);
        else
            PlayerManager.Instance.player.ClearAllianceInfo();
        controller.Init(string.Empty);
    }

    void DidntGetPlayer(string msg)
    {
        controller.Init(string.Empty);
    }
}
