/*
 * Extension methods on GameObject that change the active state only when it actually differs,
 * apply a layer to an entire hierarchy, and find a descendant by name. The name search is
 * depth-first and recursive.
 */
using UnityEngine;

public static class GameObjectExtension
{
	public static void SetActiveAsNeed( this GameObject obj, bool isActive )
	{
		if ( obj != null && obj.activeSelf != isActive )
			obj.SetActive( isActive );
	}
	/// <summary>
	/// Sets the layer on obj first, then recurses into every child, so obj itself must not be null.
	/// </summary>
	public static void SetLayerRecursively( this GameObject obj, int layer)
	{
		obj.layer = layer;
		Transform t = obj.transform;
		for ( int i = 0, imax = t.childCount; i < imax; ++i )
		{
			var child = t.GetChild(i);
			SetLayerRecursively(child.gameObject, layer);
		}

	}
    public static GameObject FindChildGameObject( this GameObject obj, string child_name )
	{
		if ( obj == null || string.IsNullOrEmpty(child_name) )
			return null;

		GameObject child_obj = null;
		Transform child_tran = obj.transform;
		int count = child_tran.childCount;
		for ( int i=0 ; i<count ; ++i )
		{
			Transform tran = child_tran.GetChild(i);
			// Each child is checked by name, and on a mismatch its whole subtree is searched
			// before the next sibling. As a result, a match deep under an earlier child wins over
			// a direct child that comes later.
			if ( tran.name == child_name )
			{
				child_obj = tran.gameObject;
				break;
			}
			else
			{
				child_obj = FindChildGameObject(tran.gameObject, child_name);
				if ( child_obj != null )
				{
					break;
				}
			}
		}

		return child_obj;
	}
}
