using UnityEngine;

public class FullVictoryPopup : MonoBehaviour
{
	private void Hide()
	{
		base.gameObject.SetActive(false);
		// Hides the whole popup canvas as well, not only this popup.
		PopupManager.Instance.canvas.gameObject.SetActive(false);
	}

	public void TodoPressed()
	{
		Hide();
	}
}
