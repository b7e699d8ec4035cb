using UnityEngine;
using UnityEngine.UI;

// Popup of the defense editors telling what the last upgrade gave: a new turret type, more turrets, more turrets per slot, new slots.
public class NewOptionsDefensePopup : MonoBehaviour {
	public Text lblInfo;

	public void Init(string newDefense, ObmelorDictionary<string, int> defenses, int turretsPerSlot, int newSlots) {
		LocalizationManager l = LocalizationManager.Instance;
		string s = newDefense == null ? "" : l.GetText("tid_defense_name_" + newDefense) + "\n";
		foreach (var d in defenses)
			s += "+" + d.Value + " " + l.GetText("tid_defense_name_" + d.Key) + "\n";
		if (turretsPerSlot > 0) s += "+" + turretsPerSlot + " " + l.GetText("tid_turrets") + "\n";
		if (newSlots > 0) s += "+" + newSlots + " " + l.GetText("tid_slots");
		lblInfo.text = s;
	}

	public void ClosePressed() {
		SoundManager.instance.PlayClick(ButtonClicks.BACK);
		gameObject.SetActive(false);
	}
}
