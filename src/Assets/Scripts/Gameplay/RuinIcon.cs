/*
 * Marks an ordinary ruin on the map. Init picks the base sprite and glow sprite from a numeric id,
 * and Awake starts an endless bob on the "Back" child. LateUpdate then moves the marker every
 * frame to its target's screen position, so target must be set before the first frame. RuinInfo
 * sets it right after spawning the icon and calls updatePosition once straight away, so the icon
 * never shows at the origin.
 */
using UnityEngine.UI;
using UnityEngine;

public class RuinIcon : MonoBehaviour
{
	/// <summary>
	/// Init reads indices 0 through 9, so this array needs at least ten sprites.
	/// </summary>
	public Sprite[] icons;

	/// <summary>
	/// This array is indexed in step with icons and needs the same ten entries.
	/// </summary>
	public Sprite[] lights;

	public Transform target;

	private RectTransform _rectTransform;

	private void Awake()
	{
		_rectTransform = GetComponent<RectTransform>();
		// The rise is one thirty-ninth of the screen height, about 28 units at 1080 pixels. The
		// duration is drawn at random from 2.5 to 4 seconds, so neighbouring icons bob out of
		// step.
		LeanTween.move(transform.Find("Back").GetComponent<RectTransform>(), transform.Find("Back").GetComponent<RectTransform>().anchoredPosition + Vector2.up * ((float)Screen.height / 39f), Random.Range(2.5f, 4f)).setEase(LeanTweenType.easeInOutCubic).setLoopPingPong();
	}

	public void Init(int id)
	{
		// Ids come in pairs that share a sprite, index (id + 1) / 2 - 1: ids 1 and 2 use index 0,
		// and ids 19 and 20 use index 9. Any id outside 1 to 20 matches no case and leaves the
		// prefab's sprites as they are.
		switch (id)
		{
		case 1:
		case 2:
		{
			Transform transform3 = base.transform.Find("Back");
			transform3.GetComponent<Image>().sprite = icons[0];
			Transform transform4 = base.transform.Find("Back");
			transform4.Find("Lights").GetComponent<Image>().sprite = lights[0];
			break;
		}
		case 3:
		case 4:
		{
			Transform transform5 = base.transform.Find("Back");
			transform5.GetComponent<Image>().sprite = icons[1];
			Transform transform6 = base.transform.Find("Back");
			transform6.Find("Lights").GetComponent<Image>().sprite = lights[1];
			break;
		}
		case 5:
		case 6:
		{
			Transform transform = base.transform.Find("Back");
			transform.GetComponent<Image>().sprite = icons[2];
			Transform transform2 = base.transform.Find("Back");
			transform2.Find("Lights").GetComponent<Image>().sprite = lights[2];
			break;
		}
		case 7:
		case 8:
		{
			Transform transform7 = base.transform.Find("Back");
			transform7.GetComponent<Image>().sprite = icons[3];
			Transform transform8 = base.transform.Find("Back");
			transform8.Find("Lights").GetComponent<Image>().sprite = lights[3];
			break;
		}
		case 9:
		case 10:
		{
			Transform transform9 = base.transform.Find("Back");
			transform9.GetComponent<Image>().sprite = icons[4];
			Transform transform10 = base.transform.Find("Back");
			transform10.Find("Lights").GetComponent<Image>().sprite = lights[4];
			break;
		}
		case 11:
		case 12:
		{
			Transform transform11 = base.transform.Find("Back");
			transform11.GetComponent<Image>().sprite = icons[5];
			Transform transform12 = base.transform.Find("Back");
			transform12.Find("Lights").GetComponent<Image>().sprite = lights[5];
			break;
		}
		case 13:
		case 14:
		{
			Transform transform13 = base.transform.Find("Back");
			transform13.GetComponent<Image>().sprite = icons[6];
			Transform transform14 = base.transform.Find("Back");
			transform14.Find("Lights").GetComponent<Image>().sprite = lights[6];
			break;
		}
		case 15:
		case 16:
		{
			Transform transform15 = base.transform.Find("Back");
			transform15.GetComponent<Image>().sprite = icons[7];
			Transform transform16 = base.transform.Find("Back");
			transform16.Find("Lights").GetComponent<Image>().sprite = lights[7];
			break;
		}
		case 17:
		case 18:
		{
			Transform transform17 = base.transform.Find("Back");
			transform17.GetComponent<Image>().sprite = icons[8];
			Transform transform18 = base.transform.Find("Back");
			transform18.Find("Lights").GetComponent<Image>().sprite = lights[8];
			break;
		}
		case 19:
		case 20:
		{
			Transform transform19 = base.transform.Find("Back");
			transform19.GetComponent<Image>().sprite = icons[9];
			Transform transform20 = base.transform.Find("Back");
			transform20.Find("Lights").GetComponent<Image>().sprite = lights[9];
			break;
		}
		}
	}

	private void LateUpdate()
	{
		updatePosition();
	}

	/// <summary>
	/// The rotation is reset every frame so that parent rotation does not tilt the flat marker.
	/// </summary>
	public void updatePosition()
	{
		_rectTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(target.position);
		_rectTransform.localRotation = Quaternion.Euler(0f, 0f, 0f);
	}
}
