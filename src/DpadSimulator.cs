/*
 * Unity component exposing four public boolean flags, one per stick direction, settable from other
 * code or the Inspector.
 */
using UnityEngine;

public class DpadSimulator : MonoBehaviour
{
	public bool stickUp;
	public bool stickDown;
	public bool stickLeft;
	public bool stickRight;
	
	void Start () 
	{
	
	}

	void Update () 
	{
	}
}
