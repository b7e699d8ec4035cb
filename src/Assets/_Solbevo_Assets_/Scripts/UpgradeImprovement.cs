/*
 * Component that only holds one Text label, lbl.
 */
using UnityEngine;
using UnityEngine.UI;
public class UpgradeImprovement : MonoBehaviour {

    public Text lbl;
}
