/*
 * Sizes a wheel's WheelCollider companions from tire and rim dimensions, and keeps steering and
 * camber updated each physics step. Start reads the car's wheel count through visualWheel's
 * CarWheelScript, clears steering and camber for one- or two-wheel vehicles, and records initial
 * values. It clamps widths inside their radii, then sizes the wide and vertical capsules and gives
 * their WheelEnhance the rim sizes and car. OnDrawGizmosSelected draws tire and rim outlines.
 */
using UnityEngine;
using System;

public class CarWheelColScript : MonoBehaviour {

	public Transform visualWheel;
	public bool steered = false; //Can the wheel be turned?
	public bool driven = false; //Is the wheel driven?
	[NonSerialized]
	public bool invert = false; //Steer the wheel in reverse pattern
	public bool inverseSteer = false; //Invert the amount of steering force normally applied
	public bool ebrake = false; //Is the wheel effected by the ebrake?
	
	[NonSerialized]
	public bool initialSteered;
	[NonSerialized]
	public bool initialInverseSteer;
	
	public float camber = 0;
	public float caster = 0;
	
	public CapsuleCollider wideCol;
	public CapsuleCollider vertCol;
	
	//Grip physics
	public float grip = 1;
	public float sideGrip = 1;
	[NonSerialized]
	public float initialGrip = 1;
	[NonSerialized]
	public float initialSideGrip = 1;
	/// <summary>
	/// Set in Start to 1+(width-0.15)*0.1, so width 0.25 gives 1.01.
	/// </summary>
	[NonSerialized]
	public float wideFric = 1;
	[NonSerialized]
	public float initialRadius;
	
	//Rim/Tire physics
	public float poppedRadius;
	public float width;
	public float rimWidth;
	
	void Start () {
		// A single-wheel vehicle cannot steer or camber; a two-wheel one only loses camber.
		if (visualWheel.GetComponent<CarWheelScript>().carScript.wheels.Length == 1) {
			steered = false;
			inverseSteer = false;
			camber = 0;
		}
		if (visualWheel.GetComponent<CarWheelScript>().carScript.wheels.Length == 2) camber = 0;
		
		initialSteered = steered;
		initialInverseSteer = inverseSteer;
		initialRadius = GetComponent<WheelCollider>().radius;
		
		initialGrip = grip;
		initialSideGrip = sideGrip;
		
		// Width is kept 0.01 below the collider radius: radius 0.4 and width 0.5 give 0.39.
		// rimWidth is clamped the same way against poppedRadius.
		width = Mathf.Min(width, GetComponent<WheelCollider>().radius - 0.01f);
		rimWidth = Mathf.Min(rimWidth, poppedRadius - 0.01f);
		
		wideFric = 1 + (width-0.15f)*0.1f;
		
		if (vertCol && wideCol) {
			Vector3 vertPos = vertCol.transform.localPosition;
			// The vertical capsule sits half a radius up with height equal to the radius. The wide
			// capsule spans the full diameter.
			vertPos.y = GetComponent<WheelCollider>().radius * 0.5f;
			vertCol.transform.localPosition = vertPos;
			
			wideCol.radius = width;
			vertCol.radius = width;
			
			wideCol.height = GetComponent<WheelCollider>().radius*2;
			vertCol.height = GetComponent<WheelCollider>().radius;
			
			wideCol.GetComponent<WheelEnhance>().poppedRadius = rimWidth;
			wideCol.GetComponent<WheelEnhance>().poppedHeight = poppedRadius*2;
			vertCol.GetComponent<WheelEnhance>().poppedRadius = rimWidth;
			vertCol.GetComponent<WheelEnhance>().poppedHeight = poppedRadius;
			
			wideCol.GetComponent<WheelEnhance>().car = visualWheel.GetComponent<CarWheelScript>().car;
			vertCol.GetComponent<WheelEnhance>().car = visualWheel.GetComponent<CarWheelScript>().car;
		}
	}
	
