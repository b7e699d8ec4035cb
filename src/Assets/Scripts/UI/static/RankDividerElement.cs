/*
 * Label for one rank divider, showing the rank number as text.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankDividerElement : MonoBehaviour {

	public Text lbl;

	public void Init(int lvl){
		lbl.text = lvl.ToString();
	}
}
