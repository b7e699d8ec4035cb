/*
 * Forwards a mouse-up on this object's collider to the OnMouseUp handlers on the root object of
 * its hierarchy.
 */
using UnityEngine;

public class OnMouseUpEventResender : MonoBehaviour {

	void OnMouseUp()
	{
		transform.root.SendMessage("OnMouseUp");
	}
}
