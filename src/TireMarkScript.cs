/*
 * Fades and removes a tire mark mesh. Vertex alpha fades whenever timer is at or below zero. The
 * timer only counts down while done is set, and Main sets it from ControlScript.tireMarkTime.
 */
using UnityEngine;

[System.Serializable]
public class TireMarkScript : MonoBehaviour {
	[System.NonSerialized]
	public bool done;
	float timer;
	float alph;
	Color[] col;
	float delta;
	public bool isSmooth;
	public Texture2D smoothTexture;
	public Material rimMaterial;
	
	public virtual void Start () {
		if(isSmooth)
			renderer.material.mainTexture = smoothTexture;
	}
	
	public virtual void Update () {
	delta = ControlScript.delta;
		if(done)
			timer -= delta;
		
		if(timer <= 0){
			alph = 0;
			col = ((MeshFilter)GetComponent(typeof(MeshFilter))).mesh.colors;
			for(int i=0;i<col.Length;i=i+1){
				// Removes at least 0.002 alpha per frame. alph keeps the highest remaining alpha,
				// and the object is destroyed when it reaches zero while done.
				col[i].a-=Mathf.Max(0.002f,0.001f*delta);
				if(col[i].a > alph)
					alph = col[i].a;
			}
			((MeshFilter)GetComponent(typeof(MeshFilter))).mesh.colors = col;
		}
		
		
		if(alph <= 0 && done)
			Destroy(this.gameObject);
	}
	
	public virtual void Main () {
		timer = ControlScript.tireMarkTime;
		alph = 1;
	}
}
