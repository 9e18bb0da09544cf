/*
 * Resolves named child Transforms of a UI prefab from a serialized list of paths, found by key or
 * by value. It binds each Button reached to one shared callback that gets the entry's value.
 * UISetupObject runs Setup on both lists in Awake, and an empty path means the root itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[System.Serializable]
public class UISetupPathValue {
	public string path;
	public string key;
	public string value;
}

[System.Serializable]
public class UISetupPath {
	public List<UISetupPathValue> list = new List<UISetupPathValue>();

	/// <summary>
	/// Called with the tapped entry's value (read at tap time)
	/// </summary>
	public UnityAction<string> onClick;

	private Transform m_Root;
	private HashSet<Button> m_Bound;

	public Transform FindWithKey( string key ){
		return Find( GetUISetupPathValue( key ) );
	}

	public Transform FindWithValue( string value ){
		return Find( list.Find( x => x.value == value ) );
	}

	public UISetupPathValue GetUISetupPathValue( string key ){
		return list.Find( x => x.key == key );
	}

	/// <summary>
	/// Bind the buttons (each button only once, however often this is called)
	/// </summary>
	public void Setup( Transform root ){
		m_Root = root;
		if( m_Bound == null ){
			m_Bound = new HashSet<Button>();
		}
		foreach( UISetupPathValue v in list ){
			Transform t = Find( v );
			Button btn = ( t != null ) ? t.GetComponent<Button>() : null;
			// Add fails for an already bound button, so a button reached by two entries reports
			// only the first entry's value.
			if( btn != null && m_Bound.Add( btn ) ){
				btn.onClick.AddListener( delegate(){
					if( onClick != null ){
						onClick( v.value );
					}
				});
			}
		}
	}

	private Transform Find( UISetupPathValue v ){
		if( v == null ){
			return null;
		}
		// Before Setup, m_Root is null: an empty path then gives null, and any other path throws.
		return string.IsNullOrEmpty( v.path ) ? m_Root : m_Root.Find( v.path );
	}
}

public class UISetupObject : MonoBehaviour {
	public Transform root;
	public UISetupPath button = new UISetupPath();
	public UISetupPath text = new UISetupPath();

	void Awake () {
		button.Setup( root );
		text.Setup( root );
	}
}
