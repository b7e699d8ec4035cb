/*
 * Slot button for the titan part assembler; pressing it while it holds no part moves from the
 * assembler to the forge.
 */
using UnityEngine;

using SimpleJSON;
using UnityEngine.UI;

public class TitanPartAssemblerButton : MonoBehaviour {

    public PlayerTitanPart ptp;

    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }

    public void Init(PlayerTitanPart aPtp, bool onlyOne) {
        ptp = aPtp;
        // Clickable only when empty and onlyOne is set; the child label reads "Forge" in that case
        // and "Slide" otherwise, and shows only for an empty slot.
        this.GetComponent<Button>().enabled = aPtp == null && onlyOne;
        transform.GetChild(0).GetComponent<Text>().text = onlyOne ? "Forge" : "Slide";
        transform.GetChild(0).gameObject.SetActive(aPtp == null);
    }

    public void Pressed() {
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        if (ptp == null){
			MainMenuController.Instance.FromAssemblerToForge();
        }
    }
}
