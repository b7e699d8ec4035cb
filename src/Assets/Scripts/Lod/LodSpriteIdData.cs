/*
 * Serializable GUID and name pair that LOD pops resolve to one sprite.
 */
using System;

[Serializable()]
public class LodSpriteIdStorage {
	public string						guid;
	public string						name;
}
