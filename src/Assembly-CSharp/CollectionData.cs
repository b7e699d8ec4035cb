/*
 * Parses a titan collection entry from JSON and tells the image loader where to find its picture.
 * Class, part categories and modifications are matched case-insensitively against enum names.
 * Unmatched categories and modifications become COUNT. An unmatched class or arms_dmg leaves the
 * field at its default. The DownloadableImage methods load a texture from the "Collections/"
 * resources folder, not from the shared instances manager.
 */
using System;
using UnityEngine;

public class CollectionData : DownloadableImage
{
	public string id;

	public int order;

	public TitanClass titanClass;

	public TitanCategory bodyCat;

	public TitanPartModification bodyMod;

	public TitanCategory legsCat;

	public TitanPartModification legsMod;

	public TitanCategory armsCat;

	public TitanPartModification armsMod;

	public AttackType attackType;

	public string tid;

	public bool hybrid;

	public bool secret;

	public bool special;

	public CollectionData(SimpleJSON.JSONClass obj)
	{
		string a = obj["class"].Value;
		// Only the first four TitanClass values are tried. If none matches, titanClass keeps its
		// default.
		for (int i = 0; i < 4; i++)
		{
			if (a.ToLower() == ((TitanClass)i).ToString().ToLower())
			{
				this.titanClass = (TitanClass)i;
			}
		}
		this.bodyCat = this.GetCat(obj["body_cat"].Value);
		this.legsCat = this.GetCat(obj["legs_cat"].Value);
		this.armsCat = this.GetCat(obj["arms_cat"].Value);
		this.bodyMod = this.GetMod(obj["body_mod"].Value);
		this.legsMod = this.GetMod(obj["legs_mod"].Value);
		this.armsMod = this.GetMod(obj["arms_mod"].Value);
		// "r" or "m" in either case picks ranged or melee; any other value leaves attackType at
		// its default.
		if (obj["arms_dmg"].Value.ToLower() == "r")
		{
			this.attackType = AttackType.RANGED;
		}
		else if (obj["arms_dmg"].Value.ToLower() == "m")
		{
			this.attackType = AttackType.MELEE;
		}
		this.tid = obj["tid"].Value;
		this.special = obj["special"].AsBool;
	}

	private TitanCategory GetCat(string s)
	{
		// Only the first three enum values are tried. COUNT signals "no match", so callers must
		// handle it.
		for (int i = 0; i < 3; i++)
		{
			if (s.ToLower() == ((TitanCategory)i).ToString().ToLower())
			{
				return (TitanCategory)i;
			}
		}
		return TitanCategory.COUNT;
	}

	private TitanPartModification GetMod(string s)
	{
		for (int i = 0; i < 3; i++)
		{
			if (s.ToLower() == ((TitanPartModification)i).ToString().ToLower())
			{
				return (TitanPartModification)i;
			}
		}
		return TitanPartModification.COUNT;
	}

	public bool LoadFromResources()
	{
		return true;
	}

	/// <summary>
	/// The bundle name is the id field.
	/// </summary>
	public string GetAssetBundleName()
	{
		return this.id;
	}

	public string GetResourcesFolder()
	{
		return "Collections/";
	}

	public bool LoadFromSharedInstancesManager()
	{
		return false;
	}

	public Sprite GetSharedInstancesManager()
	{
		return null;
	}

	public DownloadableImageType GetImageType()
	{
		return DownloadableImageType.TEXTURE;
	}
}
