/*
 * Shows a popup that either reports a PvP battle result or presents a gift or reward, and grants
 * that gift or reward to the player. Init hides every section, then sends a battle result to
 * ProcessLog and anything else to ProcessRewardOrGift. Each path turns on only the sections that
 * have content and fills a fixed pool of card slots. UpdateContentSize then sets the layout
 * padding from the visible sections. ProcessRewardOrGift also stores the reward in fields, and
 * CollectPressed later reads them to grant the items, notify the server and record the claim.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class PopupItemsShow : MonoBehaviour
{
    public Text lblTitle;
    public VerticalLayoutGroup content;
    public GameObject battleLogContent;
    public GameObject forgesContent;
    public GameObject piecesContent;
    public GameObject artifactsContent;
    public GameObject pilotsContent;
    public GameObject speedupsContent;
    public GameObject resourcesContent;
    public GameObject[] titans;
    public GameObject[] forges;
    public GameObject[] pieces;
    public GameObject[] artifacts;
    public GameObject[] pilots;
    public GameObject[] speedups;
    public GameObject[] resources;
    public Text lblPower;
    public Text lblUranium;
    public Text lblTitanium;
    public Text lblCredits;
    public Button btnCollect;

    /// <summary>
    /// These claim fields are set only by ProcessRewardOrGift and read by CollectPressed. The
    /// battle-log path hides the collect button and never assigns them.
    /// </summary>
    private Dictionary<int, int> forgesClaimed;
    private List<PlayerTitanPart> partsClaimed;
    private List<string> piecesIds;
    private List<Artifact> artifctsClaimed;
    private List<KeyValuePair<string, int>> pilotsClaimed;
    private Dictionary<int, int> speedupsClaimed;
    /// <summary>
    /// t, u and c hold resources[1], resources[0] and resources[2]. They go to AddResources in the
    /// order t, u, c.
    /// </summary>
    private int t;
    private int u;
    private int c;
    /// <summary>
    /// Identifies the claimed message. CollectPressed sends it with the claim and appends it to the
    /// MessagesClaimed list in PlayerPrefs.
    /// </summary>
    private string hash;

    private System.Action _closeCallback;
    
    public void Init(PVPResultData data, RewardType rewardType, Dictionary<int, int> forgesReward,
        List<PlayerTitanPart> pieces, List<Artifact> artifacts, Dictionary<int, int> speedups,
        List<KeyValuePair<string, int>> pilots, int[] resources, string hash, bool claimed, System.Action closeCallback)
    {
        _closeCallback = closeCallback;
        // Each section starts hidden so that the chosen path only has to switch on what it fills.
        battleLogContent.SetActive(false);
        forgesContent.SetActive(false);
        piecesContent.SetActive(false);
        artifactsContent.SetActive(false);
        pilotsContent.SetActive(false);
        resourcesContent.SetActive(false);
        btnCollect.gameObject.SetActive(false);
        // Interactability depends only on the claimed flag. Whether the button is visible at all
        // is decided later by the path taken.
        btnCollect.interactable = !claimed;
	    // A non-null battle result always wins over the reward arguments. A RewardType other than
	    // GIFT or REWARD leaves the title text unchanged.
	    if (data != null) {
		    lblTitle.text = LocalizationManager.Instance.GetText("tid_battle_report_title");
		    ProcessLog(data);
	    } else {
		    switch (rewardType) {
			    case RewardType.GIFT:
				    lblTitle.text = LocalizationManager.Instance.GetText("tid_popup_gifts");
				    break;
			    case RewardType.REWARD:
				    lblTitle.text = LocalizationManager.Instance.GetText("tid_popup_reward");
				    break;
		    }
		    ProcessRewardOrGift(rewardType, forgesReward, pieces, artifacts, speedups, pilots, resources, hash);
	    }
	    // This must run after the paths, because the padding depends on which sections ended up
	    // active.
	    UpdateContentSize();
	}

    private void ProcessRewardOrGift(RewardType rewardType, Dictionary<int, int> forgesReward,
        List<PlayerTitanPart> pieces, List<Artifact> artifacts, Dictionary<int, int> speedups,
        List<KeyValuePair<string, int>> pilots, int[] resources, string hash)
    {
        btnCollect.gameObject.SetActive(true);
        battleLogContent.SetActive(false);
        forgesContent.SetActive(!(forgesReward.Count == 0));
        // resources must hold at least three entries, indexed as uranium, titanium and credits.
        resourcesContent.SetActive(resources[0] > 0 || resources[1] > 0 || resources[2] > 0);
        artifactsContent.SetActive(!(artifacts.Count == 0));
        piecesContent.SetActive(!(pieces.Count == 0));
        pilotsContent.SetActive(pilots.Count > 0);
        speedupsContent.SetActive(speedups.Count > 0);
        forgesClaimed = forgesReward;
        partsClaimed = pieces;
        artifctsClaimed = artifacts;
        pilotsClaimed = pilots;
        speedupsClaimed = speedups;
        this.hash = hash;
        u = resources[0];
        t = resources[1];
        c = resources[2];
        this.resources[0].SetActive(u > 0);
        this.resources[1].SetActive(t > 0);
        this.resources[2].SetActive(c > 0);

        // Each forge reward fills one slot in dictionary order, and the extra entries are dropped.
        // For example, one reward and three slots fills slot 0, leaves i at 1, and the loop below
        // hides slots 1 and 2.
        int i = 0;
        int to = forges.Length;
        foreach (KeyValuePair<int, int> pair in forgesReward)
        {
            GameObject forge = forges[i];
            forge.SafeSetActive(true);
            forge.transform.GetChild(0).GetComponent<MapForgeReward>().Init(pair.Key, pair.Value, true);
            i++;
            if (i == to)
                break;
        }
        for (; i < to; i++)
        {
            forges[i].SafeSetActive(false);
        }

        // Builds the id list sent to the server. When a part's uid matches an id already
        // collected, the player supplies a replacement id, given the ids so far. The list stays in
        // the same order as partsClaimed, which CollectPressed relies on.
        piecesIds = new List<string>();
        foreach (PlayerTitanPart ptp in partsClaimed)
        {
            foreach (string s in piecesIds)
            {
                if(s == ptp.uid)
                    ptp.uid = PlayerManager.Instance.player.GetNextPieceID(piecesIds);
            }
            piecesIds.Add(ptp.uid);
        }
        // Slot j shows entry j while j is below the list count, and any remaining slots are
        // hidden. The same pattern fills artifacts and pilots.
        for (int j = 0; j < this.pieces.Length; j++)
        {
            GameObject card = this.pieces[j];
            if (j < pieces.Count)
            {
                card.gameObject.SetActive(true);
                card.transform.GetChild(0).GetComponent<FullCardPiece>().Init(pieces[j]);
            }
            else
            {
                card.gameObject.SetActive(false);
            }
        }

        for (int j = 0; j < this.artifacts.Length; j++)
        {
            GameObject card = this.artifacts[j];
            if (j < artifacts.Count)
            {
                card.gameObject.SetActive(true);
                card.transform.GetChild(0).GetComponent<FullCardArtifact>().Init(artifacts[j]);
            }
            else
            {
                card.gameObject.SetActive(false);
            }
        }

        for (int j = 0; j < this.pilots.Length; j++)
        {
            GameObject card = this.pilots[j];
            if (j < pilots.Count)
            {
                card.gameObject.SetActive(true);
                card.transform.GetChild(0).GetComponent<UIPilotCard>().Init(pilots[j].Key, pilots[j].Value);
            }
            else
            {
                card.gameObject.SetActive(false);
            }
        }
        
        
        // Speed-ups come from a dictionary, so a running counter k fills slots in enumeration
        // order until the slots run out.
        int k = 0;
        foreach (KeyValuePair<int, int> pair in speedups)
        {
            if (k >= this.speedups.Length) break;
            {
                GameObject card = this.speedups[k];
                card.SetActive(true);
                card.transform.GetChild(0).GetComponent<FullSpeedUpCard>().Init(pair.Key, pair.Value, false);
                k++;
            }
        }
        // This hides the slots from k onward. With two speed-ups and four slots, slots 2 and 3 are
        // hidden.
        for (int z = this.speedups.Length; k < z; k++)
        {
            this.speedups[k].SetActive(false);
        }

        lblTitanium.text = t.ToString("n0");
        lblUranium.text = u.ToString("n0");
        lblCredits.text = c.ToString("n0");
    }

    /// <summary>
    /// Each visible section counts as 1 and the resources row as 0.5. For example, visible forges,
    /// pieces and resources give 2.5, so the top padding becomes round(-140 × 2.5) = -350.
    /// </summary>
    private void UpdateContentSize()
    {
        float count = 0f;
        if (battleLogContent.activeSelf) {
            count++;
        }
        if (forgesContent.activeSelf) {
            count++;
        }
        if (piecesContent.activeSelf) {
            count++;
        }
        if (artifactsContent.activeSelf) {
            count++;
        }
        
        if (pilotsContent.activeSelf) {
            count++;
        }
        if (speedupsContent.activeSelf) {
            count++;
        }
        if (resourcesContent.activeSelf) {
            count += 0.5f;
        }
        
        content.padding = new RectOffset(0, 0, Mathf.RoundToInt(-140f * count), 0);
    }

    /// <summary>
    /// Fills the sections for a battle report: artifacts, titan parts, titan results and uranium
    /// and titanium. The collect button stays hidden.
    /// </summary>
    private void ProcessLog(PVPResultData data)
    {
	    btnCollect.gameObject.SetActive(false);
        battleLogContent.SetActive(true);
        forgesContent.SetActive(false);
        // Only uranium and titanium decide whether the resources row appears. The credits entry is
        // always hidden below.
        resourcesContent.SetActive(data.u > 0 || data.t > 0);
        artifactsContent.SetActive(!(data.artifacts.Count == 0));
        piecesContent.SetActive(!(data.titanParts.Count == 0));
        speedupsContent.SetActive(false);

        for (int i = 0; i < artifacts.Length; i++)
        {
            GameObject card = artifacts[i];
            if (i < data.artifacts.Count)
            {
                card.gameObject.SetActive(true);
                card.transform.GetChild(0).GetComponent<FullCardArtifact>().Init(data.artifacts[i]);
            }
            else
            {
                card.gameObject.SetActive(false);
            }
        }
        
        for (int i = 0; i < pieces.Length; i++)
        {
            GameObject card = pieces[i];
            if (i < data.titanParts.Count)
            {
                card.gameObject.SetActive(true);
                card.transform.GetChild(0).GetComponent<FullCardPiece>().Init(data.titanParts[i]);
            }
            else
            {
                card.gameObject.SetActive(false);
            }
        }
        
        // Titan result cards appear only on this path, and each card is initialised from one
        // titanData entry.
        for (int i = 0; i < titans.Length; i++)
        {
            GameObject card = titans[i];
            if (i < data.titanData.Count)
            {
                card.gameObject.SetActive(true);
                card.GetComponent<BattleResultTitan>().Init(data.titanData[i]);
            }
            else
            {
                card.gameObject.SetActive(false);
            }
        }

        resources[0].SetActive(data.u > 0);
        resources[1].SetActive(data.t > 0);
        resources[2].SetActive(false);
        
        lblTitanium.text = data.t.ToString("n0");
        lblUranium.text = data.u.ToString("n0");
        lblPower.text = data.total_power.ToString("n0");
    }

    public void ClosePressed()
    {
        if (_closeCallback != null)
            _closeCallback();
    }

    /// <summary>
    /// Grants everything stored by ProcessRewardOrGift, saves the player, reports the claim with
    /// the hash and piece ids, records the hash locally, then closes.
    /// </summary>
    public void CollectPressed()
    {
        Player player = PlayerManager.Instance.player;

        foreach (KeyValuePair<int, int> pair in forgesClaimed)
        {
            player.forge.AddFree(pair.Key, pair.Value);
        }

        // Building buttons are rebuilt only when at least one forge was granted.
        if (forgesClaimed.Count > 0)
        {
            MainMenuController.Instance.InitBuildingButtons();
        }
			
        foreach (PlayerTitanPart part in partsClaimed)
        {
            // If the player already owns a part with this uid, the part gets a new id. The entry
            // at the same index in piecesIds is updated, so the server receives the ids that were
            // actually stored.
            if (PlayerManager.Instance.player.GetTitanParts().ContainsKey(part.uid))
            {
                int idIndex = partsClaimed.IndexOf(part);
                part.uid = player.GetNextPieceID();
                piecesIds[idIndex] = part.uid;
            }
            // AddTitanPart takes this flag by reference, and the value it sets is not used.
            bool variable = false;
            PlayerManager.Instance.player.AddTitanPart(part, ref variable);
        }

        foreach (Artifact artifact in artifctsClaimed)
        {
            player.AddArtifact(artifact);
        }

        foreach (KeyValuePair<string, int> pair in pilotsClaimed)
        {
            player.AddCards(pair.Key, pair.Value, true);
        }

        foreach (KeyValuePair<int, int> pair in speedupsClaimed)
        {
            player.AddSpeedUp(pair.Key, pair.Value);
        }
        
        // This call adds titanium, uranium and credits with the fixed tags "message" and
        // "alliance".
        PlayerManager.Instance.player.AddResources(t, u, c, false, "message", "alliance", false);
        PlayerManager.Instance.player.SaveData();
        MegaManager.Instance.UpdateTopBar();

        CommandManager.Instance.SendClaimGiftAlliance(hash, piecesIds);

        // MessagesClaimed holds a JSON array of claimed hashes. The hash is appended to the stored
        // array, or a new array is started when the key is absent.
        if (PlayerPrefs.HasKey("MessagesClaimed"))
        {
            JSONArray array = JSON.Parse(PlayerPrefs.GetString("MessagesClaimed")).AsArray;
            array.Add(new JSONData(hash));
            PlayerPrefs.SetString("MessagesClaimed", array.ToString());
        }
        else
        {
            JSONArray array = new JSONArray();
            array.Add(new JSONData(hash));
            PlayerPrefs.SetString("MessagesClaimed", array.ToString());
        }
        
        // The message controller is rebuilt after the claim is recorded, and then the close
        // callback runs.
        ChatManager.Instance.InitMessageController();	
        ClosePressed();
    }
}
