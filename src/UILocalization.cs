/*
 * On Start, puts the localized string for localization_id into the Text or TextMesh on this
 * object; while the tutorial is active, a TextMesh object is hidden instead. SetNewTid swaps the
 * id and reruns Start.
 */
using UnityEngine;

public class UILocalization : MonoBehaviour {

	public bool isTextMesh;

	public string localization_id;

	// Use this for initialization
	public void Start () {

		if(isTextMesh)
		{
			if(!TutorialManager.instance.active)
			{
				GetComponent<TextMesh>().text = LocalizationManager.Instance.GetText(localization_id);
			}
			else
			{
				gameObject.SetActive(false);
			}
		}
		else
		{
			GetComponent<UnityEngine.UI.Text>().text = LocalizationManager.Instance.GetText(localization_id);
		}
	}

	public void SetNewTid(string tid)
	{
		localization_id = tid;
		Start();
	}
}
