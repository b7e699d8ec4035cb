using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Bottom bar of the defense editors: how many turrets of each type and how many titans are left to place.
public class DefensesBottomPanel : MonoBehaviour {
	public static DefensesBottomPanel instance;
	public DefenseIconControl titanButtonControl;
	public GameObject deployTitanTextObj;
	public List<DefenseIconControl> defenseIcons;
	public Text lblTurrets, lblTitans;

	ObmelorDictionary<string, int> _left;
	int _maxTitans, _titans;

	void Awake() {
		instance = this;
	}

	void OnDestroy() {
		if (instance == this) instance = null;
	}

	public void Init(ObmelorDictionary<string, int> defenses, int[] slots, int turretsPerSlot, int maxTitans) {
		_left = new ObmelorDictionary<string, int>(defenses);
		_maxTitans = maxTitans;
	}

	public bool RemoveDefense(string name) {
		if (!_left.ContainsKey(name) || _left[name] <= 0) return false;
		_left[name]--;
		UpdateTurretsNumber(false);
		return true;
	}

	public void AddDefense(string name) {
		_left[name] = (_left.ContainsKey(name) ? _left[name] : 0) + 1;
		UpdateTurretsNumber(false);
	}

	public bool RemoveTitan(Titan titan) {
		if (_titans >= _maxTitans) return false;
		_titans++;
		UpdateTitansNumber(false);
		return true;
	}

	public void AddTitan(Titan titan) {
		_titans--;
		UpdateTitansNumber(false);
	}

	// initial: count what the loaded map already holds
	public void UpdateTurretsNumber(bool initial) {
		int n = 0;
		if (initial)
			foreach (GameObject g in ObjectCreationManager.ALL_OBJECTS_ON_GRID) {
				ObjectID id = g.GetComponent<ObjectID>();
				if (id != null && id.defenseName != null && _left.ContainsKey(id.defenseName)) _left[id.defenseName]--;
			}
		foreach (DefenseIconControl i in defenseIcons)
			i.lblNumber.text = (_left.ContainsKey(i.defenseName) ? _left[i.defenseName] : 0).ToString();
		foreach (int v in _left.Values) n += v;
		lblTurrets.text = n.ToString();
	}

	public void UpdateTitansNumber(bool initial) {
		if (initial) {
			_titans = 0; // the map's titans are its defenders (not attackers): those on the grid with a titan
			foreach (GameObject g in ObjectCreationManager.ALL_OBJECTS_ON_GRID)
				if (g.GetComponent<ObjectID>() != null && g.GetComponent<ObjectID>().titanClass != null) _titans++;
		}
		lblTitans.text = (_maxTitans - _titans).ToString();
	}
}
