/*
 * Shows a PvE level number, and keeps a static reference to the most recently awoken instance.
 */
using UnityEngine.UI;
using UnityEngine;

public class PVEBase : MonoBehaviour
{
	public Image bg;

	public Image img;

	public Text levelText;

	private float currentAlphaTime;

	private float currentMovementTime;

	private float initialY;

	public float alphaSpeed = 1f;

	public float movementSpeed = 1f;

	public float verticalMovement = 50f;

	public static PVEBase instance;

	/// <summary>
	/// The static reference is cleared only if it still points here, so destroying an older
	/// instance leaves a newer one registered.
	/// </summary>
	private void OnDestroy()
	{
		levelText = null;
		CleanUpUtils.CleanUp(ref bg);
		CleanUpUtils.CleanUp(ref img);
		if (instance == this)
		{
			instance = null;
		}
	}

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// The random starting times desync instances; movement time falls in 0 to verticalMovement,
	/// which is 0 to 50 by default.
	/// </summary>
	private void Start()
	{
		currentAlphaTime = Random.Range(0f, 1f);
		currentMovementTime = Random.Range(0f, verticalMovement);
		initialY = bg.rectTransform.anchoredPosition.y;
	}

	public void SetLevel(int level)
	{
		levelText.text = level.ToString();
	}
}
