using UnityEngine;

[System.Serializable]
public class ViewHelper : MonoBehaviour
{
	/// <summary>
	/// Maps 0..1 screen fractions to pixels; (0.5, 0.5) on 800x600 gives (400, 300).
	/// </summary>
	public static Vector2 NormalViewPos (Vector2 pos)
	{
		Vector2 newPos;
		newPos = new Vector2(pos.x * Screen.width, pos.y * Screen.height);
		return newPos;
	}
	
	public virtual void Main ()
	{
	}
}