	void FixedUpdate () {
		// Camber follows steering only when caster is nonzero: caster 5 at 20 degrees of steer
		// gives camber 1.
		if (caster != 0) camber = caster  * GetComponent<WheelCollider>().steerAngle*0.01f;
		// Non-steered wheels are forced straight each step, overriding any steer angle assigned
		// before.
		if (!steered) GetComponent<WheelCollider>().steerAngle = 0;
	}
	
	//Draw a big fat tire on the selected car's wheels.
	//Makes it much easier to reason where the wheel is
	void OnDrawGizmosSelected () {
		// TransformPoint already yields world points, so the gizmo matrix stays identity.
		Gizmos.matrix = Matrix4x4.identity;
		
		Gizmos.color = Color.white;
		Gizmos.DrawLine (visualWheel.TransformPoint(0, GetComponent<WheelCollider>().radius, -width), visualWheel.TransformPoint(0, GetComponent<WheelCollider>().radius, width));
		Gizmos.DrawLine (visualWheel.TransformPoint(0, -GetComponent<WheelCollider>().radius, -width), visualWheel.TransformPoint(0, -GetComponent<WheelCollider>().radius, width));
		Gizmos.DrawLine (visualWheel.TransformPoint(GetComponent<WheelCollider>().radius, 0, -width), visualWheel.TransformPoint(GetComponent<WheelCollider>().radius, 0, width));
		Gizmos.DrawLine (visualWheel.TransformPoint(-GetComponent<WheelCollider>().radius, 0, -width), visualWheel.TransformPoint(-GetComponent<WheelCollider>().radius, 0, width));
		
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine (visualWheel.TransformPoint(0, poppedRadius, -rimWidth), visualWheel.TransformPoint(0, poppedRadius, rimWidth));
		Gizmos.DrawLine (visualWheel.TransformPoint(0, -poppedRadius, -rimWidth), visualWheel.TransformPoint(0, -poppedRadius, rimWidth));
		Gizmos.DrawLine (visualWheel.TransformPoint(poppedRadius, 0, -rimWidth), visualWheel.TransformPoint(poppedRadius, 0, rimWidth));
		Gizmos.DrawLine (visualWheel.TransformPoint(-poppedRadius, 0, -rimWidth), visualWheel.TransformPoint(-poppedRadius, 0, rimWidth));
		
		
		// Draws 63 segments of 0.1 rad, the last ending at 6.3 so the circle closes, at both tire
		// faces (±width) and rim faces (±rimWidth).
		for (float i = 0.0f; i < 6.28f; i+=0.1f) {
			Gizmos.color = Color.white;
			Gizmos.DrawLine(visualWheel.TransformPoint(GetComponent<WheelCollider>().radius * Mathf.Sin(i), GetComponent<WheelCollider>().radius * Mathf.Cos(i), -width), visualWheel.TransformPoint(GetComponent<WheelCollider>().radius * Mathf.Sin(i+0.1f), GetComponent<WheelCollider>().radius * Mathf.Cos(i+0.1f), -width));
			Gizmos.DrawLine(visualWheel.TransformPoint(GetComponent<WheelCollider>().radius * Mathf.Sin(i), GetComponent<WheelCollider>().radius * Mathf.Cos(i), width), visualWheel.TransformPoint(GetComponent<WheelCollider>().radius * Mathf.Sin(i+0.1f), GetComponent<WheelCollider>().radius * Mathf.Cos(i+0.1f), width));
			
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine(visualWheel.TransformPoint(poppedRadius * Mathf.Sin(i), poppedRadius * Mathf.Cos(i), -rimWidth), visualWheel.TransformPoint(poppedRadius * Mathf.Sin(i+0.1f), poppedRadius * Mathf.Cos(i+0.1f), -rimWidth));
			Gizmos.DrawLine(visualWheel.TransformPoint(poppedRadius * Mathf.Sin(i), poppedRadius * Mathf.Cos(i), rimWidth), visualWheel.TransformPoint(poppedRadius * Mathf.Sin(i+0.1f), poppedRadius * Mathf.Cos(i+0.1f), rimWidth));
		}
	}
}
