/*
 * Each frame moves this object to the spark position and rotation of target's CarWheelScript;
 * nothing happens until target is set.
 */
using UnityEngine;

[System.Serializable]
public class SparkScript : MonoBehaviour {
	[System.NonSerialized]
	public Transform target;
	
	public virtual void Update () {
		if(target){
			transform.position = ((CarWheelScript)target.GetComponent(typeof(CarWheelScript))).sparkPos;
			transform.rotation = ((CarWheelScript)target.GetComponent(typeof(CarWheelScript))).sparkRot;
		}
	}
}
