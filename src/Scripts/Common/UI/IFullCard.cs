/*
 * Abstract base for cards that keep an extended flag and handle presses and animation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public abstract class IFullCard : MonoBehaviour{

    public bool extended = false;
    public abstract void Pressed();
    public abstract void Animate();
}
