/*
 * Unity component whose Start and Update bodies are empty, so it runs nothing per frame.
 */
using UnityEngine;

public class StartappIntLoad : MonoBehaviour 
{
	void Start () 
	{
	
	}

	void Update () 
	{
	
	}
}
