/*
 * Builds prefab-style asset names for titan parts, turns such a name into a thumbnail icon name,
 * and loads the matching sprite from the large piece thumbnails path. GetPieceAssets chains these
 * steps: a part becomes a name like "Pfb_Tank_B_ModX_ArmL_Ml", GetIconNames rewrites it as
 * "basic_tank_x_melee_arm", and the loaded sprite is handed to the callback in a four-slot array.
 * Both name builders clear and reuse one static StringBuilder, so each result is taken out with
 * ToString before the next call.
 */
using System;
using System.Text;
using UnityEngine;

public static class ThumbsLoaderHelper
{
	private const string InitialAssetNameSymbols = "Pfb_";
	private const string ModificationAssetNameSymbols = "_Mod";
	private const char Delimiter = '_';

	public const string TankClass = "Tank";
	public const string SupportClass = "Support";
	public const string RangedClass = "Ranged";
	public const string HealerClass = "Healer";

	public const string BasicCategory = "B";
	public const string ProCategory = "P";
	public const string EliteCategory = "E";

	public const string XModification = "X";
	public const string YModification = "Y";
	public const string ZModification = "Z";

	public const string BodyPart = "Body";
	public const string LegsPart = "Legs";
	public const string ArmPart = "Arm";

	public const string LeftArmPart = "L";
	public const string RightArmPart = "R";

	public const string RangedAttackTypePart = "_Rg";
	public const string MeleeAttackTypePart = "_Ml";

	private const string B = "b";
	private const string P = "p";
	private const string E = "e";

	private const string Basic = "basic";
	private const string Pro = "pro";
	private const string Elite = "elite";

	private const string ModX = "modx";
	private const string ModY = "mody";
	private const string ModZ = "modz";

	private const string X = "_x";
	private const string Y = "_y";
	private const string Z = "_z";

	private const string Body = "body";
	private const string Legs = "legs";
	private const string ArmR = "armr";
	private const string ArmL = "arml";

	private const string BodyGen = "_body";
	private const string LegsGen = "_legs";
	private const string ArmGen = "_arm";
	private const string RangedArm = "_ranged_arm";
	private const string MeleeArm = "_melee_arm";

	private const string Ranged = "ranged";
	private const string Rg = "rg";

	private readonly static StringBuilder _bundleNameBuilder = new StringBuilder();
	
	private const string LargePiecesThumbsPath = "LargePiecesThumbs/";
	
	#region Get

	/// <summary>
	/// The pattern is
	/// Pfb_&lt;class&gt;_&lt;category&gt;_Mod&lt;modification&gt;_&lt;part&gt;&lt;side&gt;&lt;attack&gt;.
	/// Tank, basic, X, arm, left and melee give "Pfb_Tank_B_ModX_ArmL_Ml". Any enum value that a
	/// switch does not list adds nothing for that segment.
	/// </summary>
	public static string GetAssetName(TitanArm titanArm, PlayerTitanPart ptp)
	{
		_bundleNameBuilder.Clear();
		_bundleNameBuilder.Append(InitialAssetNameSymbols);

		var part = ptp.titanPart;

		switch (part.titanClass)
		{
			case TitanClass.TANK:
				{
					_bundleNameBuilder.Append(TankClass);
				} break;

			case TitanClass.SUPPORT:
				{
					_bundleNameBuilder.Append(SupportClass);
				} break;

			case TitanClass.RANGED:
				{
					_bundleNameBuilder.Append(RangedClass);
				} break;

			case TitanClass.HEALER:
				{
					_bundleNameBuilder.Append(HealerClass);
				} break;
		}

		_bundleNameBuilder.Append('_');

		switch (part.titanCategory)
		{
			case TitanCategory.BASIC:
				{
					_bundleNameBuilder.Append(BasicCategory);
				} break;

			case TitanCategory.PRO:
				{
					_bundleNameBuilder.Append(ProCategory);
				} break;

			case TitanCategory.ELITE:
				{
					_bundleNameBuilder.Append(EliteCategory);
				} break;
		}

		_bundleNameBuilder.Append(ModificationAssetNameSymbols);

		switch (ptp.titanPart.partModification)
		{
			case TitanPartModification.X:
				{
					_bundleNameBuilder.Append(XModification);
				} break;

			case TitanPartModification.Y:
				{
					_bundleNameBuilder.Append(YModification);
				} break;

			case TitanPartModification.Z:
				{
					_bundleNameBuilder.Append(ZModification);
				} break;
		}

		_bundleNameBuilder.Append('_');

		switch (part.partType)
		{
			case TitanPartType.BODY:
				{
					_bundleNameBuilder.Append(BodyPart);
				} break;

			case TitanPartType.LEGS:
				{
					_bundleNameBuilder.Append(LegsPart);
				} break;

			case TitanPartType.ARM:
				{
					_bundleNameBuilder.Append(ArmPart);
				} break;
		}

		// The side letter is appended whenever titanArm is LEFT or RIGHT, whatever the part type.
		switch (titanArm)
		{
			case TitanArm.LEFT:
				{
					_bundleNameBuilder.Append(LeftArmPart);
				} break;

			case TitanArm.RIGHT:
				{
					_bundleNameBuilder.Append(RightArmPart);
				} break;
		}

		// The attack suffixes carry their own leading underscore, so they form a sixth segment
		// when the name is split.
		switch (part.attackType)
		{
			case AttackType.RANGED:
				{
					_bundleNameBuilder.Append(RangedAttackTypePart);
				} break;

			case AttackType.MELEE:
				{
					_bundleNameBuilder.Append(MeleeAttackTypePart);
				} break;
		}

		return _bundleNameBuilder.ToString();
	}

