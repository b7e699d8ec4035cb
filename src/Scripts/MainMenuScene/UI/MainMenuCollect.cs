/*
 * Component whose Start and Update are empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuCollect : MonoBehaviour
{
    void Start() {
    }

    void Update() {
    }
}
