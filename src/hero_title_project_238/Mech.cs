/*
 * Builds a titan model by snapping part prefabs onto fixed dummy transforms. SetPiece turns a part
 * description into a prefab name. The Assemble_ methods destroy what is attached and request the
 * asset through ThumbsLoaderHelper.GetPieceAssets, keyed by a dummy, and
 * FinishedDowloadingAssetBundle instantiates the result and routes it by that dummy. If the
 * request is refused, a class-only fallback is loaded at once from Resources. Arm and leg prefabs
 * are split: their children are stored in the piece arrays, reparented onto the dummies named like
 * them, and the empty container is destroyed. Generate_Mech_Structure should run first, since
 * fallbacks and leg layouts read titanClass.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mech : MonoBehaviour
{
	public Transform dummy_Torso;

	public Transform dummy_ShoulderR;

	public Transform dummy_ArmR;

	public Transform dummy_HandR;

	public Transform dummy_ShoulderL;

	public Transform dummy_ArmL;

	public Transform dummy_HandL;

	public Transform dummy_Pelvis;

	public Transform dummy_TightR;

	public Transform dummy_CalfR;

	public Transform dummy_Calf2_R;

	public Transform dummy_FootR;

	public Transform dummy_TightL;

	public Transform dummy_CalfL;

	public Transform dummy_Calf2_L;

	public Transform dummy_FootL;

	/// <summary>
	/// Objects switched on or off together by the ToggleGlows setter; every entry must be non-null,
	/// or SetActive throws.
	/// </summary>
	public GameObject[] GlowsArray;

	/// <summary>
	/// Direct children of the right-arm prefab, stored in order before reparenting. The length of
	/// three caps how many children such a prefab may have, and Disassemble_ArmR destroys whatever
	/// is held here.
	/// </summary>
	public Transform[] armR_piece = new Transform[3];

	public Transform[] armL_piece = new Transform[3];

	/// <summary>
	/// Leg pieces. The array is reallocated with nine slots for RANGED legs and seven for the other
	/// classes whenever legs are assembled, so its length follows the last leg layout used.
	/// Disassemble_Legs iterates it, so it has to be assigned before legs are first removed.
	/// </summary>
	public Transform[] leg_piece;

	public GameObject torso;

	public GameObject arm_R;

	public GameObject arm_L;

	public GameObject legs;

	public GameObject weaponR;

	public GameObject weaponL;

	/// <summary>
	/// Class of the mech, set only by Generate_Mech_Structure. It picks the fallback prefab names
	/// and the nine- or seven-slot leg layout in the download callback.
	/// </summary>
	private TitanClass titanClass;

	public bool drawSkeleton;

	public GameObject assembleParticle;

	private TitanMaterial currentMaterial;

	/// <summary>
	/// Write-only switch: setting it calls SetActive with the value on every object in GlowsArray.
	/// </summary>
	public bool ToggleGlows
	{
		set
		{
			int i = 0;
			for (int num = GlowsArray.Length; i < num; i++)
			{
				GlowsArray[i].SetActive(value);
			}
		}
	}

	/// <summary>
	/// Drops the references to dummies, parts and the particle prefab when the component is
	/// destroyed; the piece arrays are handed to CleanUpUtils.CleanUp by reference.
	/// </summary>
	private void OnDestroy()
	{
		dummy_Torso = null;
		dummy_ShoulderR = null;
		dummy_ArmR = null;
		dummy_HandR = null;
		dummy_ShoulderL = null;
		dummy_ArmL = null;
		dummy_HandL = null;
		dummy_Pelvis = null;
		dummy_TightR = null;
		dummy_CalfR = null;
		dummy_Calf2_R = null;
		dummy_FootR = null;
		dummy_TightL = null;
		dummy_CalfL = null;
		dummy_Calf2_L = null;
		dummy_FootL = null;
		torso = null;
		arm_R = null;
		arm_L = null;
		legs = null;
		weaponR = null;
		weaponL = null;
		assembleParticle = null;
		CleanUpUtils.CleanUp(ref armR_piece);
		CleanUpUtils.CleanUp(ref armL_piece);
		CleanUpUtils.CleanUp(ref leg_piece);
	}

	/// <summary>
	/// Only records the class and sets currentMaterial to COMBO; no objects are created here.
	/// </summary>
	public void Generate_Mech_Structure(TitanClass tc)
	{
		titanClass = tc;
		currentMaterial = TitanMaterial.COMBO;
	}

	/// <summary>
	/// Snaps an object onto a dummy. World position and rotation are copied first, then the object
	/// is parented to the dummy, which keeps that world pose. Local scale is reset to one
	/// afterwards, so the piece's size follows the dummy's scale.
	/// </summary>
	private void Assemble_Piece(GameObject pObject, Transform pDummy)
	{
		if (pObject == null || pDummy == null)
		{
			Generate_Mech_Structure(titanClass);
		}
		pObject.transform.position = pDummy.position;
		pObject.transform.rotation = pDummy.rotation;
		pObject.transform.parent = pDummy;
		pObject.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Removes the current torso and plays the assemble particle. Normally it requests the asset
	/// keyed by dummy_Torso and falls back to the class prefab if the request is refused. For a
	/// fallback it loads "Pieces/" plus the name from Resources and attaches it at once.
	/// </summary>
	private void Assemble_Torso(string pPrefab, bool isPhantom = false)
	{
		Disassemble_Torso();
		CreateParticle(dummy_Torso, assembleParticle);
		if (!isPhantom)
		{
			if (!ThumbsLoaderHelper.GetPieceAssets(pPrefab, FinishedDowloadingAssetBundle, dummy_Torso))
			{
				AssemblePhantomTorso();
			}
			return;
		}
		pPrefab = "Pieces/" + pPrefab;
		GameObject pObject = ObjectsInstantiator.LoadObject(LoadAsset(pPrefab));
		Assemble_Piece(torso = pObject, dummy_Torso);
	}

	private GameObject LoadAsset(string uri)
	{
		return Resources.Load<GameObject>(uri);
	}

	/// <summary>
	/// Unity defers Destroy to the end of the frame, but the field is cleared now, so the next
	/// assembly sees no torso.
	/// </summary>
	private void Disassemble_Torso()
	{
		Object.Destroy(torso);
		torso = null;
	}

	/// <summary>
	/// Returns the lowercase child names that make up a part; the material and shader methods match
	/// these against renderer object names. Any call that is not an ARM with LEFT or RIGHT, BODY
	/// included, gets the nine leg names. The calf2 names are wired to dummies only in the ranged
	/// leg layout.
	/// </summary>
	public List<string> GetDummies(TitanPartType partType, TitanArm arm)
	{
		List<string> list = new List<string>();
		if (partType == TitanPartType.ARM && arm == TitanArm.RIGHT)
		{
			list.Add("shoulder_r");
			list.Add("hand_r");
			list.Add("arm_r");
		}
		else if (partType == TitanPartType.ARM && arm == TitanArm.LEFT)
		{
			list.Add("shoulder_l");
			list.Add("hand_l");
			list.Add("arm_l");
		}
		else
		{
			list.Add("pelvis");
			list.Add("tight_r");
			list.Add("calf_r");
			list.Add("calf2_r");
			list.Add("foot_r");
			list.Add("tight_l");
			list.Add("calf_l");
			list.Add("calf2_l");
			list.Add("foot_l");
		}
		return list;
	}

	/// <summary>
	/// Completion callback for GetPieceAssets. arr[0] is taken as the prefab and arr[3] as the
	/// dummy that selects the branch: torso, left hand, right hand, right shoulder for the right
	/// arm, left shoulder for the left arm, or right foot for legs. A dummy matching none of these
	/// is ignored.
	/// </summary>
	public void FinishedDowloadingAssetBundle(Object[] arr)
	{
		// Unity's overloaded equality makes this true once the component has been destroyed, so a
		// download that finishes after the mech is gone does nothing.
		if (this == null)
		{
			return;
		}
		GameObject gameObject = (GameObject)arr[0];
		Transform transform = (Transform)arr[3];
		if (dummy_Torso == null)
		{
			Generate_Mech_Structure(titanClass);
		}
		GameObject gameObject2 = null;
		// Single-object parts: the old object is destroyed, and the new instance is stored in its
		// field before it is snapped to the dummy.
		if (transform == dummy_Torso)
		{
			gameObject2 = ObjectsInstantiator.LoadObject(gameObject);
			Disassemble_Torso();
			torso = gameObject2;
			Assemble_Piece(gameObject2, transform);
		}
		else if (transform == dummy_HandL)
		{
			gameObject2 = ObjectsInstantiator.LoadObject(gameObject);
			Disassemble_WeaponL();
			weaponL = gameObject2;
			Assemble_Piece(gameObject2, transform);
		}
		else if (transform == dummy_HandR)
		{
			gameObject2 = ObjectsInstantiator.LoadObject(gameObject);
			Disassemble_WeaponR();
			weaponR = gameObject2;
			Assemble_Piece(gameObject2, transform);
		}
		else if (transform == dummy_ShoulderR)
		{
			int num = 0;
			// The new container is instantiated before the old pieces are destroyed.
			// Disassemble_ArmR then empties the array, so its slots are free for the new children.
			arm_R = (gameObject2 = ObjectsInstantiator.LoadObject(gameObject));
			Disassemble_ArmR();
			// Children are first copied into the array and only then reparented, because
			// Assemble_Piece moves each child out of this transform and would change the set being
			// enumerated.
			foreach (Transform item in arm_R.transform)
			{
				armR_piece[num] = item;
				num++;
			}
			num = 0;
			while (num < armR_piece.Length)
			{
				// Empty slots, left when the prefab has fewer than three children, are skipped. A
				// child whose name matches no case stays under the container and is destroyed with
				// it.
				if (!(armR_piece[num] == null) && !(armR_piece[num].gameObject == null))
				{
					switch (armR_piece[num].gameObject.name.ToLower())
					{
					case "shoulder_r":
						Assemble_Piece(armR_piece[num].gameObject, dummy_ShoulderR);
						break;
					case "hand_r":
						Assemble_Piece(armR_piece[num].gameObject, dummy_HandR);
						break;
					case "arm_r":
						Assemble_Piece(armR_piece[num].gameObject, dummy_ArmR);
						break;
					}
				}
				num++;
			}
			// Only the emptied container is destroyed here. The matched pieces are already
			// parented to the dummies, so they survive and stay tracked through armR_piece.
			Object.Destroy(arm_R);
			arm_R = null;
		}
		else if (transform == dummy_ShoulderL)
		{
			int num2 = 0;
			arm_L = (gameObject2 = ObjectsInstantiator.LoadObject(gameObject));
			Disassemble_ArmL();
			foreach (Transform item2 in arm_L.transform)
			{
				armL_piece[num2] = item2;
				num2++;
			}
			num2 = 0;
			while (num2 < armL_piece.Length)
			{
				if (!(armL_piece[num2] == null) && !(armL_piece[num2].gameObject == null))
				{
					switch (armL_piece[num2].gameObject.name.ToLower())
					{
					case "shoulder_l":
						Assemble_Piece(armL_piece[num2].gameObject, dummy_ShoulderL);
						break;
					case "hand_l":
						Assemble_Piece(armL_piece[num2].gameObject, dummy_HandL);
						break;
					case "arm_l":
						Assemble_Piece(armL_piece[num2].gameObject, dummy_ArmL);
						break;
					}
				}
				num2++;
			}
			Object.Destroy(arm_L);
			arm_L = null;
		}
		else
		{
			// Legs are keyed by dummy_FootR; any other dummy ends the callback.
			if (!(transform == dummy_FootR))
			{
				return;
			}
			int num3 = 0;
			gameObject2 = (legs = ObjectsInstantiator.LoadObject(gameObject));
			Disassemble_Legs();
			// The layout follows the mech's stored class, not the downloaded part. RANGED legs use
			// nine slots, including the calf2 pieces; the other classes use seven.
			if (titanClass == TitanClass.RANGED)
			{
				leg_piece = new Transform[9];
				foreach (Transform item3 in legs.transform)
				{
					leg_piece[num3] = item3;
					num3++;
				}
				num3 = 0;
				while (num3 < leg_piece.Length)
				{
					switch (leg_piece[num3].gameObject.name.ToLower())
					{
					case "pelvis":
						Assemble_Piece(leg_piece[num3].gameObject, dummy_Pelvis);
						break;
					case "tight_r":
						Assemble_Piece(leg_piece[num3].gameObject, dummy_TightR);
						break;
					case "calf_r":
						Assemble_Piece(leg_piece[num3].gameObject, dummy_CalfR);
						break;
					case "calf2_r":
						Assemble_Piece(leg_piece[num3].gameObject, dummy_Calf2_R);
						break;
					case "foot_r":
						Assemble_Piece(leg_piece[num3].gameObject, dummy_FootR);
						break;
					case "tight_l":
						Assemble_Piece(leg_piece[num3].gameObject, dummy_TightL);
						break;
					case "calf_l":
						Assemble_Piece(leg_piece[num3].gameObject, dummy_CalfL);
						break;
					case "calf2_l":
						Assemble_Piece(leg_piece[num3].gameObject, dummy_Calf2_L);
						break;
					case "foot_l":
						Assemble_Piece(leg_piece[num3].gameObject, dummy_FootL);
						break;
					}
					num3++;
				}
				Object.Destroy(legs);
				legs = null;
				return;
			}
			leg_piece = new Transform[7];
			foreach (Transform item4 in legs.transform)
			{
				leg_piece[num3] = item4;
				num3++;
			}
			num3 = 0;
			while (num3 < leg_piece.Length)
			{
				if (!(leg_piece[num3] == null) && !(leg_piece[num3].gameObject == null))
				{
					switch (leg_piece[num3].gameObject.name.ToLower())
					{
					case "pelvis":
						Assemble_Piece(leg_piece[num3].gameObject, dummy_Pelvis);
						break;
					case "tight_r":
						Assemble_Piece(leg_piece[num3].gameObject, dummy_TightR);
						break;
					case "calf_r":
						Assemble_Piece(leg_piece[num3].gameObject, dummy_CalfR);
						break;
					case "foot_r":
						Assemble_Piece(leg_piece[num3].gameObject, dummy_FootR);
						break;
					case "tight_l":
						Assemble_Piece(leg_piece[num3].gameObject, dummy_TightL);
						break;
					case "calf_l":
						Assemble_Piece(leg_piece[num3].gameObject, dummy_CalfL);
						break;
					case "foot_l":
						Assemble_Piece(leg_piece[num3].gameObject, dummy_FootL);
						break;
					}
				}
				num3++;
			}
			Object.Destroy(legs);
			legs = null;
		}
	}

	/// <summary>
	/// Right-hand weapon: the request is keyed by dummy_HandR, and the right-arm fallback is used
	/// if it is refused. The fallback path loads the named prefab and attaches it to the hand
	/// directly.
	/// </summary>
	private void Assemble_WeaponR(string pPrefab, bool isPhantom = false)
	{
		if (!isPhantom)
		{
			if (!ThumbsLoaderHelper.GetPieceAssets(pPrefab, FinishedDowloadingAssetBundle, dummy_HandR))
			{
				AssemblePhantomArmR();
			}
			return;
		}
		Disassemble_WeaponR();
		pPrefab = "Pieces/" + pPrefab;
		GameObject pObject = ObjectsInstantiator.LoadObject(LoadAsset(pPrefab));
		Assemble_Piece(weaponR = pObject, dummy_HandR);
	}

	private void Disassemble_WeaponR()
	{
		Object.Destroy(weaponR);
		weaponR = null;
	}

	private void Assemble_WeaponL(string pPrefab, bool isPhantom = false)
	{
		if (!isPhantom)
		{
			if (!ThumbsLoaderHelper.GetPieceAssets(pPrefab, FinishedDowloadingAssetBundle, dummy_HandL))
			{
				AssemblePhantomArmL();
			}
			return;
		}
		Disassemble_ArmL();
		pPrefab = "Pieces/" + pPrefab;
		GameObject pObject = ObjectsInstantiator.LoadObject(LoadAsset(pPrefab));
		Assemble_Piece(weaponL = pObject, dummy_HandL);
	}

	private void Disassemble_WeaponL()
	{
		Object.Destroy(weaponL);
		weaponL = null;
	}

	/// <summary>
	/// Right arm: the old pieces are destroyed first and the particle is attached to the right
	/// shoulder. The request is keyed by dummy_ShoulderR, so the callback routes it to the arm
	/// branch. The fallback path does the same split synchronously.
	/// </summary>
	private void Assemble_ArmR(string pPrefab, bool isPhantom = false)
	{
		int num = 0;
		Disassemble_ArmR();
		CreateParticle(dummy_ShoulderR, assembleParticle);
		if (!isPhantom)
		{
			if (!ThumbsLoaderHelper.GetPieceAssets(pPrefab, FinishedDowloadingAssetBundle, dummy_ShoulderR))
			{
				AssemblePhantomArmR();
			}
			return;
		}
		pPrefab = "Pieces/" + pPrefab;
		arm_R = ObjectsInstantiator.LoadObject(LoadAsset(pPrefab));
		foreach (Transform item in arm_R.transform)
		{
			armR_piece[num] = item;
			num++;
		}
		num = 0;
		while (num < armR_piece.Length)
		{
			if (!(armR_piece[num] == null) && !(armR_piece[num].gameObject == null))
			{
				switch (armR_piece[num].gameObject.name.ToLower())
				{
				case "shoulder_r":
					Assemble_Piece(armR_piece[num].gameObject, dummy_ShoulderR);
					break;
				case "hand_r":
					Assemble_Piece(armR_piece[num].gameObject, dummy_HandR);
					break;
				case "arm_r":
					Assemble_Piece(armR_piece[num].gameObject, dummy_ArmR);
					break;
				}
			}
			num++;
		}
		Object.Destroy(arm_R);
		arm_R = null;
	}

	/// <summary>
	/// Destroys every stored right-arm piece and clears all slots, empty or not, so the array can
	/// be refilled. The array length itself is left unchanged.
	/// </summary>
	private void Disassemble_ArmR()
	{
		int num = 0;
		num = 0;
		while (num < armR_piece.Length)
		{
			if (armR_piece[num] != null)
			{
				Object.Destroy(armR_piece[num].gameObject);
			}
			armR_piece[num] = null;
			num++;
		}
	}

	/// <summary>
	/// Instantiates the particle as a child of the dummy, at the dummy's origin with unit local
	/// scale. A null particle adds nothing.
	/// </summary>
	private void CreateParticle(Transform t, GameObject particle)
	{
		if (particle != null)
		{
			GameObject obj = ObjectsInstantiator.LoadObject(particle);
			obj.transform.SetParent(t);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
		}
	}

	private void Assemble_ArmL(string pPrefab, bool isPhantom = false)
	{
		int num = 0;
		Disassemble_ArmL();
		CreateParticle(dummy_ShoulderL, assembleParticle);
		if (!isPhantom)
		{
			if (!ThumbsLoaderHelper.GetPieceAssets(pPrefab, FinishedDowloadingAssetBundle, dummy_ShoulderL))
			{
				AssemblePhantomArmL();
			}
			return;
		}
		pPrefab = "Pieces/" + pPrefab;
		arm_L = ObjectsInstantiator.LoadObject(LoadAsset(pPrefab));
		foreach (Transform item in arm_L.transform)
		{
			armL_piece[num] = item;
			num++;
		}
		num = 0;
		while (num < armL_piece.Length)
		{
			if (!(armL_piece[num] == null) && !(armL_piece[num].gameObject == null))
			{
				switch (armL_piece[num].gameObject.name.ToLower())
				{
				case "shoulder_l":
					Assemble_Piece(armL_piece[num].gameObject, dummy_ShoulderL);
					break;
				case "hand_l":
					Assemble_Piece(armL_piece[num].gameObject, dummy_HandL);
					break;
				case "arm_l":
					Assemble_Piece(armL_piece[num].gameObject, dummy_ArmL);
					break;
				}
			}
			num++;
		}
		Object.Destroy(arm_L);
		arm_L = null;
	}

	private void Disassemble_ArmL()
	{
		int num = 0;
		num = 0;
		while (num < armL_piece.Length)
		{
			if (armL_piece[num] != null)
			{
				Object.Destroy(armL_piece[num].gameObject);
			}
			armL_piece[num] = null;
			num++;
		}
	}

	/// <summary>
	/// Non-ranged legs: particles go on dummy_TightR and dummy_TightL, old pieces are removed, and
	/// the request is keyed by dummy_FootR. The fallback path allocates seven slots and has no
	/// calf2 cases.
	/// </summary>
	private void Assemble_Legs(string pPrefab, bool isPhantom = false)
	{
		CreateParticle(dummy_TightR, assembleParticle);
		CreateParticle(dummy_TightL, assembleParticle);
		int num = 0;
		Disassemble_Legs();
		if (!isPhantom)
		{
			if (!ThumbsLoaderHelper.GetPieceAssets(pPrefab, FinishedDowloadingAssetBundle, dummy_FootR))
			{
				AssemblePhantomLegs();
			}
			return;
		}
		leg_piece = new Transform[7];
		pPrefab = "Pieces/" + pPrefab;
		legs = ObjectsInstantiator.LoadObject(LoadAsset(pPrefab));
		foreach (Transform item in legs.transform)
		{
			leg_piece[num] = item;
			num++;
		}
		num = 0;
		while (num < leg_piece.Length)
		{
			if (!(leg_piece[num] == null) && !(leg_piece[num].gameObject == null))
			{
				switch (leg_piece[num].gameObject.name.ToLower())
				{
				case "pelvis":
					Assemble_Piece(leg_piece[num].gameObject, dummy_Pelvis);
					break;
				case "tight_r":
					Assemble_Piece(leg_piece[num].gameObject, dummy_TightR);
					break;
				case "calf_r":
					Assemble_Piece(leg_piece[num].gameObject, dummy_CalfR);
					break;
				case "foot_r":
					Assemble_Piece(leg_piece[num].gameObject, dummy_FootR);
					break;
				case "tight_l":
					Assemble_Piece(leg_piece[num].gameObject, dummy_TightL);
					break;
				case "calf_l":
					Assemble_Piece(leg_piece[num].gameObject, dummy_CalfL);
					break;
				case "foot_l":
					Assemble_Piece(leg_piece[num].gameObject, dummy_FootL);
					break;
				}
			}
			num++;
		}
		Object.Destroy(legs);
		legs = null;
	}

	/// <summary>
	/// Ranged variant of Assemble_Legs: nine slots, and the calf2 dummies are filled as well;
	/// otherwise the flow is the same.
	/// </summary>
	private void Assemble_Legs_Ranged(string pPrefab, bool isPhantom = false)
	{
		int num = 0;
		CreateParticle(dummy_TightR, assembleParticle);
		CreateParticle(dummy_TightL, assembleParticle);
		Disassemble_Legs();
		if (!isPhantom)
		{
			if (!ThumbsLoaderHelper.GetPieceAssets(pPrefab, FinishedDowloadingAssetBundle, dummy_FootR))
			{
				AssemblePhantomLegs();
			}
			return;
		}
		leg_piece = new Transform[9];
		pPrefab = "Pieces/" + pPrefab;
		legs = ObjectsInstantiator.LoadObject(LoadAsset(pPrefab));
		foreach (Transform item in legs.transform)
		{
			leg_piece[num] = item;
			num++;
		}
		num = 0;
		while (num < leg_piece.Length)
		{
			switch (leg_piece[num].gameObject.name.ToLower())
			{
			case "pelvis":
				Assemble_Piece(leg_piece[num].gameObject, dummy_Pelvis);
				break;
			case "tight_r":
				Assemble_Piece(leg_piece[num].gameObject, dummy_TightR);
				break;
			case "calf_r":
				Assemble_Piece(leg_piece[num].gameObject, dummy_CalfR);
				break;
			case "calf2_r":
				Assemble_Piece(leg_piece[num].gameObject, dummy_Calf2_R);
				break;
			case "foot_r":
				Assemble_Piece(leg_piece[num].gameObject, dummy_FootR);
				break;
			case "tight_l":
				Assemble_Piece(leg_piece[num].gameObject, dummy_TightL);
				break;
			case "calf_l":
				Assemble_Piece(leg_piece[num].gameObject, dummy_CalfL);
				break;
			case "calf2_l":
				Assemble_Piece(leg_piece[num].gameObject, dummy_Calf2_L);
				break;
			case "foot_l":
				Assemble_Piece(leg_piece[num].gameObject, dummy_FootL);
				break;
			}
			num++;
		}
		Object.Destroy(legs);
		legs = null;
	}

	/// <summary>
	/// Destroys the pieces in the current leg_piece array. It must run before leg_piece is
	/// reallocated, since the new array no longer refers to the old pieces.
	/// </summary>
	private void Disassemble_Legs()
	{
		int num = 0;
		num = 0;
		while (num < leg_piece.Length)
		{
			if (leg_piece[num] != null)
			{
				Object.Destroy(leg_piece[num].gameObject);
			}
			leg_piece[num] = null;
			num++;
		}
	}

	/// <summary>
	/// Builds the prefab name from the part and requests it. Example: TANK, BASIC, modification X,
	/// ARM, LEFT and MELEE give "Pfb_Tank_B_ModX_ArmL_Ml", which goes to Assemble_ArmL. The given
	/// particle is stored for every later assembly, and a null argument clears it so no particle is
	/// spawned.
	/// </summary>
	public void SetPiece(TitanArm titanArm, PlayerTitanPart ptp, GameObject aAssembleParticle = null)
	{
		assembleParticle = aAssembleParticle;
		string pClassName = string.Empty;
		string pCategoryName = string.Empty;
		string pModName = string.Empty;
		string pPartTypeName = string.Empty;
		switch (ptp.titanPart.titanClass)
		{
		case TitanClass.TANK:
			pClassName = "Tank";
			break;
		case TitanClass.SUPPORT:
			pClassName = "Support";
			break;
		case TitanClass.HEALER:
			pClassName = "Healer";
			break;
		case TitanClass.RANGED:
			pClassName = "Ranged";
			break;
		}
		switch (ptp.titanPart.titanCategory)
		{
		case TitanCategory.BASIC:
			pCategoryName = "B";
			break;
		case TitanCategory.PRO:
			pCategoryName = "P";
			break;
		case TitanCategory.ELITE:
			pCategoryName = "E";
			break;
		}
		switch (ptp.titanPart.partModification)
		{
		case TitanPartModification.X:
			pModName = "X";
			break;
		case TitanPartModification.Y:
			pModName = "Y";
			break;
		case TitanPartModification.Z:
			pModName = "Z";
			break;
		}
		switch (ptp.titanPart.partType)
		{
		case TitanPartType.BODY:
			pPartTypeName = "Body";
			break;
		case TitanPartType.LEGS:
			pPartTypeName = "Legs";
			break;
		case TitanPartType.ARM:
			pPartTypeName = "Arm";
			break;
		}
		// The side suffix is added for any part type whenever titanArm is LEFT or RIGHT, so the
		// arm value also changes body and leg names.
		switch (titanArm)
		{
		case TitanArm.LEFT:
			pPartTypeName += "L";
			break;
		case TitanArm.RIGHT:
			pPartTypeName += "R";
			break;
		}
		switch (ptp.titanPart.attackType)
		{
		case AttackType.RANGED:
			pPartTypeName += "_Rg";
			break;
		case AttackType.MELEE:
			pPartTypeName += "_Ml";
			break;
		}
		// An enum value that no switch handles leaves its segment empty rather than failing; for
		// example, an unmatched class yields "Pfb__B_ModX_Body".
		string pPrefab = $"Pfb_{pClassName}_{pCategoryName}_Mod{pModName}_{pPartTypeName}";
		// Arms are dispatched by side, legs by the part's own class, and the body last. Any other
		// combination builds the name but assembles nothing.
		if (ptp.titanPart.partType == TitanPartType.ARM && titanArm == TitanArm.LEFT)
		{
			Assemble_ArmL(pPrefab);
		}
		else if (ptp.titanPart.partType == TitanPartType.ARM && titanArm == TitanArm.RIGHT)
		{
			Assemble_ArmR(pPrefab);
		}
		else if (ptp.titanPart.partType == TitanPartType.LEGS && ptp.titanPart.titanClass == TitanClass.RANGED)
		{
			Assemble_Legs_Ranged(pPrefab);
		}
		else if (ptp.titanPart.partType == TitanPartType.LEGS && (ptp.titanPart.titanClass == TitanClass.TANK || ptp.titanPart.titanClass == TitanClass.SUPPORT || ptp.titanPart.titanClass == TitanClass.HEALER))
		{
			Assemble_Legs(pPrefab);
		}
		else if (ptp.titanPart.partType == TitanPartType.BODY)
		{
			Assemble_Torso(pPrefab);
		}
	}

	/// <summary>
	/// Side-less variant: every arm is named with "ArmR" and assembled on the right side, and the
	/// stored assemble particle is left as it was.
	/// </summary>
	public void SetPiece(TitanPart part)
	{
		string pClassName = string.Empty;
		string pCategoryName = string.Empty;
		string pModName = string.Empty;
		string pPartTypeName = string.Empty;
		switch (part.titanClass)
		{
		case TitanClass.TANK:
			pClassName = "Tank";
			break;
		case TitanClass.SUPPORT:
			pClassName = "Support";
			break;
		case TitanClass.HEALER:
			pClassName = "Healer";
			break;
		case TitanClass.RANGED:
			pClassName = "Ranged";
			break;
		}
		switch (part.titanCategory)
		{
		case TitanCategory.BASIC:
			pCategoryName = "B";
			break;
		case TitanCategory.PRO:
			pCategoryName = "P";
			break;
		case TitanCategory.ELITE:
			pCategoryName = "E";
			break;
		}
		switch (part.partModification)
		{
		case TitanPartModification.X:
			pModName = "X";
			break;
		case TitanPartModification.Y:
			pModName = "Y";
			break;
		case TitanPartModification.Z:
			pModName = "Z";
			break;
		}
		switch (part.partType)
		{
		case TitanPartType.BODY:
			pPartTypeName = "Body";
			break;
		case TitanPartType.LEGS:
			pPartTypeName = "Legs";
			break;
		case TitanPartType.ARM:
			pPartTypeName = "Arm";
			pPartTypeName += "R";
			break;
		}
		switch (part.attackType)
		{
		case AttackType.RANGED:
			pPartTypeName += "_Rg";
			break;
		case AttackType.MELEE:
			pPartTypeName += "_Ml";
			break;
		}
		string pPrefab = $"Pfb_{pClassName}_{pCategoryName}_Mod{pModName}_{pPartTypeName}";
		if (part.partType == TitanPartType.ARM)
		{
			Assemble_ArmR(pPrefab);
		}
		else if (part.partType == TitanPartType.LEGS && part.titanClass == TitanClass.RANGED)
		{
			Assemble_Legs_Ranged(pPrefab);
		}
		else if (part.partType == TitanPartType.LEGS && (part.titanClass == TitanClass.TANK || part.titanClass == TitanClass.SUPPORT || part.titanClass == TitanClass.HEALER))
		{
			Assemble_Legs(pPrefab);
		}
		else if (part.partType == TitanPartType.BODY)
		{
			Assemble_Torso(pPrefab);
		}
	}

	/// <summary>
	/// Fallback names use the enum member name of the stored class; for example, "Pfb_RANGED_ArmL"
	/// is loaded from Resources as "Pieces/Pfb_RANGED_ArmL".
	/// </summary>
	private void AssemblePhantomArmL()
	{
		string pPrefab = $"Pfb_{titanClass}_ArmL";
		Assemble_ArmL(pPrefab, isPhantom: true);
	}

	private void AssemblePhantomArmR()
	{
		string pPrefab = $"Pfb_{titanClass}_ArmR";
		Assemble_ArmR(pPrefab, isPhantom: true);
	}

	private void AssemblePhantomTorso()
	{
		string pPrefab = $"Pfb_{titanClass}_Body";
		Assemble_Torso(pPrefab, isPhantom: true);
	}

	/// <summary>
	/// Chooses the nine-slot ranged layout from the stored class, by the same rule the download
	/// callback uses.
	/// </summary>
	private void AssemblePhantomLegs()
	{
		string text = $"Pfb_{titanClass}_Legs";
		if (titanClass == TitanClass.RANGED)
		{
			Assemble_Legs_Ranged(text, isPhantom: true);
		}
		else
		{
			Assemble_Legs(text, isPhantom: true);
		}
	}

	/// <summary>
	/// Replaces a part with its class fallback. The titanClass parameter shadows the field: it only
	/// chooses the branch, while the fallback name comes from the field. Both LEGS branches do the
	/// same work.
	/// </summary>
	public void RemovePiece(TitanClass titanClass, TitanPartType titanPartType, TitanArm arm)
	{
		if (titanPartType == TitanPartType.ARM && arm == TitanArm.LEFT)
		{
			Disassemble_ArmL();
			AssemblePhantomArmL();
		}
		else if (titanPartType == TitanPartType.ARM && arm == TitanArm.RIGHT)
		{
			Disassemble_ArmR();
			AssemblePhantomArmR();
		}
		else if (titanPartType == TitanPartType.LEGS && titanClass == TitanClass.RANGED)
		{
			Disassemble_Legs();
			AssemblePhantomLegs();
		}
		else if (titanPartType == TitanPartType.LEGS)
		{
			Disassemble_Legs();
			AssemblePhantomLegs();
		}
		else if (titanPartType == TitanPartType.BODY)
		{
			Disassemble_Torso();
			AssemblePhantomTorso();
		}
	}

	/// <summary>
	/// For BODY, renderers are taken from under dummy_Torso; otherwise they come from the whole
	/// mech, filtered by the GetDummies names. Each chosen renderer gets the shader and both
	/// colors, with c1's alpha at zero, then a looping two-second LeanTween ping-pong toward the
	/// same color at full alpha. c1 is a struct parameter, so the alpha changes stay local.
	/// </summary>
	public void SetShaderBodyPart(Shader shader, TitanPartType partType, TitanArm arm, Color c1, Color colorForMaterial)
	{
		MeshRenderer[] array = ((partType != TitanPartType.BODY) ? GetComponentsInChildren<MeshRenderer>() : dummy_Torso.GetComponentsInChildren<MeshRenderer>());
		List<string> dummies = GetDummies(partType, arm);
		MeshRenderer[] array2 = array;
		foreach (MeshRenderer meshRenderer in array2)
		{
			if (partType != TitanPartType.BODY && !dummies.Contains(meshRenderer.gameObject.name.ToLower()))
			{
				continue;
			}
			c1.a = 0f;
			for (int j = 0; j < meshRenderer.materials.Length; j++)
			{
				meshRenderer.materials[j].shader = shader;
				meshRenderer.materials[j].SetColor("_Color", c1);
				meshRenderer.materials[j].SetColor("_ColorForMaterial", colorForMaterial);
			}
			c1.a = 1f;
			LeanTween.color(meshRenderer.gameObject, c1, 2f).setLoopPingPong();
		}
	}

	/// <summary>
	/// Replaces every material slot of every child renderer with mat, keeping each renderer's slot
	/// count. A new array is assigned because materials returns a copy, so editing its entries
	/// would not reach the renderer.
	/// </summary>
	public void SetMaterial(Material mat)
	{
		MeshRenderer[] componentsInChildren = GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer obj in componentsInChildren)
		{
			Material[] array = new Material[obj.materials.Length];
			for (int j = 0; j < obj.materials.Length; j++)
			{
				array[j] = mat;
			}
			obj.materials = array;
		}
	}

	/// <summary>
	/// Same replacement as SetMaterial, limited to the torso subtree for BODY, or otherwise to
	/// renderers whose lowercase object name is in GetDummies.
	/// </summary>
	public void SetMaterialBodyPart(Material mat, TitanPartType partType, TitanArm arm)
	{
		MeshRenderer[] array = ((partType != TitanPartType.BODY) ? GetComponentsInChildren<MeshRenderer>() : dummy_Torso.GetComponentsInChildren<MeshRenderer>());
		List<string> dummies = GetDummies(partType, arm);
		MeshRenderer[] array2 = array;
		foreach (MeshRenderer meshRenderer in array2)
		{
			if (partType == TitanPartType.BODY || dummies.Contains(meshRenderer.gameObject.name.ToLower()))
			{
				Material[] array3 = new Material[meshRenderer.materials.Length];
				for (int j = 0; j < meshRenderer.materials.Length; j++)
				{
					array3[j] = mat;
				}
				meshRenderer.materials = array3;
			}
		}
	}

	/// <summary>
	/// The integer form of Random.Range excludes the upper bound, so the index runs from 0 to 4 and
	/// any of the five dummies can be picked.
	/// </summary>
	public void CreateRandomParticle(GameObject particle)
	{
		Transform[] array = new Transform[5] { dummy_Torso, dummy_ShoulderL, dummy_ShoulderR, dummy_TightL, dummy_TightR };
		CreateParticle(array[UnityEngine.Random.Range(0, array.Length)], particle);
	}
}
