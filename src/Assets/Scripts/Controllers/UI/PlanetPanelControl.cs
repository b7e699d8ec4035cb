using UnityEngine;

// The planet panel of the battle UI (UIManager.planetControl).
public class PlanetPanelControl : MonoBehaviour {
}
