/*
 * Keeps a panel of skill icons above a target on screen, raised by a sixth of the screen height,
 * and destroys the panel once the target is gone. The skills list records which skills already
 * have an icon here; addSkillIcon does not check it, so duplicates are avoided only by calling
 * checkIfSkillAlreadyInPanel first.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillsPanelOverTitansControl : MonoBehaviour
{
  public Transform target;
  private RectTransform _myTransform;
  public List<Skill> skills = new List<Skill>();

  private void Awake()
  {
    this._myTransform = this.GetComponent<RectTransform>();
    // Empties the list on start, dropping any entries set in the Inspector.
    this.skills.Clear();
  }

  public void updatePosition()
  {
    if ((Object) this._myTransform == (Object) null || (Object) this.target == (Object) null)
      return;
    this._myTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(this.target.position, (float) Screen.height / 6f);
  }

  public bool checkIfSkillAlreadyInPanel(Skill skill) => this.skills.Contains(skill);

  public void addSkillIcon(ref GameObject icon, Skill skill)
  {
    this.skills.Add(skill);
    // Each icon is wrapped in a new "root" RectTransform under this panel with unit scale and zero
    // local position, and the icon is centred in it.
    GameObject go = new GameObject("root");
    RectTransform component = go.AddComponent<RectTransform>();
    component.SetParent(this.transform);
    component.localScale = Vector3.one;
    component.localPosition = Vector3.zero;
    icon.transform.SetParent(go.transform);
    icon.transform.localPosition = Vector3.zero;
  }

  /// <summary>
  /// Removes the skill from the list only; its icon object stays in the panel.
  /// </summary>
  public void removeSkill(Skill skill) => this.skills.Remove(skill);

  private void LateUpdate()
  {
    if ((Object) this.target == (Object) null)
    {
      Object.Destroy((Object) this.gameObject);
    }
    else
    {
      this.updatePosition();
    }
  }
}
