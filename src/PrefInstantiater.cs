/*
 * Instantiates prefabs described by Layout values and keeps each instance under a string key, so
 * they can be fetched by name or destroyed together. The Build overloads that take only a Layout
 * parent the instance under the widget that PanelManager and AlignManager return for its layer and
 * align; the others take an explicit parent and position. Each Build stores the instance with
 * Dictionary.Add, so reusing a key throws until RemoveAll clears the map.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrefInstantiater {

	private Dictionary<string, GameObject> prefs;

	/// <summary>
	/// Private, so instances come only from Create.
	/// </summary>
	private PrefInstantiater() {
		prefs = new Dictionary<string, GameObject>();
	}
	public static PrefInstantiater Create() {
		PrefInstantiater pref = new PrefInstantiater ();
		return pref;
	}
	public GameObject Build(Layout p_Pref) {
		Transform parent = null;
		AlignManager alignman   = PanelManager.instance.alignman( p_Pref.layer );
		UIWidget    uiparent    = alignman.align( p_Pref.align );
		parent = uiparent.transform;
		// Instance creation.
		GameObject prefab = ResourceManager.PrefabLoadAndInstantiate (
			p_Pref.prefName,
			p_Pref.pos,
			parent,
			p_Pref.fromAssetBundle);
		NGUITools.AdjustDepth (prefab, p_Pref.depth);
		prefs.Add (p_Pref.name, prefab);
		return prefab;
	}
	/// <summary>
	/// Returns default(T) when loading gives null, and in that case nothing is stored.
	/// </summary>
	public T Build<T>(Layout p_Pref) {
		T ret = default(T);
		Transform parent = null;
		AlignManager alignman   = PanelManager.instance.alignman( p_Pref.layer );
		UIWidget    uiparent    = alignman.align( p_Pref.align );
		parent = uiparent.transform;
		// Instance creation.
		GameObject prefab = ResourceManager.PrefabLoadAndInstantiate (
			p_Pref.prefName,
			p_Pref.pos,
			parent,
			p_Pref.fromAssetBundle);
		if (prefab != null) {
			NGUITools.AdjustDepth (prefab, p_Pref.depth);
			prefs.Add (p_Pref.name, prefab);
			ret = prefab.GetComponent<T> ();
		}
		return ret;
	}
	/// <summary>
	/// Builds in array order and stops at the first Layout whose name is already a key, since Add
	/// throws.
	/// </summary>
	public void Build(Layout[] p_Prefs) {
		foreach (Layout pref in p_Prefs) {
			Build(pref);
		}
	}
	
	public GameObject Build(string p_NameKey, Layout p_Pref, Transform p_Parent, Vector3 p_Pos) {
		// Instance creation.
		GameObject prefab = ResourceManager.PrefabLoadAndInstantiate (
			p_Pref.prefName,
			p_Pos,
			p_Parent,
			p_Pref.fromAssetBundle);
		NGUITools.AdjustDepth (prefab, p_Pref.depth);
		// A null or empty key falls back to the Layout's name.
		if( string.IsNullOrEmpty(p_NameKey) ){
			p_NameKey = p_Pref.name;
		}
		prefs.Add (p_NameKey, prefab);
		return prefab;
	}
	public T Build<T>(string p_NameKey, Layout p_Pref, Transform p_Parent, Vector3 p_Pos) {
		T ret = default(T);
		// Instance creation.
		GameObject prefab = ResourceManager.PrefabLoadAndInstantiate (
			p_Pref.prefName,
			p_Pos,
			p_Parent,
			p_Pref.fromAssetBundle);
		if (prefab != null) {
			NGUITools.AdjustDepth (prefab, p_Pref.depth);
			if( string.IsNullOrEmpty(p_NameKey) ){
				p_NameKey = p_Pref.name;
			}
			prefs.Add (p_NameKey, prefab);
			ret = prefab.GetComponent<T> ();
		}
		return ret;
	}

	/// <summary>
	/// Reading an unknown key returns null; writing one is ignored, so the setter only replaces
	/// existing entries.
	/// </summary>
	public GameObject this[string p_Key]{
		get{ 
			if( prefs.ContainsKey(p_Key) ){
				return prefs[p_Key];
			}
			return null;
		}
		set{
			if( prefs.ContainsKey(p_Key) ){
				prefs[p_Key] = value;
			}
		}
	}

	/// <summary>
	/// Gives default(T) when the key is unknown and null when the instance lacks the component.
	/// </summary>
	public T Get<T>(string p_Key) {
		T ret = default(T);
		GameObject prefab = this[p_Key];
		if (prefab != null) {
			ret = prefab.GetComponent<T>();
		}
		return ret;
	}
	/// <summary>
	/// Destroys every stored instance, then empties the map so its keys can be used again.
	/// </summary>
	public void RemoveAll(){
		// Resource release. (must discard the generated resource at the time of initialization above).
		foreach( GameObject gb in prefs.Values ){
			GameObject.Destroy(gb);
		}
		prefs.Clear ();
		prefs = new Dictionary<string, GameObject>();
	}

	/// <summary>
	/// One prefab instance: its key, prefab name, whether it loads from an asset bundle, its depth,
	/// and the layer, alignment and position used by the Layout-only Build overloads.
	/// </summary>
	public struct Layout {
		public string name;
		public string prefName;
		public bool fromAssetBundle;
		public int depth;
		public PanelManager.eLayer layer;
		public AlignManager.eAlign align; 
		public Vector3 pos;
		private bool auto;
		public Layout (string _name,
		               string _prefName,
		               bool _fromAssetBundle,
		               int _depth,
		               PanelManager.eLayer _layer,
		               AlignManager.eAlign _align,
		               Vector3 _pos)
		{
			name = _name;
			prefName = _prefName;
			fromAssetBundle = _fromAssetBundle;
			depth = _depth;
			layer = _layer;
			align = _align;
			pos = _pos;
			auto = true;
		}
		/// <summary>
		/// Shorter form for the explicit-parent Build overloads; it fills in layer Mid, align
		/// Center and a zero position.
		/// </summary>
		public Layout (string _name,
		               string _prefName,
		               bool _fromAssetBundle,
		               int _depth)
		{
			name = _name;
			prefName = _prefName;
			fromAssetBundle = _fromAssetBundle;
			depth = _depth;
			layer = PanelManager.eLayer.Mid;
			align = AlignManager.eAlign.Center; 
			pos = Vector3.zero;
			auto = false;
		}
	}
}
