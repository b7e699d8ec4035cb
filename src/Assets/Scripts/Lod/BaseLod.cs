/*
 * Resolves a component's sprites at runtime from atlas GUID and name pairs. spritesIds is a flat
 * list of pairs, and valuesStack gives, for each popped field, how many pairs that field takes.
 * Awake runs BeginPop, lets the subclass pop its fields in order through OnAwakeInternal, then
 * runs EndPop. Each pop advances both cursors, so the subclass's pop order must match valuesStack.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class BaseLod<T>
	: MonoBehaviour, ILodable where T : Component
{
	private const int NotValidPopIndex		= -1;

	public LodSpriteIdStorage[]				spritesIds;
	public T								component;
	public int[]							valuesStack;

	private string _spriteGuidsHash;
	private int _currentPopIndex			= NotValidPopIndex;
	private int _guidIndex;
	private int _maxCount 					= NotValidPopIndex;

	/// <summary>
	/// Loads the i-th pair directly, ignoring the pop cursors; it gives null when there are no
	/// pairs, when i is past the end, or when the GUID does not resolve.
	/// </summary>
	public Sprite this[int i] {
		get {
			Sprite			sprite			= null;
			int				count			= spritesIds == null ? 0 : spritesIds.Length;
			if (count > 0 && i < count) {
				string		atlas ;
				string		name ;
				int			lodIndex ;
				if (AtlasResolver.TryGetAtlasAndTextureByGUID(spritesIds[i].guid, spritesIds[i].name, out atlas, out name, out lodIndex)) {
					sprite = GenericSingleton<CachingLoader>.Instance.Load<Sprite>(AtlasConfig.GetAltasPathByNameWithLodIndexInResources(atlas, lodIndex), name, name, ECachingLoaderOptions.ComplexKey|ECachingLoaderOptions.NoResourcesCleanUp);
				}
			}

			return sprite;
		}
	}

	/// <summary>
	/// Concatenates every GUID and name into one key and caches it. An empty result is not cached,
	/// and a cached key does not follow later changes to spritesIds.
	/// </summary>
	public string SpritesGUIDsHash {
		get {
			if (!string.IsNullOrEmpty(_spriteGuidsHash)) {
				return _spriteGuidsHash;
			}

			int				count			= spritesIds == null ? 0 : spritesIds.Length;
			if (count <= 0) {
				return string.Empty;
			}

			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < count; i++) {
				LodSpriteIdStorage idData = spritesIds[i];
				sb.Append(idData.guid);
				sb.Append(idData.name);
			}

			return _spriteGuidsHash = sb.ToString();
		}
	}
	public LodSpriteIdStorage[] SpritesIds {
		get {
			return spritesIds;
		}
	}
	public int[] ValuesStack {
		get {
			return valuesStack;
		}
	}
	public Component Component {
		get {
			return component;
		}
	}
	public Component Self {
		get {
			return this;
		}
	}

	private void Start() {}

	private void OnDestroy() {
		if (enabled) {
			OnDestroyInternal();
		}
	}

	private void Awake() {
		// A component that is disabled at Awake pops nothing and keeps its serialized sprites.
		if (enabled) {
			BeginPop();
			OnAwakeInternal();
			EndPop();
		}
	}

	protected virtual void OnAwakeInternal() {}

	protected virtual void OnDestroyInternal() {}

	/// <summary>
	/// Empty or unresolved GUIDs give null; otherwise the sprite loads from the resolved atlas at
	/// its LOD index.
	/// </summary>
	private Sprite LoadSprite(string spriteGuid, string name) {
		if (string.IsNullOrEmpty(spriteGuid)) {
			return null;
		}

		string			atlas ;
		string			spriteName ;
		int				lodIndex ;

		if (!AtlasResolver.TryGetAtlasAndTextureByGUID(spriteGuid, name, out atlas, out spriteName, out lodIndex)) {
			return null;
		}

		return GenericSingleton<CachingLoader>.Instance.Load<Sprite>(AtlasConfig.GetAltasPathByNameWithLodIndexInResources(atlas, lodIndex), spriteName, spriteName, ECachingLoaderOptions.ComplexKey|ECachingLoaderOptions.NoResourcesCleanUp);
	}

	private IList<Sprite> CreateArray(int count) {
		return new Sprite[count];
	}

	/// <summary>
	/// Pre-filled with nulls because pops assign by index, and a List only allows that for existing
	/// elements.
	/// </summary>
	private IList<Sprite> CreateList(int count) {
		List<Sprite> sprites = new List<Sprite>();
		for (int i = 0; i < count; i++) {
			sprites.Add(null);
		}

		return sprites;
	}

	public void BeginPop() {
		// A null valuesStack gives _maxCount -1, so 0 >= -1 makes every pop in the session return
		// null.
		_maxCount			= valuesStack == null ? NotValidPopIndex : valuesStack.Length;
		_currentPopIndex	= 0;
		_guidIndex			= 0;
	}

	public void EndPop() {
		_maxCount			= NotValidPopIndex;
		_currentPopIndex	= NotValidPopIndex;
		_guidIndex			= 0;
	}

	/// <summary>
	/// A non-null default is kept, and its pairs are stepped over so that later pops stay aligned.
	/// </summary>
	public Sprite PopSprite(Sprite defaultSprite = null) {
		if(defaultSprite != null) {
			Skip();
			return defaultSprite;
		}

		return Pop(LoadSprite);
	}

	public void Pop(ref Sprite sprite) {
		sprite = Pop(LoadSprite);
	}

	public void Pop(ref Sprite sprite, Func<string, string, Sprite> loadSprite) {
		sprite = Pop(loadSprite);
	}

	public void Skip() {
		_guidIndex += valuesStack[_currentPopIndex ++];
	}

	/// <summary>
	/// Loads only the first pair of the current entry but advances past all of its pairs. Example:
	/// with spritesIds A,B,C,D and valuesStack 1,3, this pop loads A and moves the offset to 1; an
	/// array pop then loads B, C and D and moves the offset to 4.
	/// </summary>
	public Sprite Pop(Func<string, string, Sprite> loadSprite) {
		if (_currentPopIndex == NotValidPopIndex || _currentPopIndex >= _maxCount) {
			return null;
		}

		LodSpriteIdStorage	idStr		= spritesIds[_guidIndex];
		Sprite				sprite		= loadSprite(idStr.guid, idStr.name);
		_guidIndex						+= valuesStack[_currentPopIndex ++];

		return sprite;
	}

	public Sprite[] PopArray(Sprite[] originalArray) {
		return (Sprite[])Pop(LoadSprite, CreateArray, originalArray);
	}

	public Sprite[] PopArray() {
		return (Sprite[])Pop(LoadSprite, CreateArray, null);
	}

	public void Pop(ref Sprite[] sprites) {
		sprites = (Sprite[])Pop(LoadSprite, CreateArray, null);
	}

	public void Pop(ref Sprite[] sprites, Func<string, string, Sprite> loadSprite) {
		sprites = (Sprite[])Pop(loadSprite, CreateArray, null);
	}

	public List<Sprite> PopList(List<Sprite> originalList) {
		return (List<Sprite>)Pop(LoadSprite, CreateList, originalList);
	}

	public List<Sprite> PopList() {
		return (List<Sprite>)Pop(LoadSprite, CreateList, null);
	}

	public void Pop(ref List<Sprite> sprites) {
		sprites = (List<Sprite>)Pop(LoadSprite, CreateList, null);
	}

	public void Pop(ref List<Sprite> sprites, Func<string, string, Sprite> loadSprite) {
		sprites = (List<Sprite>)Pop(loadSprite, CreateList, null);
	}

	/// <summary>
	/// Builds a collection sized by the current valuesStack entry. When that entry is zero it
	/// returns null, but the entry is still consumed. With an original list, each slot keeps the
	/// original entry at its index. Slots past the original's length reuse its last entry, and a
	/// null original entry falls back to loading. Example: original X,Y with an entry of 3 gives X,
	/// Y, Y.
	/// </summary>
	public IList<Sprite> Pop(Func<string, string, Sprite> loadSprite, Func<int, IList<Sprite>> createIList, IList<Sprite> originalList) {
		if (_currentPopIndex == NotValidPopIndex || _currentPopIndex >= _maxCount) {
			return null;
		}

		int valueCount			= valuesStack[_currentPopIndex++];
		int originalListCount	= originalList == null ? 0 : originalList.Count;
		IList<Sprite> sprites	= null;
		if (valueCount > 0) {
			sprites					= createIList(valueCount);
			if (originalListCount > 0) {
				Sprite				originalSprite	= null;
				for (int beg = _guidIndex, end = valueCount + _guidIndex; beg < end; beg ++) {
					LodSpriteIdStorage	idStr		= spritesIds[beg];
					sprites[beg - _guidIndex]		= (beg - _guidIndex < originalListCount ? (originalSprite	= originalList[beg - _guidIndex]) : originalSprite) ?? loadSprite(idStr.guid, idStr.name);
				}
			} else {
				for (int beg = _guidIndex, end = valueCount + _guidIndex; beg < end; beg ++) {
					LodSpriteIdStorage	idStr		= spritesIds[beg];
					sprites[beg - _guidIndex]		= loadSprite(idStr.guid, idStr.name);
				}
			}
		}
		
		_guidIndex								+= valueCount;
		
		return sprites;
	}
}
