/*
 * Keeps assets loaded through Resources in _assets, keyed by path, or by path#key when ComplexKey
 * picks a named sub-asset. Each GameObject it instantiates is recorded under the plain
 * concatenation path+key (or holder.path+uniqueId), and also under its tag when one is given.
 * Destroy must rebuild that same id to find the instances, and can also drop the path-keyed asset.
 * DestroyByTag destroys a whole tag group.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

// Loads assets through Resources once and keeps them; tracks the instances it makes by uri+key and by tag so they can be destroyed together.
public class CachingLoader : GenericSingleton<CachingLoader>
{
	/// <summary>
	/// Asset cache. Entries for failed loads are never stored.
	/// </summary>
	readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
	/// <summary>
	/// Instance lists by id. A null key concatenates to the bare path.
	/// </summary>
	readonly Dictionary<string, List<GameObject>> _instances = new Dictionary<string, List<GameObject>>();
	/// <summary>
	/// Instance lists by tag. Only Track adds to these and only DestroyByTag or a Destroy given the
	/// tag removes from them.
	/// </summary>
	readonly Dictionary<string, List<GameObject>> _tagged = new Dictionary<string, List<GameObject>>();

	public T Load<T>(string path, string key = null, string tag = null, ECachingLoaderOptions options = ECachingLoaderOptions.None) where T : Object
	{
		bool complex = (options & ECachingLoaderOptions.ComplexKey) != 0;
		// For example, path "flags" with key "a" caches as "flags#a", and the asset is found by
		// name among everything LoadAll returns for "flags".
		string id = complex ? path + "#" + key : path;
		Object o;
		// The o == null check also catches a cached asset Unity has since destroyed, so it gets
		// loaded again.
		if (!_assets.TryGetValue(id, out o) || o == null) {
			o = complex ? Array.Find(Resources.LoadAll<T>(path), a => a.name == key) : Resources.Load<T>(path);
			if (o != null)
				_assets[id] = o;
		}
		// Only GameObjects are instantiated. The instance id is path+key without "#", so "flags"
		// and "a" give "flagsa", not the cache id.
		if ((options & ECachingLoaderOptions.Instantiate) != 0 && o is GameObject)
			return Track(path + key, Object.Instantiate((GameObject)o), tag) as T;
		return o as T;
	}

	public GameObject Load(GameObjectHolder holder, bool registerTag = false, bool instantiate = true, bool deallocateAssets = false, Action<Object> onPreInstantiate = null)
	{
		return LoadWithUniqueId(holder, null, registerTag, instantiate, deallocateAssets, onPreInstantiate);
	}

	public GameObject LoadWithUniqueId(GameObjectHolder holder, string uniqueId, bool registerTag, bool instantiate, bool deallocateAssets, Action<Object> onPreInstantiate, string tag = null)
	{
		// The prefab is cached under holder.path alone. uniqueId only separates the instance
		// lists.
		GameObject prefab = Load<GameObject>(holder.path);
		if (prefab == null)
			return null;
		// The callback receives the prefab, not the copy.
		if (onPreInstantiate != null)
			onPreInstantiate(prefab);
		// Destroy must be given holder.path as uri and uniqueId as key to reach these instances.
		return instantiate ? Track(holder.path + uniqueId, Object.Instantiate(prefab), tag) : prefab;
	}

	GameObject Track(string id, GameObject go, string tag)
	{
		// Repeated loads with the same id add to the same list.
		Add(_instances, id, go);
		if (!string.IsNullOrEmpty(tag))
			Add(_tagged, tag, go);
		return go;
	}

	static void Add(Dictionary<string, List<GameObject>> d, string k, GameObject go)
	{
		List<GameObject> l;
		if (!d.TryGetValue(k, out l))
			d[k] = l = new List<GameObject>();
		l.Add(go);
	}

	public Sprite LoadPhotoSprite(Titan titan, bool big = true)
	{
		return Load<Sprite>("photos/" + Utils.GetTitanUri(titan.titanData));
	}

	public Sprite LoadFromAtlasOrDirect(string path, bool keepCached)
	{
		Sprite s = Load<Sprite>(path);
		// Only the plain path entry is removed. The sprite is still returned.
		if (!keepCached)
			_assets.Remove(path);
		return s;
	}

	public Texture2D CreateFlagTextureFromSprite(int index, bool back, bool keepCached)
	{
		Sprite s = LoadFromAtlasOrDirect((back ? "flags/back_" : "flags/front_") + index, keepCached);
		// A missing sprite or texture yields a new blank 1x1 texture.
		return s != null && s.texture != null ? s.texture : new Texture2D(1, 1);
	}

	public void Destroy(GameObjectHolder holder, bool destroyInstances = true, bool deallocateAssets = false)
	{
		Destroy(holder.path, destroyInstances, deallocateAssets);
	}

	public void Destroy(string uri, bool destroyInstances, bool deallocateAssets)
	{
		Destroy(uri, null, null, false, deallocateAssets, false, destroyInstances);
	}

	public void Destroy(string uri, string key = null, string tag = null, bool registerTag = false, bool deallocateAssets = false, bool solveDependencies = false, bool destroyInstances = true)
	{
		List<GameObject> l;
		// uri+key must equal the id Track used. An instance leaves a tag group only when that tag
		// is passed here.
		if (uri != null && _instances.TryGetValue(uri + key, out l)) {
			_instances.Remove(uri + key);
			foreach (GameObject go in l) {
				if (!string.IsNullOrEmpty(tag) && _tagged.ContainsKey(tag))
					_tagged[tag].Remove(go);
				if (destroyInstances && go != null)
					Object.Destroy(go);
			}
		}
		// Only the path-keyed asset is dropped, not any path#key entries.
		if (deallocateAssets && uri != null)
			_assets.Remove(uri);
	}

	public void DestroyByTag(string tag)
	{
		List<GameObject> l;
		if (tag == null || !_tagged.TryGetValue(tag, out l))
			return;
		// The group is removed before destroying. Null checks skip instances Unity already
		// destroyed.
		_tagged.Remove(tag);
		foreach (GameObject go in l)
			if (go != null)
				Object.Destroy(go);
	}
}
