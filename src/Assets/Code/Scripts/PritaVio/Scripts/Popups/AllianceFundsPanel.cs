using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

// The alliance screen's fund tab: the alliance's level and the titanium and uranium it holds, from the alliance state.
public class AllianceFundsPanel : MonoBehaviour
{
    public Text lblLevel;
    public Text lblTitanium;
    public Text lblUranium;

    public void Init(AlliancePlayer player, MyAlliancePanel controller)
    {
        JSONNode alliance = MegaManagerAlliance.Instance.controller.allianceInfoShared["alliance"];
        lblLevel.text = alliance["level"].Value;
        lblTitanium.text = alliance["t"].AsInt.ToString("n0");
        lblUranium.text = alliance["u"].AsInt.ToString("n0");
    }
}
