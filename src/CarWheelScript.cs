/*
 * Animates a wheel from its WheelCollider and draws its skid marks. FixedUpdate spins and steers
 * the wheel model, works out a smoothed slip value, and while slip stays high it builds a
 * skid-mark mesh strip on the ground under the wheel and plays a screech sound. Update places the
 * wheel along its suspension and drives the spring, swing-arm and camber transforms, sparks and
 * landing sounds. PopTire and FixTire switch the shared CarWheelColScript and its helper colliders
 * between tire and rim settings. Start must run first because every other method dereferences the
 * cached wheelScript and carScript. The skidding and popped flags are shared between the physics
 * and frame updates.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
public class CarWheelScript : MonoBehaviour
{
   /// <summary>
   /// Per-frame delta read from ControlScript; used to scale the smoothing rates in Update.
   /// </summary>
   private float delta;

   private float fixedDelta;

   public WheelCollider wheelCol;

   /// <summary>
   /// Yaw offset between the parent and the wheel, captured in Main and subtracted when FixedUpdate
   /// sets the steering angle.
   /// </summary>
   private float steerDelta;

   public Transform car;

   /// <summary>
   /// Cleared at the start of every FixedUpdate and set again from slip; Update reads it to decide
   /// on sparks.
   /// </summary>
   private bool skidding;

   public bool doesSkid = true;

   /// <summary>
   /// Skid-mark instance being extended right now; null while no mark is open.
   /// </summary>
   private Transform curMark;

   private Mesh tireMesh;

   /// <summary>
   /// Vertices of the current mark, added two per sample as the left and right edges of the strip.
   /// </summary>
   private Array tireVerts = new Array();

   /// <summary>
   /// Triangle indices of the mark, six per segment that joins two samples.
   /// </summary>
   private Array tireTris = new Array();

   private Array tireuv = new Array();

   private Array tireCol = new Array();

   /// <summary>
   /// Counts down by fixedDelta and is clamped at zero. A new sample is only added when it reaches
   /// zero, after which it is reset to ControlScript.tireMarkQuality, so that value sets the time
   /// between samples.
   /// </summary>
   private float skidTimer;

   private Transform curTireObj;

   /// <summary>
   /// Alternates the UV pattern of each new vertex pair.
   /// </summary>
   private bool curuv;

   /// <summary>
   /// Colour index where the fade ramp starts; it moves forward by two each time the oldest segment
   /// is trimmed.
   /// </summary>
   private int alphaLength;

   private bool fading;

   /// <summary>
   /// Smoothed slip amount; above 0.01 the wheel counts as skidding.
   /// </summary>
   private float slip;

   private float forwardSkid;

   public AudioSource screech;

   private AudioClip screechClip;

   private float targetPitch = 1f;

   /// <summary>
   /// Half-width of the mark; switched between wheelScript.width and rimWidth when a mark starts.
   /// </summary>
   private float width;

   /// <summary>
   /// Smoothed spin rate; it moves toward wheelLerp at a rate of wheelLerpAmount per step.
   /// </summary>
   private float wheelRot;

   private float wheelLerp;

   private float wheelLerpAmount;

   private CarWheelColScript wheelScript;

   [NonSerialized]
   public VehicleParent carScript;

   private int tireMarkQuality;

   /// <summary>
   /// Selects the camber formula in Update: 1 and 2 rewrite wheelScript.camber, and any other value
   /// leaves it unchanged.
   /// </summary>
   public int suspensionType;

   public float camberFactor;

   public bool isSmooth;

   public bool popped;

   private float poppedRadius;

   public Transform tire;

   /// <summary>
   /// Scales the mark width by how well the velocity lines up with the wheel's forward axis, with a
   /// floor of 0.7, or 0.3 when popped.
   /// </summary>
   private float dirDot = 1f;

   /// <summary>
   /// World-space travel direction, built from the vehicle's side and forward speeds.
   /// </summary>
   private Vector3 normDir;

   /// <summary>
   /// Sideways axis in the mark's local space; the two edge vertices are offset along it.
   /// </summary>
   private Vector3 sideDir;

   public ParticleSystem spark;

   private SparkScript sparkScr;

   /// <summary>
   /// Spark contact point, written in Update while a popped wheel skids.
   /// </summary>
   [NonSerialized]
   public Vector3 sparkPos;

   [NonSerialized]
   public Quaternion sparkRot;

   public AudioSource popSound;

   public AudioSource hitSnd;

   public AudioClip[] tireSnd;

   public AudioClip rimSnd;

   public AudioClip rimScrape;

   private bool wasGrounded;

   /// <summary>
   /// Accumulates fixedDelta while the wheel is airborne; a landing sound needs more than 50.
   /// </summary>
   private float airTime;

   /// <summary>
   /// Clamped 0–1: 0 when the ground lies at exactly the wheel radius, 1 at full suspension travel.
   /// </summary>
   private float compression;

   public Transform spring;

   public Transform swingSpring;
   /// <summary>
   /// Caches the collider script and the vehicle parent. The spark's grandparent is detached from
   /// the hierarchy so it no longer moves with the wheel, and its SparkScript is pointed at this
   /// transform.
   /// </summary>
   public virtual void Start()
   {
      wheelScript = (CarWheelColScript)wheelCol.GetComponent(typeof(CarWheelColScript));
      carScript = (VehicleParent)car.GetComponent(typeof(VehicleParent));
      tireMarkQuality = ControlScript.tireMarkQuality;
      width = wheelScript.width;
      poppedRadius = wheelScript.poppedRadius;
      if (spark)
      {
         spark.transform.parent.parent = null;
         sparkScr = (SparkScript)spark.transform.parent.GetComponent(typeof(SparkScript));
         sparkScr.target = transform;
      }

      // Without a screech source doesSkid is turned off, so FixedUpdate never treats the wheel as
      // skidding.
      if (screech)
         screechClip = screech.clip;
      else
         doesSkid = false;
      // Vehicles with fewer than three wheels get type 0, so Update never rewrites their camber.
      if (carScript.wheels.Length < 3)
         suspensionType = 0;
   }

   /// <summary>
   /// Runs the per-step wheel spin, the slip estimate and the skid-mark mesh. The slip value
   /// decides whether a mark is opened, extended or closed.
   /// </summary>
   public virtual void FixedUpdate()
   {
      fixedDelta = ControlScript.fixedDelta;
      skidding = false;
      // The clamp at zero lets the exact == 0f test below succeed.
      skidTimer = Mathf.Max(0f, skidTimer - fixedDelta);
      if (!wheelCol.isGrounded)
         airTime += fixedDelta;
      else
         airTime = 0f;
      WheelHit wheelHit = default;
      wheelCol.GetGroundHit(out wheelHit);
      forwardSkid = 0f;
      // The ebrake part reduces to "not an ebrake wheel with the button held". Example: rpm 415
      // with fixedDelta 1 gives -415/20.75 × (1 × (5 − 4)) = -20.
      if (!(Mathf.Abs(wheelCol.rpm) <= 1f) && (!wheelScript.ebrake || (!carScript.ebrakeButton && wheelScript.ebrake)))
      {
         wheelLerp = -wheelCol.rpm / 20.75f * (fixedDelta * (5f - fixedDelta * 4f));
         wheelLerpAmount = 0.5f;
         forwardSkid = 0f;
      }
      else
      {
         wheelLerp = 0f;
         wheelLerpAmount = 0.5f;
      }

      // An airborne driven wheel uses accelConstant when its magnitude is larger. With a manual
      // gearbox the sign of the gear is applied, so reverse spins it backward.
      if (wheelScript.driven && !wheelCol.isGrounded && (!wheelScript.ebrake || (!carScript.ebrakeButton && wheelScript.ebrake)))
      {
         wheelLerp = (!(Mathf.Abs(carScript.accelConstant) <= Mathf.Abs(wheelLerp))) ? (carScript.accelConstant * (carScript.autoShift ? 1f : Mathf.Sign(carScript.gear))) : wheelLerp;
         wheelLerpAmount = 0.5f;
      }

      if (carScript.ebrakeButton && wheelScript.ebrake && !(Mathf.Abs(carScript.forwardSpeed) <= 0.01f))
      {
         forwardSkid = Mathf.Clamp(Mathf.Abs(carScript.forwardSpeed), 0f, 10f);
      }

      // A wheel in water, airborne and unpowered, spins down toward zero at the slow rate 0.01.
      if (carScript.inWater && !wheelCol.isGrounded && ((carScript.accelInput == 0f || !carScript.ignition) && wheelScript.driven || !wheelScript.driven) && (!wheelScript.ebrake || (!carScript.ebrakeButton && wheelScript.ebrake)))
      {
         wheelLerp = 0f;
         wheelLerpAmount = 0.01f;
      }

      // At the rate 0.5 × fixedDelta with fixedDelta 1, wheelRot closes half the gap to wheelLerp
      // each step.
      wheelRot = Mathf.Lerp(wheelRot, wheelLerp, wheelLerpAmount * fixedDelta);
      transform.Rotate(0f, 0f, wheelRot * fixedDelta);
      // Steering is only applied once spawnTime passes 50. The sign of steerDelta depends on
      // wheelScript.invert.
      if (!(carScript.spawnTime <= 50f))
      {
         transform.localEulerAngles = transform.localEulerAngles with { y = wheelCol.steerAngle - steerDelta * (wheelScript.invert ? 1f : (-1f)) };
      }

      // Braking adds skid when brakeTorque exceeds 70 × brake on a vehicle with at least three
      // wheels moving faster than 0.5. Example: torque 60 gives forwardSkid 6, capped at 10.
      if (!(wheelCol.brakeTorque <= 70f * carScript.brake) && carScript.wheels.Length >= 3)
      {
         if (!(car.rigidbody.velocity.magnitude <= 0.5f))
         {
            forwardSkid = Mathf.Min(wheelCol.brakeTorque * 0.1f, 10f);
         }
      }

      // Drive slip from the vehicle overrides any earlier forwardSkid.
      if (!(carScript.slip <= 0f) && wheelScript.driven)
      {
         forwardSkid = carScript.slip;
      }

      if (Mathf.Abs(wheelHit.sidewaysSlip) > 1f || !(forwardSkid <= 0f))
      {
         // Each source is weighted 0.05 when it is the only one and 0.025 when the other is
         // non-zero. Example: sidewaysSlip 4 with no forwardSkid gives a target of 0.2. A
         // sidewaysSlip of 0.4 rounds to 0, so forwardSkid keeps the full 0.05 weight.
         slip = Mathf.Lerp(slip, Mathf.Clamp(Mathf.Abs(wheelHit.sidewaysSlip), 0f, 10f) * (0.05f - 0.025f * Mathf.Abs(System.Math.Sign(forwardSkid))) + forwardSkid * (0.05f - 0.025f * Mathf.Abs(System.Math.Sign(Mathf.RoundToInt(wheelHit.sidewaysSlip)))), 0.1f * fixedDelta);
      }
      else
         slip = Mathf.Lerp(slip, 0f, 0.1f * fixedDelta);
      if (!(slip <= 0.01f))
         skidding = true;
      // An airborne wheel, or one with doesSkid off, cannot skid, and its screech source is
      // disabled.
      if (!wheelCol.isGrounded || !doesSkid)
      {
         skidding = false;
         if (screech)
            screech.enabled = false;
      }
      else
         screech.enabled = true;
      // A new sample is only taken once the timer has run out.
      if (skidding && skidTimer == 0f)
      {
         dirDot = Mathf.Max(popped ? 0.3f : 0.7f, Mathf.Abs(Vector3.Dot(car.rigidbody.velocity.normalized, wheelCol.transform.forward)));
         normDir = carScript.norm.transform.TransformDirection(new Vector3(carScript.sideSpeed, 0f, carScript.forwardSpeed));
         // Starting the loop at a random time stops the wheels from playing the screech in step.
         if (!screech.isPlaying)
         {
            screech.Play();
            screech.time = UnityEngine.Random.Range(0f, screech.clip.length);
         }
         // Clamping slip to 0.5 keeps the volume target at or below 1 and the pitch target at or
         // below 1.5.
         slip = Mathf.Clamp(slip, 0f, 0.5f);
         screech.enabled = true;
         screech.volume = Mathf.Lerp(screech.volume, slip * 2f, Mathf.Max(0.1f, slip) * fixedDelta) * Mathf.Max(0.3f, carScript.volumeFactor * 0.9f);
         targetPitch = Mathf.Lerp(targetPitch, 0.5f + slip * 2f, 0.1f * fixedDelta);
         screech.pitch = targetPitch * Time.timeScale;
         // Opens a new mark just under the wheel, parented to the collider it touches so the mark
         // moves with that object.
         if (!curMark)
         {
            curTireObj = wheelHit.collider.transform;
            curMark = (Transform)UnityEngine.Object.Instantiate(ControlScript.tireMark, wheelCol.transform.position + wheelCol.transform.up * -wheelCol.radius, Quaternion.identity);
            curMark.parent = curTireObj;
            // The popped state picks the rim material, clip and width. The clip is compared again
            // on later samples, so popping or fixing the tire mid-skid ends the mark.
            if (popped)
            {
               curMark.renderer.material = ((TireMarkScript)curMark.GetComponent(typeof(TireMarkScript))).rimMaterial;
               screech.clip = rimScrape;
               width = wheelScript.rimWidth;
            }
            else
            {
               ((TireMarkScript)curMark.GetComponent(typeof(TireMarkScript))).isSmooth = isSmooth;
               screech.clip = screechClip;
               width = wheelScript.width;
            }
            ((MeshFilter)curMark.GetComponent(typeof(MeshFilter))).mesh = new Mesh();
            tireMesh = ((MeshFilter)curMark.GetComponent(typeof(MeshFilter))).mesh;
            tireVerts = new Array();
            tireuv = new Array();
            tireCol = new Array();
            // sideDir is the sideways direction across the travel direction, in the mark's local
            // space; the two edge vertices are offset along it by width.
            sideDir = curMark.InverseTransformDirection(Quaternion.AngleAxis(90f, wheelHit.normal) * normDir.normalized).normalized;
            // Each sample adds two edge vertices, lifted 0.02 along the surface normal and shifted
            // by a small otherVelocity term.
            tireVerts.Add(carScript.otherVelocity * 0.01f * fixedDelta + curMark.InverseTransformPoint(wheelHit.point + wheelHit.normal * 0.02f) + sideDir * width * dirDot);
            tireVerts.Add(carScript.otherVelocity * 0.01f * fixedDelta + curMark.InverseTransformPoint(wheelHit.point + wheelHit.normal * 0.02f) + sideDir * -width * dirDot);
            tireuv.Add(new Vector2(0f, 0f));
            tireuv.Add(new Vector2(1f, 1f));
            // Alpha holds the current slip, so harder slides draw darker marks.
            tireCol.Add(new Color(255f, 255f, 255f, slip));
            tireCol.Add(new Color(255f, 255f, 255f, slip));
            curuv = true;
         }
         else
         {
            // Extends the open mark with one more vertex pair and segment.
            sideDir = curMark.InverseTransformDirection(Quaternion.AngleAxis(90f, wheelHit.normal) * normDir.normalized).normalized;
            if ((popped && screech.clip != rimScrape) || (!popped && screech.clip == rimScrape))
               skidding = false;
            // The mark is also closed when the contact collider changes or the vertex pairs pass
            // the size limit.
            if (curTireObj != wheelHit.collider.transform || !(tireVerts.length * 0.5f <= Mathf.Max(ControlScript.tireMarkLength, 30) * 10))
               skidding = false;
            tireVerts = new Array(tireMesh.vertices);
            tireTris = new Array(tireMesh.triangles);
            tireuv = new Array(tireMesh.uv);
            tireVerts = tireMesh.vertices;
            tireTris = tireMesh.triangles;
            tireuv = tireMesh.uv;
            tireCol = tireMesh.colors;
            tireVerts.Add(carScript.otherVelocity * 0.01f * fixedDelta + curMark.InverseTransformPoint(wheelHit.point + wheelHit.normal * 0.02f) + sideDir * width * dirDot);
            tireVerts.Add(carScript.otherVelocity * 0.01f * fixedDelta + curMark.InverseTransformPoint(wheelHit.point + wheelHit.normal * 0.02f) + sideDir * -width * dirDot);
            // With n vertices after the append, triangles (n-2, n-4, n-3) and (n-2, n-3, n-1) join
            // the previous pair to the new one. For n = 4 this gives (2,0,1) and (2,1,3).
            tireTris.Add(tireVerts.length - 2);
            tireTris.Add(tireVerts.length - 4);
            tireTris.Add(tireVerts.length - 3);
            tireTris.Add(tireVerts.length - 2);
            tireTris.Add(tireVerts.length - 3);
            tireTris.Add(tireVerts.length - 1);
            if (!curuv)
            {
               tireuv.Add(new Vector2(0f, 0f));
               tireuv.Add(new Vector2(1f, 1f));
               curuv = true;
            }
            else
            {
               tireuv.Add(new Vector2(0f, 1f));
               tireuv.Add(new Vector2(1f, 0f));
               curuv = false;
            }
            tireCol.Add(new Color(255f, 255f, 255f, slip));
            tireCol.Add(new Color(255f, 255f, 255f, slip));
            // Fading starts once the vertex pairs exceed max(tireMarkLength, 30) − 10, for example
            // after 20 pairs when the length is 30.
            if (!(tireVerts.length * 0.5f <= Mathf.Max(ControlScript.tireMarkLength, 30) - 10))
               fading = true;
            // Caps the alpha of 22 colours from alphaLength on, rising from 0 to 0.45 in pairs, so
            // the oldest end of the strip tapers. Min keeps any alpha that is already lower.
            if (fading)
            {
               Color color = (Color)tireCol[alphaLength];
               tireCol[alphaLength] = new Color(255f, 255f, 255f, Mathf.Min(0f, color.a));
               color = (Color)tireCol[alphaLength + 1];
               tireCol[alphaLength + 1] = new Color(255f, 255f, 255f, Mathf.Min(0f, color.a));
               color = (Color)tireCol[alphaLength + 2];
               tireCol[alphaLength + 2] = new Color(255f, 255f, 255f, Mathf.Min(0.01f, color.a));
               color = (Color)tireCol[alphaLength + 3];
               tireCol[alphaLength + 3] = new Color(255f, 255f, 255f, Mathf.Min(0.01f, color.a));
               color = (Color)tireCol[alphaLength + 4];
               tireCol[alphaLength + 4] = new Color(255f, 255f, 255f, Mathf.Min(0.05f, color.a));
               color = (Color)tireCol[alphaLength + 5];
               tireCol[alphaLength + 5] = new Color(255f, 255f, 255f, Mathf.Min(0.05f, color.a));
               color = (Color)tireCol[alphaLength + 6];
               tireCol[alphaLength + 6] = new Color(255f, 255f, 255f, Mathf.Min(0.1f, color.a));
               color = (Color)tireCol[alphaLength + 7];
               tireCol[alphaLength + 7] = new Color(255f, 255f, 255f, Mathf.Min(0.1f, color.a));
               color = (Color)tireCol[alphaLength + 8];
               tireCol[alphaLength + 8] = new Color(255f, 255f, 255f, Mathf.Min(0.15f, color.a));
               color = (Color)tireCol[alphaLength + 9];
               tireCol[alphaLength + 9] = new Color(255f, 255f, 255f, Mathf.Min(0.15f, color.a));
               color = (Color)tireCol[alphaLength + 10];
               tireCol[alphaLength + 10] = new Color(255f, 255f, 255f, Mathf.Min(0.2f, color.a));
               color = (Color)tireCol[alphaLength + 11];
               tireCol[alphaLength + 11] = new Color(255f, 255f, 255f, Mathf.Min(0.2f, color.a));
               color = (Color)tireCol[alphaLength + 12];
               tireCol[alphaLength + 12] = new Color(255f, 255f, 255f, Mathf.Min(0.25f, color.a));
               color = (Color)tireCol[alphaLength + 13];
               tireCol[alphaLength + 13] = new Color(255f, 255f, 255f, Mathf.Min(0.25f, color.a));
               color = (Color)tireCol[alphaLength + 14];
               tireCol[alphaLength + 14] = new Color(255f, 255f, 255f, Mathf.Min(0.3f, color.a));
               color = (Color)tireCol[alphaLength + 15];
               tireCol[alphaLength + 15] = new Color(255f, 255f, 255f, Mathf.Min(0.3f, color.a));
               color = (Color)tireCol[alphaLength + 16];
               tireCol[alphaLength + 16] = new Color(255f, 255f, 255f, Mathf.Min(0.35f, color.a));
               color = (Color)tireCol[alphaLength + 17];
               tireCol[alphaLength + 17] = new Color(255f, 255f, 255f, Mathf.Min(0.35f, color.a));
               color = (Color)tireCol[alphaLength + 18];
               tireCol[alphaLength + 18] = new Color(255f, 255f, 255f, Mathf.Min(0.4f, color.a));
               color = (Color)tireCol[alphaLength + 19];
               tireCol[alphaLength + 19] = new Color(255f, 255f, 255f, Mathf.Min(0.4f, color.a));
               color = (Color)tireCol[alphaLength + 20];
               tireCol[alphaLength + 20] = new Color(255f, 255f, 255f, Mathf.Min(0.45f, color.a));
               color = (Color)tireCol[alphaLength + 21];
               tireCol[alphaLength + 21] = new Color(255f, 255f, 255f, Mathf.Min(0.45f, color.a));
            }
            // Beyond the limit the oldest segment's six indices are dropped while its vertices
            // stay. alphaLength moves forward so the fade follows the trimmed tail.
            if (!(tireVerts.length * 0.5f <= Mathf.Max(ControlScript.tireMarkLength, 30)))
            {
               tireTris.Shift();
               tireTris.Shift();
               tireTris.Shift();
               tireTris.Shift();
               tireTris.Shift();
               tireTris.Shift();
               alphaLength += 2;
            }
         }
         // Writes the arrays back to the mesh and restarts the sample timer.
         if (tireVerts.length > 0)
         {
            tireMesh.vertices = (Vector3[])tireVerts.ToBuiltin(typeof(Vector3));
            tireMesh.triangles = (int[])tireTris.ToBuiltin(typeof(int));
            tireMesh.uv = (Vector2[])tireuv.ToBuiltin(typeof(Vector2));
            tireMesh.colors = (Color[])tireCol.ToBuiltin(typeof(Color));
            tireMesh.RecalculateNormals();
            skidTimer = ControlScript.tireMarkQuality;
         }
      }

      // Between samples the newest pair is moved to the current contact point, so the head of the
      // mark follows the wheel smoothly.
      if (skidding && !(skidTimer <= 0f) && tireVerts.length > 2 && wheelCol.isGrounded && curMark)
      {
         tireMesh = ((MeshFilter)curMark.GetComponent(typeof(MeshFilter))).mesh;
         tireVerts[tireVerts.length - 2] = carScript.otherVelocity * 0.01f * fixedDelta + curMark.InverseTransformPoint(wheelHit.point + normDir * 0.02f * fixedDelta + wheelHit.normal * 0.02f) + sideDir * width * dirDot;
         tireVerts[tireVerts.length - 1] = carScript.otherVelocity * 0.01f * fixedDelta + curMark.InverseTransformPoint(wheelHit.point + normDir * 0.02f * fixedDelta + wheelHit.normal * 0.02f) + sideDir * -width * dirDot;
         tireMesh.vertices = (Vector3[])tireVerts.ToBuiltin(typeof(Vector3));
         tireMesh.RecalculateNormals();
         tireMesh.RecalculateBounds();
      }

      // Closes the mark: TireMarkScript.done is set, the per-mark state is reset and the screech
      // is stopped.
      if (!skidding && curMark)
      {
         ((TireMarkScript)curMark.GetComponent(typeof(TireMarkScript))).done = true;
         curMark = null;
         curTireObj = null;
         tireMesh = null;
         tireVerts.Clear();
         tireTris.Clear();
         tireuv.Clear();
         tireCol.Clear();
         skidTimer = 0f;
         curuv = false;
         alphaLength = 0;
         fading = false;
         screech.volume = 0f;
         screech.enabled = false;
         screech.pitch = Time.timeScale;
         targetPitch = Time.timeScale;
         screech.Stop();
      }
      // Clears leftover arrays when no mark is open, so the next mark starts empty.
      if (!skidding && !curMark && tireVerts.length > 0)
      {
         curTireObj = null;
         tireVerts.Clear();
         tireTris.Clear();
         tireuv.Clear();
         tireCol.Clear();
         skidTimer = 0f;
         curuv = false;
         alphaLength = 0;
         fading = false;
         screech.volume = 0f;
         screech.enabled = false;
         screech.pitch = Time.timeScale;
         targetPitch = Time.timeScale;
         screech.Stop();
      }
   }

   /// <summary>
   /// Seats the wheel on the ground along its suspension each frame and drives the linked visuals.
   /// </summary>
   public virtual void Update()
   {
      delta = ControlScript.delta;
      RaycastHit hitInfo = default;
      Ray ray = default;
      ray.origin = wheelCol.transform.position;
      ray.direction = (-wheelCol.transform.up);
      WheelHit wheelHit = default;
      // Camber from wheelScript is applied every frame, including values written by the switch
      // below.
      transform.localEulerAngles = transform.localEulerAngles with { x = wheelScript.camber };
      if (wheelCol.GetGroundHit(out wheelHit))
      {
         // Touching a collider tagged Spikes pops the tire.
         if (wheelHit.collider.transform.tag == "Spikes" && !popped && tire)
            PopTire();
         // Casts from the collider centre straight down against only the collider that was hit,
         // over the suspension travel plus the radius.
         if (wheelHit.collider.Raycast(ray, out hitInfo, wheelCol.suspensionDistance + wheelCol.radius))
         {
            // Example: distance 0.5 and radius 0.3 give y = −0.2. With a suspensionDistance of
            // 0.4, compression is 0.5.
            transform.localPosition = transform.localPosition with { y = Mathf.Min(0f, -(hitInfo.distance - wheelCol.radius)) };
            compression = Mathf.Clamp01((hitInfo.distance - wheelCol.radius) / wheelCol.suspensionDistance);
            if (spring)
            {
               transform.localPosition = transform.localPosition with { z = (1f - compression) * 0.1f };
            }
         }
         else
         {
            // When the ray misses, compression eases toward full extension.
            compression = Mathf.Lerp(compression, 1f, 0.05f * delta);
            transform.localPosition = transform.localPosition with { z = 0f };
         }
         if (spark)
         {
            // Sparks only fly from a popped, skidding wheel that is moving. Lifetime follows the
            // screech volume, and the emission rate never drops below 30.
            if (popped && skidding && (Mathf.Abs(carScript.forwardSpeed) > 0f || !(Mathf.Abs(carScript.sideSpeed) <= 0f)))
            {
               sparkPos = wheelHit.point;
               sparkRot = Quaternion.LookRotation(carScript.otherVelocity.normalized + carScript.norm.TransformDirection(new Vector3(carScript.sideSpeed, 0f, carScript.forwardSpeed)).normalized, wheelCol.transform.up);
               spark.startLifetime = screech.volume * Mathf.Min(2f, Mathf.Abs(carScript.forwardSpeed * 0.1f));
               spark.emissionRate = Mathf.Max(30f, 200f * screech.volume * Mathf.Min(1f, Mathf.Abs(carScript.forwardSpeed * 0.1f)));
               if (!spark.isPlaying)
                  spark.Play();
            }
            else if (!spark.isStopped)
            {
               spark.Stop();
               spark.Clear();
            }
         }
      }
      else
      {
         // An airborne wheel drops smoothly toward −suspensionDistance.
         transform.localPosition = transform.localPosition with { y = Mathf.Lerp(transform.localPosition.y, -wheelCol.suspensionDistance, 0.05f * delta) };
         if (spark && !spark.isStopped)
            spark.Stop();
         compression = Mathf.Lerp(compression, 1f, 0.05f * delta);
      }
      if (spring)
      {
         // The spring's height runs from 0.15 at compression 0 to −0.05 at 1, and the swing arm's
         // angle runs from 18 to −4 degrees.
         spring.localPosition = spring.localPosition with { y = 0.15f + compression * -0.2f };
         spring.localEulerAngles = spring.localEulerAngles with { y = carScript.steer };
      }
      if (swingSpring)
      {
         swingSpring.localEulerAngles = swingSpring.localEulerAngles with { x = compression * -22f + 18f };
      }
      switch (suspensionType)
      {
         case 1:
            {
               // Example: camberFactor 0, suspensionDistance 0.4 and y −0.2 give 0.6 × 40 − 20 = 4
               // degrees.
               wheelScript.camber = (wheelCol.suspensionDistance - transform.localPosition.y) * (40f + camberFactor) - (20f + camberFactor);
               break;
            }
         case 2:
            // With the same numbers: 0.6 × −30 + 15 = −3 degrees.
            wheelScript.camber = (wheelCol.suspensionDistance - transform.localPosition.y) * -30f + 15f;
            break;
      }
      // The helper colliders follow the wheel's height, and vertCol is shifted by half its height
      // along the camber tilt.
      if (wheelScript.wideCol && wheelScript.vertCol)
      {
         wheelScript.wideCol.transform.localPosition = wheelScript.wideCol.transform.localPosition with { y = transform.localPosition.y };
         wheelScript.vertCol.transform.localPosition = wheelScript.vertCol.transform.localPosition with { x = transform.localPosition.x - Mathf.Sin(wheelScript.camber * Mathf.Deg2Rad) * (wheelScript.vertCol.height * 0.5f) };
         wheelScript.vertCol.transform.localPosition = wheelScript.vertCol.transform.localPosition with { y = transform.localPosition.y + Mathf.Cos(wheelScript.camber * Mathf.Deg2Rad) * (wheelScript.vertCol.height * 0.5f) };
      }
      // Landing sound: volume is 0.7 × clamp01(velMag × 0.1) and pitch is 0.6 + volume × 0.4, so
      // it reaches at most 0.88 before volumeFactor scales the volume.
      if (wheelCol.isGrounded && !wasGrounded && hitSnd && !(airTime <= 50f))
      {
         if (popped)
            hitSnd.clip = rimSnd;
         else
            hitSnd.clip = tireSnd[UnityEngine.Random.Range(0, tireSnd.Length)];
         hitSnd.Play();
         hitSnd.volume = Mathf.Clamp01(carScript.velMag * 0.1f) * 0.7f;
         hitSnd.pitch = (0.6f + hitSnd.volume * 0.4f) * Time.timeScale;
         hitSnd.volume *= carScript.volumeFactor;
      }
      wasGrounded = wheelCol.isGrounded;
   }

   /// <summary>
   /// Only acts when a tire model and a pop sound are both assigned. It shrinks the radius, drops
   /// both grips to 0.4, gives the helper colliders their popped sizes and re-runs
   /// WheelEnhance.Start before setting bounciness to 0.
   /// </summary>
   public virtual void PopTire()
   {
      if (!popped && tire && popSound)
      {
         popped = true;
         wheelCol.radius = poppedRadius;
         wheelScript.grip = 0.4f;
         wheelScript.sideGrip = 0.4f;
         if (wheelScript.wideCol && wheelScript.vertCol)
         {
            wheelScript.wideCol.height = ((WheelEnhance)wheelScript.wideCol.GetComponent(typeof(WheelEnhance))).poppedHeight;
            wheelScript.vertCol.height = ((WheelEnhance)wheelScript.vertCol.GetComponent(typeof(WheelEnhance))).poppedHeight;
            wheelScript.wideCol.radius = ((WheelEnhance)wheelScript.wideCol.GetComponent(typeof(WheelEnhance))).poppedRadius;
            wheelScript.vertCol.radius = ((WheelEnhance)wheelScript.vertCol.GetComponent(typeof(WheelEnhance))).poppedRadius;
            wheelScript.vertCol.transform.localPosition = wheelScript.vertCol.transform.localPosition with { y = poppedRadius * 0.5f };
            ((WheelEnhance)wheelScript.wideCol.GetComponent(typeof(WheelEnhance))).Start();
            ((WheelEnhance)wheelScript.vertCol.GetComponent(typeof(WheelEnhance))).Start();
            ((WheelEnhance)wheelScript.wideCol.GetComponent(typeof(WheelEnhance))).mat.bounciness = 0f;
            ((WheelEnhance)wheelScript.vertCol.GetComponent(typeof(WheelEnhance))).mat.bounciness = 0f;
         }
         tire.gameObject.SetActive(false);
         skidding = false;
         popSound.Play();
         popSound.pitch = Time.timeScale;
         popSound.volume = carScript.volumeFactor;
      }
   }

   /// <summary>
   /// Restores the initial radius and grips. The radius must be restored first, because the helper
   /// collider heights below are read from wheelCol.radius.
   /// </summary>
   public virtual void FixTire()
   {
      if (popped && tire)
      {
         popped = false;
         wheelCol.radius = wheelScript.initialRadius;
         wheelScript.grip = wheelScript.initialGrip;
         wheelScript.sideGrip = wheelScript.initialSideGrip;
         if (wheelScript.wideCol && wheelScript.vertCol)
         {
            wheelScript.wideCol.radius = wheelScript.width;
            wheelScript.vertCol.radius = wheelScript.width;
            wheelScript.wideCol.height = wheelCol.radius * 2f;
            wheelScript.vertCol.height = wheelCol.radius;
            wheelScript.vertCol.transform.localPosition = wheelScript.vertCol.transform.localPosition with { y = wheelCol.radius * 0.5f };
            ((WheelEnhance)wheelScript.wideCol.GetComponent(typeof(WheelEnhance))).Start();
            ((WheelEnhance)wheelScript.vertCol.GetComponent(typeof(WheelEnhance))).Start();
            ((WheelEnhance)wheelScript.wideCol.GetComponent(typeof(WheelEnhance))).mat.bounciness = 0.5f;
            ((WheelEnhance)wheelScript.vertCol.GetComponent(typeof(WheelEnhance))).mat.bounciness = 0.5f;
         }
         tire.gameObject.SetActive(true);
         skidding = false;
      }
   }

   /// <summary>
   /// Records the yaw difference between the parent and this wheel, which FixedUpdate uses when it
   /// applies steering.
   /// </summary>
   public virtual void Main()
   {
      steerDelta = transform.parent.localEulerAngles.y - transform.localEulerAngles.y;
   }
}
