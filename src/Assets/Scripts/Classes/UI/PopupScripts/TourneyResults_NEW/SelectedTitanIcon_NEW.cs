/*
 * A team-selection slot that shows one chosen titan as a static 3D preview. Init stores the titan
 * and its matching select icon, and gives the slot its own loader key. CreatTitanObj builds the
 * preview under titanPlace through Utils and CachingLoader. CleanupTitan releases that preview.
 * Presses are forwarded to the shared SelectTeamPopupControl_NEW instance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SelectedTitanIcon_NEW : MonoBehaviour
{
	[HideInInspector]
	public bool occupied;

	[HideInInspector]
	public bool sorted;

	public GameObject emptyTextObj;

	public GameObject levelTextObj;

	public Text textLevelNumber;

	public Transform titanPlace;

	public Image pilotFrame;

	public Image pilotIcon;

	public Slider armorProgressBar;

	public Image filledPlace;

	public Image emptyPlace;

	public GameObject closeBtn;

	public GameObject titanObj;

	private Titan _myTitan;

	public TitanSelectTeamPopupControl_NEW _myCorrespondingTitanSelectIcon;

	private string titanObjUri;

	/// <summary>
	/// Init replaces this default with an instance-ID suffix, so each slot passes its own key to
	/// the loader.
	/// </summary>
	private string IKey = "SelectedTitanIcon";

	private void OnDestroy()
	{
		emptyTextObj = null;
		levelTextObj = null;
		textLevelNumber = null;
		titanPlace = null;
		armorProgressBar = null;
		closeBtn = null;
		// This must run before titanObj is nulled, because CleanupTitan only destroys the preview
		// while titanObj is still set.
		CleanupTitan();
		titanObj = null;
		_myTitan = null;
		_myCorrespondingTitanSelectIcon = null;

		CleanUpUtils.CleanUp(ref filledPlace);
		CleanUpUtils.CleanUp(ref emptyPlace);
		CleanUpUtils.CleanUp(ref pilotFrame);
		CleanUpUtils.CleanUp(ref pilotIcon);

		CleanupTitan();
	}

	public void CleanupTitan()
	{
		if (titanObj != null && GenericSingleton<CachingLoader>.Instance != null)
		{
			GenericSingleton<CachingLoader>.Instance.Destroy(titanObjUri, IKey, null, false, false, !string.IsNullOrEmpty(IKey));
			titanObj = null;
			titanObjUri = string.Empty;
		}
		// The URI is cleared even when there was nothing to destroy.
		titanObjUri = string.Empty;
	}

	public void Init(Titan t, TitanSelectTeamPopupControl_NEW c)
	{
		_myTitan = t;
		_myCorrespondingTitanSelectIcon = c;
		// Call Init before CreatTitanObj so the preview is created and later destroyed under this
		// per-instance key.
		IKey = "SelectedTitanIcon" + gameObject.GetInstanceID();
	}

	public void CleanTitan()
	{
		// Unlike SelectedTitanPressed, this forwards nothing while no titan has been set.
		if (_myTitan != null)
		{
			SelectTeamPopupControl_NEW.instance.SelectedTitanPressed(_myTitan, this, _myCorrespondingTitanSelectIcon);
		}
	}

	public GameObject CreatTitanObj(Titan t)
	{
		// Sets the slot scale per class, for example 76 for TANK. Any other class keeps the
		// previous scale.
		switch (t.titanClass)
		{
		case TitanClass.TANK:
			titanPlace.localScale = Vector3.one * 76f;
			break;
		case TitanClass.RANGED:
			titanPlace.localScale = Vector3.one * 74f;
			break;
		case TitanClass.SUPPORT:
			titanPlace.localScale = Vector3.one * 70f;
			break;
		case TitanClass.HEALER:
			titanPlace.localScale = Vector3.one * 70f;
			break;
		}
		// Releases any earlier preview first, so repeated calls don't leave an old model behind.
		CleanupTitan();
		Utils.InstantiateTitan(null, t.titanData, out titanObj, out titanObjUri, IKey, null, true, false);
		PlayerPilot pilot = t.pilot;
		Mech component = titanObj.GetComponent<Mech>();
		component.Generate_Mech_Structure(t.titanClass);
		Utils.SetUnlitShader(titanObj.transform);
		titanObj.transform.SetParent(titanPlace);
		// The class scale lives on titanPlace, so the model itself is reset to unit scale, zero
		// rotation and origin.
		titanObj.transform.localScale = Vector3.one;
		titanObj.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		titanObj.transform.localPosition = Vector3.zero;
		// Disabling every script keeps the preview static.
		MonoBehaviour[] componentsInChildren = titanObj.GetComponentsInChildren<MonoBehaviour>();
		foreach (MonoBehaviour monoBehaviour in componentsInChildren)
		{
			monoBehaviour.enabled = false;
		}
		// Turning off these two colliders stops the preview from being hit by clicks or physics.
		titanObj.transform.Find("mesh").GetComponent<Collider>().enabled = false;
		titanObj.transform.Find("GameObject").GetComponent<Collider>().enabled = false;
		titanObj.transform.Rotate(0f, 180f, 0f);
		ParticleSystem[] componentsInChildren2 = titanObj.transform.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particleSystem in componentsInChildren2)
		{
			// Emission is stopped and each particle object is destroyed, so the preview shows no
			// effects.
			particleSystem.enableEmission = false;
			UnityEngine.Object.Destroy(particleSystem.gameObject);
		}
		return titanObj;
	}

	public void SelectedTitanPressed()
	{
		// Forwards even when _myTitan is null.
		SelectTeamPopupControl_NEW.instance.SelectedTitanPressed(_myTitan, this, _myCorrespondingTitanSelectIcon);
	}

	public Titan GetTitan()
	{
		return _myTitan;
	}

	public TitanSelectTeamPopupControl_NEW GetTitanSelectControl()
	{
		return _myCorrespondingTitanSelectIcon;
	}
}