	/// <summary>
	/// Reads the name by underscore-separated position: 1 is the class, 2 the category letter, 3
	/// the modification, 4 the part with its side, and for arms 5 the attack type. Matching is
	/// case-insensitive, so "Pfb_Healer_E_ModZ_Body" becomes "elite_healer_z_body". A name with
	/// fewer than five segments, or a non-ranged arm with fewer than six, throws
	/// IndexOutOfRangeException.
	/// </summary>
	private static string GetIconNames(string name)
	{
		_bundleNameBuilder.Clear();
		var splitName = name.Split(Delimiter);

		switch (splitName[2].ToLower())
		{
			case B:
				{
					_bundleNameBuilder.Append(Basic);
				} break;

			case P:
				{
					_bundleNameBuilder.Append(Pro);
				} break;

			case E:
				{
					_bundleNameBuilder.Append(Elite);
				} break;
		}

		_bundleNameBuilder.Append('_');
		// The class follows the category in lower case, for example "basic_tank".
		_bundleNameBuilder.Append(splitName[1].ToLower());

		switch (splitName[3].ToLower())
		{
			case ModX:
				{
					_bundleNameBuilder.Append(X);
				} break;

			case ModY:
				{
					_bundleNameBuilder.Append(Y);
				} break;

			case ModZ:
				{
					_bundleNameBuilder.Append(Z);
				} break;
		}

		switch (splitName[4].ToLower())
		{
			case Body:
				{
					_bundleNameBuilder.Append(BodyGen);
				} break;

			case Legs:
				{
					_bundleNameBuilder.Append(LegsGen);
				} break;
				
			// Arms of the Ranged class all share the generic "_arm" icon, so
			// "Pfb_Ranged_P_ModY_ArmR_Rg" gives "pro_ranged_y_arm". Other classes pick ranged or
			// melee arm art from segment 5.
			case ArmR:
			case ArmL:
				{
					if (splitName[1].ToLower() == Ranged)
					{
						_bundleNameBuilder.Append(ArmGen);
					}
					else
					{
						if (splitName[5].ToLower() == Rg)
						{
							_bundleNameBuilder.Append(RangedArm);
						}
						else
						{
							_bundleNameBuilder.Append(MeleeArm);
						}
					}
				} break;
		}

		return _bundleNameBuilder.ToString();
	}

	/// <summary>
	/// This array is shared by every call and refilled each time, so a callback that keeps it sees
	/// the values of later calls.
	/// </summary>
	private static readonly UnityEngine.Object[] _resultArray = new UnityEngine.Object [4];
	public static bool GetPieceAssets(TitanArm titanArm, PlayerTitanPart ptp, Action<UnityEngine.Object[]> onFinished, Transform t)
	{
		var name = GetAssetName(titanArm, ptp);
		return GetPieceAssets(name, onFinished, t);
	}

	/// <summary>
	/// Calls onFinished synchronously before returning and always returns true. Slots 0 and 1 are
	/// null, slot 2 holds the loaded sprite and slot 3 the given transform.
	/// </summary>
	public static bool GetPieceAssets(string name, Action<UnityEngine.Object[]> onFinished, Transform t) {

		var icon = GetIconNames(name);
		var sprite = GenericSingleton<CachingLoader>.Instance.LoadFromAtlasOrDirect(LargePiecesThumbsPath + icon, false);

		_resultArray[0] = null;
		_resultArray[1] = null;
		_resultArray[2] = sprite;
		_resultArray[3] = t;

		onFinished(_resultArray);

		return true;
	}

	#endregion
}
