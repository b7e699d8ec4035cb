/*
 * Spins its object about its local Y axis at 180 degrees per second, one full turn every two
 * seconds.
 */
using UnityEngine;

public class UISelectionPlaneControl : MonoBehaviour {

    Transform _myTransform;
    void Awake() {        
        _myTransform = transform;
    }

    void LateUpdate() {
        _myTransform.Rotate(0f, 180f * Time.deltaTime, 0);
    }
}
