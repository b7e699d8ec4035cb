/*
 * Popup for claiming an alliance gift. Init fills piece cards, artifact icons and titanium/uranium
 * labels from the gift JSON, showing the chest panel first and the item panel after OpenPressed.
 * CollectPressed adds everything to the player, saves the data, reports the claim with the gift
 * hash and piece ids, and records the hash in the MessagesClaimed preference before closing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;


public class PopupGiftsClaim : MonoBehaviour
{
    public GameObject chestPanel;
    public GameObject itemsPanel;
    public AllianceCentralPiecesSlot[] pieces;
    public AllianceCentralArtifactSlot[] artifacts;
    public Text lblTitanium;
    public Text lblUranium;
    /// <summary>
    /// Pieces, their received uids, artifacts and resource amounts are kept from Init so that
    /// CollectPressed can grant them.
    /// </summary>
    private List<PlayerTitanPart> partsClaimed;
    private List<string> piecesIds;
    private List<Artifact> artifctsClaimed;
    private int t;
    private int u;
    private string hash;
    private Action _closeCallback;


    public void Init(JSONArray piecesJson, JSONClass artifactsJson, JSONClass resourcesJson, string aHash, Action closeCallback)
    {
        this.hash = aHash;
        this._closeCallback = closeCallback;
        this.partsClaimed = new List<PlayerTitanPart>();
        this.artifctsClaimed = new List<Artifact>();
        this.piecesIds = new List<string>();
        this.chestPanel.SetActive(true);
        this.itemsPanel.SetActive(false);
        // Piece slots are filled in JSON order, so piecesJson must not hold more entries than the
        // pieces array.
        if (this.pieces != null)
        {
            int num = 0;
            foreach (JSONNode current in piecesJson)
            {
                PlayerTitanPart playerTitanPart = new PlayerTitanPart(current.AsObject);
                this.pieces[num].gameObject.SetActive(true);
                this.pieces[num].card.gameObject.SetActive(true);
                this.pieces[num].card.Init(playerTitanPart, null, false, 0.3f, 0f);
                num++;
                this.partsClaimed.Add(playerTitanPart);
                this.piecesIds.Add(playerTitanPart.uid);
            }
        }
        if (artifactsJson != null)
        {
            int num2 = 0;
            // For each key, the text before the first underscore, upper-cased, must name an
            // ArtifactRarity member, or Enum.Parse throws. The value is a count: a value of 2
            // fills two consecutive artifact slots and adds the same Artifact instance twice.
            foreach (KeyValuePair<string, JSONNode> current2 in artifactsJson)
            {
                int asInt = current2.Value.AsInt;
                string[] array = current2.Key.Split('_');
                Artifact artifact = new Artifact((ArtifactRarity)Enum.Parse(typeof(ArtifactRarity), array[0].ToUpper()));
                for (int i = 0; i < asInt; i++)
                {
                    this.artifacts[num2].gameObject.SetActive(true);
                    this.artifacts[num2].icon.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(artifact.name);
                    this.artifctsClaimed.Add(artifact);
                    num2++;
                }
            }
        }
        // Without a resources object, the labels read 0 and t and u keep their current values.
        if (resourcesJson != null)
        {
            this.t = resourcesJson["t"].AsInt;
            this.u = resourcesJson["u"].AsInt;
            this.lblTitanium.text = this.t.ToString();
            this.lblUranium.text = this.u.ToString();
        }
        else
        {
            this.lblTitanium.text = "0";
            this.lblUranium.text = "0";
        }
    }


    public void Close()
    {
        this._closeCallback();
    }


    public void OpenPressed()
    {
        this.chestPanel.SetActive(false);
        this.itemsPanel.SetActive(true);
    }


    public void CollectPressed()
    {
        // A piece whose uid the player already owns gets a fresh id before it is added. piecesIds
        // still holds the uids received in Init, and those are what SendClaimGiftAlliance sends.
        foreach (PlayerTitanPart current in this.partsClaimed)
        {
            if (PlayerManager.Instance.player.GetTitanParts().ContainsKey(current.uid))
            {
                current.uid = PlayerManager.Instance.player.GetNextPieceID();
            }
            bool flag = false;
            PlayerManager.Instance.player.AddTitanPart(current, ref flag);
        }
        foreach (Artifact current2 in this.artifctsClaimed)
        {
            PlayerManager.Instance.player.AddArtifact(current2, 1);
        }
        PlayerManager.Instance.player.AddResources(this.t, this.u, 0, false, "message", "alliance", false);
        PlayerManager.Instance.player.SaveData();
        MegaManager.Instance.UpdateTopBar();
        CommandManager.Instance.SendClaimGiftAlliance(this.hash, this.piecesIds);
        // The stored preference is a JSON array of claimed gift hashes. The new hash is appended,
        // or a one-element array is created the first time.
        if (PlayerPrefs.HasKey("MessagesClaimed"))
        {
            JSONArray asArray = JSON.Parse(PlayerPrefs.GetString("MessagesClaimed")).AsArray;
            asArray.Add(new JSONData(this.hash));
            PlayerPrefs.SetString("MessagesClaimed", asArray.ToString());
        }
        else
        {
            JSONArray jSONArray = new JSONArray();
            jSONArray.Add(new JSONData(this.hash));
            PlayerPrefs.SetString("MessagesClaimed", jSONArray.ToString());
        }
        ChatManager.Instance.InitMessageController();
        this.Close();
    }
}
