/*
 * Passes a completed click on this object's collider to the visualizer.
 */
using UnityEngine;

public class HangarTitanPressed : MonoBehaviour
{
    public HangarTitanVisualizer visualizer;

    private void OnMouseUpAsButton()
    {
        visualizer.Clicked();
    }
}
