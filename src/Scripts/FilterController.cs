/*
 * Builds lists of allowed titan classes and part modifications from two groups of toggles. Init
 * turns every toggle on, stores the controller and builds both lists; each later
 * ClassToggleChanged call rebuilds them from scratch.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FilterController : MonoBehaviour
{
	public Toggle[] classToggles;
	public Toggle[] modToggles;
	
	public GameObject classRoot;
	public GameObject modRoot;
	
	[HideInInspector]
	public List<TitanClass> classFilter;
	[HideInInspector]
	public List<TitanPartModification> modFilter;
	bool initializing;

	ISliderReceiver controller;

	private void OnDestroy ()
	{
		controller = null;
		classRoot = null;
		modRoot = null;
		CleanUpUtils.CleanUpSimple(ref classFilter);
		CleanUpUtils.CleanUpSimple(ref modFilter);
		CleanUpUtils.CleanUp(ref classToggles);
		CleanUpUtils.CleanUp(ref modToggles);
	}

	public void Init(ISliderReceiver aController)
	{
		// While this flag is set, any call to ClassToggleChanged returns early, so the lists are
		// built once after every toggle is on.
		initializing = true;
		foreach (Toggle toggle in classToggles)
		{
			toggle.isOn = true;
		}
		
		foreach (Toggle toggle in modToggles)
		{
			toggle.isOn = true;
		}
		initializing = false;
		controller = aController;
		ClassToggleChanged();
	}
	
	public void ClassToggleChanged ()
	{
		if (initializing) {
			return;	
		}
		classFilter = new List<TitanClass>();
		
		// When the class toggle root is inactive nothing is filtered out: the list gets the values
		// 0 to 3 cast to TitanClass.
		if(!classRoot.activeInHierarchy) {
			for (int i = 0 ; i < 4 ; i++)	{
				classFilter.Add((TitanClass)i);
			}	
		} else {
			foreach (Toggle toggle in classToggles)
			{
				if (toggle.isOn) {
					classFilter.Add(toggle.GetComponent<TitanClassData>().titanClass);
				} else {
				}
			}	
		}
		
		modFilter = new List<TitanPartModification>();
		
		// Likewise an inactive modification root yields every value from 0 to 2 cast to
		// TitanPartModification.
		if(!modRoot.activeInHierarchy) {
			for (int i = 0 ; i < 3 ; i++)	{
				modFilter.Add((TitanPartModification)i);
			}	
		} else {
			foreach (Toggle toggle in modToggles)
			{
				if (toggle.isOn) {
					modFilter.Add(toggle.GetComponent<TitanModData>().titanMod);
				} else {
				}
			}
		}

		
	}
}
