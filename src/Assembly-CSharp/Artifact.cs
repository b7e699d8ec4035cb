/*
 * Models an artifact by rarity alone and converts it to and from JSON and strings. The JSON id is
 * the lowercase rarity name, which GetArtifactBasedOnString parses back.
 */
using System;
using UnityEngine;

public class Artifact
{
	public ArtifactRarity rarity;

	public string name
	{
		get
		{
			// Yields the lowercase enum name, e.g. "epic".
			return string.Format("{0}", this.rarity.ToString().ToLower());
		}
	}

	public Artifact(ArtifactRarity aRarity)
	{
		this.rarity = aRarity;
	}

	public Artifact(SimpleJSON.JSONClass obj)
	{
		Artifact artifactBasedOnString = Artifact.GetArtifactBasedOnString(obj["id"].Value);
		this.rarity = artifactBasedOnString.rarity;
	}

	public static Color GetRarityColor(Artifact a)
	{
		// The enum's integer value indexes Constants.colors, so the array order must match
		// ArtifactRarity.
		return Constants.colors[(int)a.rarity];
	}

	/// <summary>
	/// An overload, not an override of object.Equals, so dictionaries and hash sets do not use it.
	/// A null argument throws.
	/// </summary>
	public bool Equals(Artifact obj)
	{
		return this.rarity == obj.rarity;
	}

	public static Artifact GetArtifactBasedOnIndex(int index)
	{
		return new Artifact((ArtifactRarity)index);
	}

	/// <summary>
	/// Only the text before the first underscore counts: "epic_3" gives EPIC. Unrecognised text
	/// falls back to COMMON.
	/// </summary>
	public static Artifact GetArtifactBasedOnString(string s)
	{
		string[] array = s.Split(new char[]
		{
			"_"[0]
		});
		ArtifactRarity aRarity = ArtifactRarity.COMMON;
		string a = array[0].ToLower();
		if (a != null)
		{
			if (!(a == "poor"))
			{
				if (!(a == "common"))
				{
					if (!(a == "uncommon"))
					{
						if (!(a == "rare"))
						{
							if (!(a == "epic"))
							{
								if (a == "legendary")
								{
									aRarity = ArtifactRarity.LEGENDARY;
								}
							}
							else
							{
								aRarity = ArtifactRarity.EPIC;
							}
						}
						else
						{
							aRarity = ArtifactRarity.RARE;
						}
					}
					else
					{
						aRarity = ArtifactRarity.UNCOMMON;
					}
				}
				else
				{
					aRarity = ArtifactRarity.COMMON;
				}
			}
			else
			{
				aRarity = ArtifactRarity.POOR;
			}
		}
		Artifact artifact = new Artifact(aRarity);
		return artifact;
	}

	public SimpleJSON.JSONClass CreateJSONData()
	{
		return new SimpleJSON.JSONClass
		{
			{
				"id",
				this.rarity.ToString().ToLower()
			}
		};
	}
}
