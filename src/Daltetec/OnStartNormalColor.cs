using UnityEngine;
using UnityEngine.UI;

public class OnStartNormalColor : MonoBehaviour {

    // Use this for initialization

    void Start()
    {
        Color normalColor = Color.white;
        // The alpha is 1/255 rather than zero.
        normalColor.a = 1f / 255f;
        // ColorBlock is a struct copy, so the change applies only when it is assigned back.
        ColorBlock colorBlock = GetComponent<Button>().colors;

        //Set it to new normal color

        colorBlock.normalColor = normalColor;

        //Assign the new colorblock

        GetComponent<Button>().colors = colorBlock;
    }
    // Update is called once per frame
    void Update () {
	}
}
