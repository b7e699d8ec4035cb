/*
 * Shows the owning skill tile's info panel while the pointer is held down on this object and hides
 * it on release.
 */
using UnityEngine;

public class UIAcademySkillImage : MonoBehaviour
{
    public UIAcademySkill controller;
    private bool showed = false;
    private bool blockRest = false;

    void OnMouseDown()
    {
        controller.rootInfo.gameObject.SetActive(true);
    }

    void OnMouseUp()
    {
        controller.rootInfo.gameObject.SetActive(false);
    }
}
