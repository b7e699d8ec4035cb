/*
 * Floating name label for a ruin. It shows the uppercased name and an optional medal, and it has a
 * light beam that can be shown in a normal or greyed colour. LateUpdate keeps it at the target's
 * screen position every frame, offset by an extra amount that scales with the screen height.
 */
using UnityEngine.UI;
using UnityEngine;

public class RuinName : MonoBehaviour
{
	public Transform target;

	private RectTransform _rectTransform;

	public Text RuinTxt;

	public GameObject medal;

	public Image lightBeam;

	public Color initialColor;

	public float initialAlpha;

	private Color disabledColor;

	private void Awake()
	{
		_rectTransform = GetComponent<RectTransform>();
	}

	/// <summary>
	/// Init must run before ShowLightBeam, because it captures the beam's prefab colour and builds
	/// a grey with the same alpha.
	/// </summary>
	public void Init(string lName, bool showMedal)
	{
		RuinTxt.text = lName.ToUpper();
		medal.gameObject.SetActive(showMedal);
		initialColor = lightBeam.color;
		disabledColor = Color.grey;
		disabledColor.a = initialColor.a;
		HideLightBeam();
	}

	private void LateUpdate()
	{
		updatePosition();
	}

	public void updatePosition()
	{
		// The extra argument is -Screen.height / 28, for example -40 on a 1120-pixel screen.
		_rectTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(target.position, -Screen.height / 28f);
		_rectTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);
	}

	public void ShowLightBeam(bool canPlay)
	{
		lightBeam.gameObject.SetActive(true);
		// A ruin that cannot be played gets the grey beam, and a playable one keeps the prefab
		// colour.
		lightBeam.color = ((!canPlay) ? disabledColor : initialColor);
	}

	public void HideLightBeam()
	{
		lightBeam.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		target = null;
		_rectTransform = null;
		medal = null;
		CleanUpUtils.CleanUp(ref lightBeam);
	}
}
