/*
 * Exposes sprite id storage, a value stack, a sprite GUID hash and two Component references.
 */
using UnityEngine;

public interface ILodable
{
	LodSpriteIdStorage[] SpritesIds { get; }

	int[] ValuesStack { get; }

	string SpritesGUIDsHash { get; }

	Component Component { get; }

	Component Self { get; }
}
