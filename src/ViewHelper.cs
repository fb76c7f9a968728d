/*
 * Converts fractions of the screen into pixel positions for OnGUI layout.
 */
using UnityEngine;

[System.Serializable]
public class ViewHelper : MonoBehaviour
{
	public static Vector2 NormalViewPos (Vector2 pos)
	{
		return new Vector2(pos.x * Screen.width, pos.y * Screen.height);
	}
	
	public virtual void Main ()
	{
	}
}
