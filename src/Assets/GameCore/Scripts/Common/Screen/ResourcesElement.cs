/*
 * Shows a titanium and uranium amount as grouped numbers. It can colour each one by whether the
 * player holds enough, and it fills optional storage sliders with percentage labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourcesElement : MonoBehaviour
{
	public Text lblTitanium;

	public Text lblUranium;

	public Color initialTColor;

	public Color initialUColor;

	public Slider uraniumSlider;
	public Slider titaniumSlider;
	public Text lblTitaniumPercentaghfy;
	public Text lblUraniumPercentaghfy;

	/// <summary>
	/// Saves the label colours set in the scene. SetValues changes them only when checkAvailable is
	/// true.
	/// </summary>
	void Start()
	{
		initialTColor = lblTitanium.color;
		initialUColor = lblUranium.color;
	}

	public void SetValues(int titanium, int uranium, bool checkAvailable)
	{
		lblTitanium.text = titanium.ToString("n0");
		lblUranium.text = uranium.ToString("n0");

		if (checkAvailable)
		{
			var aTitanium = PlayerManager.Instance.player.GetTitanium();
			var aUranium = PlayerManager.Instance.player.GetUranium();

            lblTitanium.color = aTitanium >= titanium ? Color.green : Color.red;
			lblUranium.color = aUranium >= uranium ? Color.green : Color.red;
		}

		if (uraniumSlider != null)
		{
			uraniumSlider.maxValue = PlayerManager.Instance.player.GetMaximumUraniumStorage();
			uraniumSlider.value = uranium;
			// maxValue is a float, so this is not integer division. For example, 500 of 2000
			// storage gives 0.25 * 100, shown as "25%".
			lblUraniumPercentaghfy.text = ((uranium / uraniumSlider.maxValue) * 100).ToString("F0") + "%";
		}

		if (titaniumSlider != null)
		{
			titaniumSlider.maxValue = PlayerManager.Instance.player.GetMaximumTitaniumStorage();
			titaniumSlider.value = titanium;
			lblTitaniumPercentaghfy.text = ((titanium / titaniumSlider.maxValue) * 100).ToString("F0") + "%";
		}
	}
}
