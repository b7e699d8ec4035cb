/*
 * Shows how many characters are left in an input field; for example, a limit of 100 with 30 typed
 * shows 70.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputFieldControl : MonoBehaviour {

    public InputField inputField;
    public Text lblCounter;

    void Awake () {
        lblCounter.text = inputField.characterLimit.ToString();
    }
    
    public void OnValueChanged () {
        lblCounter.text = (inputField.characterLimit - inputField.text.Length).ToString();
    }

}
