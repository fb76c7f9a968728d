/*
 * Animates one visual wheel from its WheelCollider: it spins, steers and places the wheel mesh at
 * suspension height, draws skid-mark meshes, and plays screech, spark, landing and pop effects.
 * Start caches the collider's CarWheelColScript and the car's VehicleParent, and FixedUpdate and
 * Update read both on every call afterward. FixedUpdate works out a target spin rate and a
 * smoothed slip amount. While slip stays high it grows a strip mesh on a tire-mark instance
 * attached to the surface that was hit, and it hands that mark off when skidding ends. Update
 * handles suspension height, camber, the helper colliders and landing sounds, while PopTire and
 * FixTire switch the rim/tire state that both loops read.
 */
using UnityEngine;

[System.Serializable]
public class BKP_CarWheelScript : MonoBehaviour 
{
    private float delta;
    private float fixedDelta;
    public WheelCollider wheelCol;
    /// <summary>
    /// Set by Main to the parent's local yaw minus this transform's local yaw; FixedUpdate takes it
    /// away from the collider's steer angle, with the sign flipped by wheelScript.invert.
    /// </summary>
    private float steerDelta;
    public Transform car;
    private bool skidding;
    public bool doesSkid = true;
    /// <summary>
    /// Transform of the mark currently being extended; null means no mark is in progress, and the
    /// next skidding step with skidTimer at zero creates one.
    /// </summary>
    private Transform curMark;
    private Mesh tireMesh;
    /// <summary>
    /// Working lists that mirror curMark's mesh: two vertices per segment, one triangle-index list,
    /// and uv and color lists with one entry per vertex.
    /// </summary>
    private UnityScript.Lang.Array tireVerts = new UnityScript.Lang.Array();
    private UnityScript.Lang.Array tireTris = new UnityScript.Lang.Array();
    private UnityScript.Lang.Array tireuv = new UnityScript.Lang.Array();
    private UnityScript.Lang.Array tireCol = new UnityScript.Lang.Array();
    /// <summary>
    /// Counts down by fixedDelta on each physics step and is reset to ControlScript.tireMarkQuality
    /// after each mesh write, so a new segment is added only when it reaches zero; between segments
    /// the newest vertex pair is only moved.
    /// </summary>
    private float skidTimer;
    private Transform curTireObj;
    /// <summary>
    /// Toggles which uv pair the next segment gets, so the texture coordinates alternate from one
    /// segment to the next.
    /// </summary>
    private bool curuv;
    /// <summary>
    /// Index of the first color entry in the fade window; it moves forward two entries each time
    /// the oldest segment's triangles are dropped.
    /// </summary>
    private int alphaLength;
    private bool fading;
    /// <summary>
    /// Smoothed skid strength; anything above 0.01 counts as skidding, and it is clamped to 0..0.5
    /// while a mark is being drawn.
    /// </summary>
    private float slip;
    /// <summary>
    /// Longitudinal skid amount, reset to zero on each step; the wheelspin, handbrake, hard-brake
    /// and carScript.slip checks run in that order, so a later one that applies replaces an earlier
    /// value.
    /// </summary>
    private float forwardSkid;
    public AudioSource screech;
    private AudioClip screechClip;
    private float targetPitch = 1;
    private float width;
    /// <summary>
    /// Current spin rate: each step it eases toward wheelLerp at wheelLerpAmount * fixedDelta, and
    /// the wheel turns about local z by wheelRot * fixedDelta.
    /// </summary>
    private float wheelRot;
    private float wheelLerp;
    private float wheelLerpAmount;
    private CarWheelColScript wheelScript;
    [System.NonSerialized]
    public VehicleParent carScript;
    private int tireMarkQuality;
    /// <summary>
    /// 1 and 2 choose a camber formula in Update, and any other value leaves camber alone; Start
    /// forces 0 on vehicles with fewer than three wheels.
    /// </summary>
    public int suspensionType;
    public float camberFactor;
    public bool isSmooth;
    
    /// <summary>
    /// True from PopTire until FixTire; it switches the mark material, screech clip, mark width,
    /// landing clip and spark emission.
    /// </summary>
    public bool popped;
    private float poppedRadius;
    public Transform tire;
    
    /// <summary>
    /// Alignment of the car's velocity with the wheel's forward axis, floored at 0.7 (0.3 on a
    /// rim); it scales the mark width.
    /// </summary>
    private float dirDot = 1;
    /// <summary>
    /// World-space travel direction built from the car's side and forward speeds; sideDir is that
    /// direction turned 90 degrees about the hit normal and expressed in the mark's local space.
    /// </summary>
    private Vector3 normDir;
    private Vector3 sideDir;
    public ParticleSystem spark;
    private SparkScript sparkScr;
    [System.NonSerialized]
    public Vector3 sparkPos;
    [System.NonSerialized]
    public Quaternion sparkRot;
    public AudioSource popSound;
    public AudioSource hitSnd;
    public AudioClip[] tireSnd;
    public AudioClip rimSnd;
    public AudioClip rimScrape;
    
    private bool wasGrounded;
    /// <summary>
    /// Accumulates fixedDelta while the collider is off the ground; Update plays a landing sound
    /// only once it exceeds 50.
    /// </summary>
    private float airTime;
    /// <summary>
    /// Suspension extension ratio from 0 (wheel at top) to 1 (fully drooped), set in Update and
    /// used to place the spring parts.
    /// </summary>
    private float compression;
    
    public Transform spring;
    public Transform swingSpring;
    /// <summary>
    /// Caches wheelScript and carScript, and every other method dereferences both, so the collider
    /// and car must carry those components. Width and popped radius are copied once here; a later
    /// change on wheelScript reaches width only when a new mark starts.
    /// </summary>
    public virtual void Start (){
        wheelScript = (CarWheelColScript) wheelCol.GetComponent(typeof(CarWheelColScript));
        carScript = (VehicleParent) car.GetComponent(typeof(VehicleParent));
        tireMarkQuality = ControlScript.tireMarkQuality;
        width = wheelScript.width;
        poppedRadius = wheelScript.poppedRadius;
        if(spark){
            // Detaches the spark's parent object from the wheel hierarchy so it no longer moves or
            // rotates with the spinning wheel, then points its SparkScript at this wheel.
            spark.transform.parent.parent = null;
            sparkScr =  (SparkScript) spark.transform.parent.GetComponent(typeof(SparkScript));
            sparkScr.target = transform;
        }
        // With no screech source, doesSkid is cleared, so FixedUpdate never sets skidding and
        // never draws marks for this wheel.
        if(screech)
            screechClip = screech.clip;
        else 
            doesSkid = false;
        // Two-wheeled vehicles get no suspension-driven camber.
        if(carScript.wheels.Length < 3)
            suspensionType = 0;
    }
    
    /// <summary>
    /// Runs once per physics step in a fixed order: pick a target spin, apply spin and steer, work
    /// out slip, then add, move or finish the skid-mark mesh and drive the screech sound. The later
    /// stages rely on skidding, slip and forwardSkid as set earlier in the same call.
    /// </summary>
    public virtual void FixedUpdate (){
        fixedDelta = ControlScript.fixedDelta;
        skidding = false;
        // Floored at zero so the exact equality test that gates new segments can match.
        skidTimer = Mathf.Max(0, skidTimer - fixedDelta);
        if(!wheelCol.isGrounded)
            airTime += fixedDelta;
        else 
            airTime = 0;
        WheelHit hit = new WheelHit();
        wheelCol.GetGroundHit(out hit);
        forwardSkid = 0;
        // Spin follows the wheel only above 1 rpm and when it isn't held by the handbrake, meaning
        // it is not an ebrake wheel or the ebrake button is up.
        if(Mathf.Abs(wheelCol.rpm) > 1 && (!wheelScript.ebrake || (!carScript.ebrakeButton && wheelScript.ebrake)))
        {
            // First case: the rpm magnitude exceeds the motor torque magnitude, so the wheel
            // follows its rpm. For example, rpm 415 at fixedDelta 1 gives a step factor of 1 * (5
            // - 4) = 1 and a target of -20.
            if(Mathf.Abs(wheelCol.rpm) > Mathf.Abs(wheelCol.motorTorque))
            {
                wheelLerp = (-wheelCol.rpm / 20.75f) * (fixedDelta * (5 - fixedDelta * 4));
                wheelLerpAmount = 0.5f;
                forwardSkid = 0;
            }
            else if(Mathf.Abs(carScript.sideSpeed) < Mathf.Abs(carScript.forwardSpeed) * 0.5f && ((carScript.forwardSpeed < 0 && carScript.drive > 0 && wheelScript.driven) || (carScript.forwardSpeed > 0 && carScript.drive > 0 && carScript.gear == -1 && !carScript.autoShift && wheelScript.driven)))
            {
                // In manual, torque is divided by 5 times the gear; the skid grows with throttle
                // above 0.5, so accelConstant 0.8 gives 20 * 0.3 = 6, capped at 10.
                wheelLerp = -(wheelCol.motorTorque / (5 * (!carScript.autoShift ? Mathf.Abs(carScript.gear) : 1))) * Mathf.Abs(carScript.accelConstant * 0.5f) * (fixedDelta * (5 - fixedDelta * 4));
                wheelLerpAmount = 0.1f;
                if(Mathf.Abs(carScript.accelConstant) > 0.5f && wheelScript.driven)
                    forwardSkid = 20 * Mathf.Clamp(Mathf.Abs(carScript.accelConstant) - 0.5f, 0, 0.5f);
            }
            else if(wheelCol.isGrounded)
            {
                // Same shape as the wheelspin case, but with a divisor of 3 and the full
                // accelConstant instead of half.
                wheelLerp = -(wheelCol.motorTorque / (3 * (!carScript.autoShift ? Mathf.Abs(carScript.gear) : 1))) * Mathf.Abs(carScript.accelConstant) * (fixedDelta * (5 - fixedDelta * 4));
                wheelLerpAmount = 0.1f;
                if(Mathf.Abs(carScript.accelConstant) > 0.5f && wheelScript.driven)
                    forwardSkid = 20 * Mathf.Clamp(Mathf.Abs(carScript.accelConstant) - 0.5f, 0, 0.5f);
            }
        }
        else
        {
            // Below 1 rpm, or held by the handbrake, the spin eases back to zero at the faster 0.5
            // rate.
            wheelLerp = 0;
            wheelLerpAmount = 0.5f;
        }
        // An airborne driven wheel takes the throttle, signed by gear in manual, as its target
        // unless the current target is already larger in magnitude.
        if(wheelScript.driven && !wheelCol.isGrounded)
        {
            if(!wheelScript.ebrake || (!carScript.ebrakeButton && wheelScript.ebrake))
            {
                wheelLerp = Mathf.Abs(carScript.accelConstant) <= Mathf.Abs(wheelLerp) ? wheelLerp : carScript.accelConstant * (!carScript.autoShift ? Mathf.Sign(carScript.gear) : 1);
                wheelLerpAmount = 0.5f;
            }
        }
        // A handbraked ebrake wheel that is still moving skids by its forward speed, capped at 10.
        if(carScript.ebrakeButton && wheelScript.ebrake && Mathf.Abs(carScript.forwardSpeed) > 0.01f)
            forwardSkid = Mathf.Clamp(Mathf.Abs(carScript.forwardSpeed), 0, 10);
        // An airborne wheel in water that is undriven, or driven with no throttle or ignition,
        // lets its spin decay very slowly toward zero.
        if(carScript.inWater && !wheelCol.isGrounded && (((carScript.accelInput == 0 || !carScript.ignition) && wheelScript.driven) || !wheelScript.driven))
        {
            if(!wheelScript.ebrake || (!carScript.ebrakeButton && wheelScript.ebrake))
            {
                wheelLerp = 0;
                wheelLerpAmount = 0.01f;
            }
        }
        // With wheelLerpAmount 0.5 and fixedDelta 1, wheelRot covers half the remaining gap to the
        // target each step.
        wheelRot = Mathf.Lerp(wheelRot, wheelLerp, wheelLerpAmount * fixedDelta);
        transform.Rotate(0, 0, wheelRot * fixedDelta);
        // Steering is applied to the wheel mesh only once the car's spawnTime passes 50.
        if(carScript.spawnTime > 50)
        {
            Vector3 steerAngles = transform.localEulerAngles;
            steerAngles.y = wheelCol.steerAngle - steerDelta * (!wheelScript.invert ? -1 : 1);
            transform.localEulerAngles = steerAngles;
        }
        // Hard braking on vehicles with three or more wheels that are moving faster than 0.5 skids
        // by a tenth of the brake torque, capped at 10; for example, brakeTorque 60 gives 6.
        if(wheelCol.brakeTorque > 70 * carScript.brake && carScript.wheels.Length >= 3)
            if(!(car.rigidbody.velocity.magnitude <= 0.5f))
                forwardSkid = Mathf.Min(wheelCol.brakeTorque * 0.1f, 10);
        // A positive carScript.slip replaces every earlier forward-skid value on driven wheels.
        if(carScript.slip > 0 && wheelScript.driven)
            forwardSkid = carScript.slip;
        // Sideways slip, clamped to 0..10, is weighted 0.05, or 0.025 when there is also a forward
        // skid, and the forward skid is halved the same way by sideways slip. Sideways 4 alone
        // targets 0.2; sideways 4 with forward 6 targets 0.1 + 0.15 = 0.25.
        if(Mathf.Abs(hit.sidewaysSlip) > 1 || forwardSkid > 0)
            slip = Mathf.Lerp(slip, (Mathf.Clamp(Mathf.Abs(hit.sidewaysSlip), 0, 10) * (0.05f - 0.025f * Mathf.Abs(System.Math.Sign(forwardSkid))) + forwardSkid * (0.05f - 0.025f * Mathf.Abs(System.Math.Sign(Mathf.RoundToInt(hit.sidewaysSlip))))), 0.1f * fixedDelta);
        else 
            slip = Mathf.Lerp(slip, 0, 0.1f * fixedDelta);
        if(slip > 0.01f)
            skidding = true;
        // Airborne wheels, or wheels with skidding turned off, cannot skid, and their screech is
        // disabled.
        if(!wheelCol.isGrounded || !doesSkid)
        {
            skidding = false;
            if(screech)
                screech.enabled = false;
        }
        else
            screech.enabled = true;
        if(skidding && skidTimer == 0)
        {
            // For a pure sideways slide the dot product is 0, so dirDot floors at 0.7 and the mark
            // is drawn at 70% of full width.
            dirDot = Mathf.Max(!popped ? 0.7f : 0.3f, Mathf.Abs(Vector3.Dot(car.rigidbody.velocity.normalized, wheelCol.transform.forward)));
            normDir = carScript.norm.transform.TransformDirection(new Vector3(carScript.sideSpeed, 0, carScript.forwardSpeed));
            // Playback starts at a random point so the clip doesn't always begin from the same
            // spot.
            if(!screech.isPlaying)
            {
                screech.Play();
                screech.time = Random.Range(0f, screech.clip.length);
            }
            slip = Mathf.Clamp(slip, 0, 0.5f);
            screech.enabled = true;
            // Volume eases toward slip * 2, which reaches 1 at the 0.5 clamp, then is scaled by
            // the car's volume factor times 0.9 with a floor of 0.3.
            screech.volume = (Mathf.Lerp(screech.volume, slip * 2, Mathf.Max(0.1f, slip) * fixedDelta)) * Mathf.Max(0.3f, carScript.volumeFactor * 0.9f);
            targetPitch = Mathf.Lerp(targetPitch, 0.5f + slip * 2, 0.1f * fixedDelta);
            screech.pitch = targetPitch * Time.timeScale; 
            // Starting a mark: it is spawned under the wheel's contact point and parented to the
            // transform of the collider that was hit, so it moves with that object.
            if(!curMark)
            {
                curTireObj = hit.collider.transform;
                curMark = (Transform) Object.Instantiate(ControlScript.tireMark, wheelCol.transform.position + wheelCol.transform.up * -wheelCol.radius, Quaternion.identity);
                curMark.parent = curTireObj;
                // Rim and tire marks differ in material, screech clip and half-width.
                if(popped)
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
                tireVerts = new UnityScript.Lang.Array();
                tireuv = new UnityScript.Lang.Array();
                tireCol = new UnityScript.Lang.Array();
                sideDir = curMark.InverseTransformDirection(Quaternion.AngleAxis(90, hit.normal) * normDir.normalized).normalized;
                // Each edge vertex sits 0.02 above the hit point along the surface normal so the
                // mark does not z-fight the ground. It is pushed sideways by width times dirDot
                // along sideDir, the travel direction turned 90 degrees about the normal. dirDot
                // is clamped to at least 0.7, or 0.3 on a rim, so sideways slides draw narrower
                // marks.
                tireVerts.Add(carScript.otherVelocity * 0.01f * fixedDelta + curMark.InverseTransformPoint(hit.point + hit.normal * 0.02f) + sideDir * width * dirDot);
                tireVerts.Add(carScript.otherVelocity * 0.01f * fixedDelta + curMark.InverseTransformPoint(hit.point + hit.normal * 0.02f) + sideDir * -width * dirDot);
                // The first pair uses uv (0,0)/(1,1) and sets curuv, so the next segment gets
                // (0,1)/(1,0); alpha carries the current slip.
                tireuv.Add(new Vector2(0, 0));
                tireuv.Add(new Vector2(1, 1));
                tireCol.Add(new Color(255, 255, 255, slip));
                tireCol.Add(new Color(255, 255, 255, slip));
                curuv = true;
            }
            else
            {
                // Extending an existing mark: the direction is recalculated against the mark's
                // current frame.
                sideDir = curMark.InverseTransformDirection(Quaternion.AngleAxis(90, hit.normal) * normDir.normalized).normalized;
                // A clip that no longer matches the pop state means the tire popped or was fixed
                // since this mark began, so the mark ends rather than mixing rim and tire
                // segments.
                if(popped && screech.clip != rimScrape || !popped && screech.clip == rimScrape)
                    skidding = false;
                // The mark also ends when the wheel moves onto another object, or past ten times
                // max(tireMarkLength, 30) segments.
                if(curTireObj != hit.collider.transform || tireVerts.length * 0.5f > Mathf.Max(ControlScript.tireMarkLength, 30) * 10)
                    skidding = false;
                // The lists are reloaded from the mesh on every step, so the mesh holds the data
                // between calls.
                tireVerts = new UnityScript.Lang.Array(tireMesh.vertices);
                tireTris = new UnityScript.Lang.Array(tireMesh.triangles);
                tireuv = new UnityScript.Lang.Array(tireMesh.uv);
                tireVerts = tireMesh.vertices;
                tireTris = tireMesh.triangles;
                tireuv = tireMesh.uv;
                tireCol = tireMesh.colors;
                tireVerts.Add(carScript.otherVelocity * 0.01f * fixedDelta + curMark.InverseTransformPoint(hit.point + hit.normal * 0.02f) + sideDir * width * dirDot);
                tireVerts.Add(carScript.otherVelocity * 0.01f * fixedDelta + curMark.InverseTransformPoint(hit.point + hit.normal * 0.02f) + sideDir * -width * dirDot);
                // Two triangles join the new pair to the previous one; with four vertices they are
                // (2,0,1) and (2,1,3).
                tireTris.Add(tireVerts.length - 2);
                tireTris.Add(tireVerts.length - 4);
                tireTris.Add(tireVerts.length - 3);
                
                tireTris.Add(tireVerts.length - 2);
                tireTris.Add(tireVerts.length - 3);
                tireTris.Add(tireVerts.length - 1);
                // The uv pair flips on each segment to match the alternation begun at mark
                // creation.
                if(!curuv)
                {
                    tireuv.Add(new Vector2(0, 0));
                    tireuv.Add(new Vector2(1, 1));
                    curuv = true;
                }
                else
                {
                    tireuv.Add(new Vector2(0, 1));
                    tireuv.Add(new Vector2(1, 0));
                    curuv = false;
                }
                tireCol.Add(new Color(255, 255, 255, slip));
                tireCol.Add(new Color(255, 255, 255, slip));
                // Fading starts once the mark passes max(tireMarkLength, 30) - 10 segments; with a
                // length of 20 that is past 20 segments, when at least 42 color entries exist,
                // enough for the 22-entry window.
                if(tireVerts.length * 0.5f > Mathf.Max(ControlScript.tireMarkLength, 30) - 10)
                    fading = true;
                // Caps the alpha of the 11 oldest visible segments with ceilings rising from 0 to
                // 0.45, so the tail ramps in; Min can only lower an alpha, never raise it.
                if(fading)
                {
                    Color col = (Color)tireCol[alphaLength];
                    tireCol[alphaLength] = new Color(255, 255, 255, Mathf.Min(0, col.a));
                    col = (Color)tireCol[alphaLength + 1];
                    tireCol[alphaLength + 1] = new Color(255, 255, 255, Mathf.Min(0, col.a));
                    
                    col = (Color)tireCol[alphaLength + 2];
                    tireCol[alphaLength + 2] = new Color(255, 255, 255, Mathf.Min(0.01f, col.a));
                    col = (Color)tireCol[alphaLength + 3];
                    tireCol[alphaLength + 3] = new Color(255, 255, 255, Mathf.Min(0.01f, col.a));
                    
                    col = (Color)tireCol[alphaLength + 4];
                    tireCol[alphaLength + 4] = new Color(255, 255, 255, Mathf.Min(0.05f, col.a));
                    col = (Color)tireCol[alphaLength + 5];
                    tireCol[alphaLength + 5] = new Color(255, 255, 255, Mathf.Min(0.05f, col.a));
            
                    col = (Color)tireCol[alphaLength + 6];
                    tireCol[alphaLength + 6] = new Color(255, 255, 255, Mathf.Min(0.1f, col.a));
                    col = (Color)tireCol[alphaLength + 7];
                    tireCol[alphaLength + 7] = new Color(255, 255, 255, Mathf.Min(0.1f, col.a));
                    
                    col = (Color)tireCol[alphaLength + 8];
                    tireCol[alphaLength + 8] = new Color(255, 255, 255, Mathf.Min(0.15f, col.a));
                    col = (Color)tireCol[alphaLength + 9];
                    tireCol[alphaLength + 9] = new Color(255, 255, 255, Mathf.Min(0.15f, col.a));
                    
                    col = (Color)tireCol[alphaLength + 10];
                    tireCol[alphaLength + 10] = new Color(255, 255, 255, Mathf.Min(0.2f, col.a));
                    col = (Color)tireCol[alphaLength + 11];
                    tireCol[alphaLength + 11] = new Color(255, 255, 255, Mathf.Min(0.2f, col.a));
                    
                    col = (Color)tireCol[alphaLength + 12];
                    tireCol[alphaLength + 12] = new Color(255, 255, 255, Mathf.Min(0.25f, col.a));
                    col = (Color)tireCol[alphaLength + 13];
                    tireCol[alphaLength + 13] = new Color(255, 255, 255, Mathf.Min(0.25f, col.a));
                    
                    col = (Color)tireCol[alphaLength + 14];
                    tireCol[alphaLength + 14] = new Color(255, 255, 255, Mathf.Min(0.3f, col.a));
                    col = (Color)tireCol[alphaLength + 15];
                    tireCol[alphaLength + 15] = new Color(255, 255, 255, Mathf.Min(0.3f, col.a));
                    
                    col = (Color)tireCol[alphaLength + 16];
                    tireCol[alphaLength + 16] = new Color(255, 255, 255, Mathf.Min(0.35f, col.a));
                    col = (Color)tireCol[alphaLength + 17];
                    tireCol[alphaLength + 17] = new Color(255, 255, 255, Mathf.Min(0.35f, col.a));
                    
                    col = (Color)tireCol[alphaLength + 18];
                    tireCol[alphaLength + 18] = new Color(255, 255, 255, Mathf.Min(0.4f, col.a));
                    col = (Color)tireCol[alphaLength + 19];
                    tireCol[alphaLength + 19] = new Color(255, 255, 255, Mathf.Min(0.4f, col.a));
                    
                    col = (Color)tireCol[alphaLength + 20];
                    tireCol[alphaLength + 20] = new Color(255, 255, 255, Mathf.Min(0.45f, col.a));
                    col = (Color)tireCol[alphaLength + 21];
                    tireCol[alphaLength + 21] = new Color(255, 255, 255, Mathf.Min(0.45f, col.a));
                }
                // Past max(tireMarkLength, 30) segments, the oldest two triangles (six indices)
                // are dropped and the fade window moves up one segment; the vertices stay in the
                // mesh but are no longer drawn.
                if(tireVerts.length * 0.5f > Mathf.Max(ControlScript.tireMarkLength, 30))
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
            // Writes all four lists back to the mesh and restarts the segment countdown.
            if(tireVerts.length > 0)
            {
                tireMesh.vertices = (Vector3[]) tireVerts.ToBuiltin(typeof(Vector3));
                tireMesh.triangles = (int[]) tireTris.ToBuiltin(typeof(int));
                tireMesh.uv = (Vector2[]) tireuv.ToBuiltin(typeof(Vector2));
                tireMesh.colors = (Color[]) tireCol.ToBuiltin(typeof(Color));
                tireMesh.RecalculateNormals();
                skidTimer = ControlScript.tireMarkQuality;
            }
        }
        // Between new segments, the newest vertex pair is moved to the current contact point,
        // nudged along the travel direction, so the leading edge tracks the wheel.
        if(skidding && skidTimer > 0 && tireVerts.length > 2 && wheelCol.isGrounded && curMark)
        {
            tireMesh = ((MeshFilter)curMark.GetComponent(typeof(MeshFilter))).mesh;
            tireVerts[tireVerts.length - 2] = carScript.otherVelocity * 0.01f * fixedDelta + curMark.InverseTransformPoint(hit.point + (normDir * 0.02f * fixedDelta) + hit.normal * 0.02f) + sideDir * width * dirDot;
            tireVerts[tireVerts.length - 1] = carScript.otherVelocity * 0.01f * fixedDelta + curMark.InverseTransformPoint(hit.point + (normDir * 0.02f * fixedDelta) + hit.normal * 0.02f) + sideDir * -width * dirDot;
            tireMesh.vertices = (Vector3[]) tireVerts.ToBuiltin(typeof(Vector3));
            tireMesh.RecalculateNormals();
            tireMesh.RecalculateBounds();
        }
        // Skidding ended with a mark open: the mark is flagged done and released, and all mark and
        // screech state is reset, so the next skid starts a fresh mark.
        if(!skidding && curMark)
        {
            ((TireMarkScript)curMark.GetComponent(typeof(TireMarkScript))).done = true;
            curMark = null;
            curTireObj = null;
            tireMesh = null;
            tireVerts.Clear();
            tireTris.Clear();
            tireuv.Clear();
            tireCol.Clear();
            skidTimer = 0;
            curuv = false;
            alphaLength = 0;
            fading = false;
            screech.volume = 0;
            screech.enabled = false;
            screech.pitch = Time.timeScale;
            targetPitch = Time.timeScale;
            screech.Stop();
        }
        // Clears data left over when the mark was released elsewhere, doing the same reset without
        // touching any mark.
        if(!skidding && !curMark && tireVerts.length > 0)
        {
            curTireObj = null;
            tireVerts.Clear();
            tireTris.Clear();
            tireuv.Clear();
            tireCol.Clear();
            skidTimer = 0;
            curuv = false;
            alphaLength = 0;
            fading = false;
            screech.volume = 0;
            screech.enabled = false;
            screech.pitch = Time.timeScale;
            targetPitch = Time.timeScale;
            screech.Stop();
        }
    }
    
    /// <summary>
    /// Runs every frame: it applies camber, places the wheel at suspension height from a raycast,
    /// drives sparks, springs and helper colliders, and plays the landing sound. It reads skidding
    /// and airTime as the last FixedUpdate left them.
    /// </summary>
    public virtual void Update (){
        delta = ControlScript.delta;
        Vector3 wheelAngles = transform.localEulerAngles;
        // Camber is applied before it is recalculated below, so a new camber shows from the next
        // frame.
        wheelAngles.x = wheelScript.camber;
        transform.localEulerAngles = wheelAngles;
        RaycastHit myRayHit = new RaycastHit();
        Ray ray = new Ray();
        ray.origin = wheelCol.transform.position;
        ray.direction = -wheelCol.transform.up;
        WheelHit carWheelHit = new WheelHit();
        if(wheelCol.GetGroundHit(out carWheelHit))
        {
            // Any ground collider tagged "Spikes" pops an intact tire.
            if(carWheelHit.collider.transform.tag == "Spikes" && !popped && tire)
                PopTire();
            // The ray runs from the wheel center down over the suspension travel plus the radius.
            // For example, radius 0.4 and hit distance 0.6 put the wheel at y = -0.2, and with
            // suspensionDistance 0.3 compression is 0.67.
            if(carWheelHit.collider.Raycast(ray, out myRayHit, wheelCol.suspensionDistance + wheelCol.radius))
            {
                Vector3 wheelPos = transform.localPosition;
                wheelPos.y = Mathf.Min(0, -(myRayHit.distance - wheelCol.radius));
                transform.localPosition = wheelPos;
                compression = Mathf.Clamp01((myRayHit.distance - wheelCol.radius) / wheelCol.suspensionDistance);
            }
            else
                compression = 1;
            if(spark)
            {
                // Sparks fly only from a popped rim that is skidding while moving. Speed 5 and
                // volume 0.5 give a lifetime of 0.25 and a rate of max(30, 50) = 50.
                if(popped && skidding && (Mathf.Abs(carScript.forwardSpeed) > 0 || Mathf.Abs(carScript.sideSpeed) > 0))
                {
                    sparkPos = carWheelHit.point;
                    sparkRot = Quaternion.LookRotation(carScript.otherVelocity.normalized + carScript.norm.TransformDirection(new Vector3(carScript.sideSpeed, 0, carScript.forwardSpeed)).normalized, wheelCol.transform.up);
                    spark.startLifetime = screech.volume * Mathf.Min(2, Mathf.Abs(carScript.forwardSpeed * 0.1f));
                    spark.emissionRate = Mathf.Max(30, 200 * screech.volume * Mathf.Min(1, Mathf.Abs(carScript.forwardSpeed * 0.1f)));
                    if(!spark.isPlaying)
                        spark.Play();
                }
                else if(!spark.isStopped)
                {
                    spark.Stop();
                    spark.Clear();
                }
            }
        }
        else
        {
            Vector3 wheelPos = transform.localPosition;
            // In the air the wheel eases toward full droop rather than snapping there.
            wheelPos.y = Mathf.Lerp(transform.localPosition.y, -wheelCol.suspensionDistance, 0.05f * delta);
            transform.localPosition = wheelPos;
            if(spark && !spark.isStopped)
                spark.Stop();
            compression = 1;
        }
        if(spring)
        {
            Vector3 springPos = spring.localPosition;
            // A fully drooped wheel (compression 1) drops the spring by 0.2, and the swing arm
            // angle runs from 10 degrees when compressed to 0 when drooped.
            springPos.y = compression * -0.2f;
            spring.localPosition = springPos;
            Vector3 springAngles = spring.localEulerAngles;
            springAngles.y = carScript.steer;
            spring.localEulerAngles = springAngles;
        }
        if(swingSpring)
        {
            Vector3 swingAngles = swingSpring.localEulerAngles;
            swingAngles.x = compression * -10 + 10;
            swingSpring.localEulerAngles = swingAngles;
        }
        switch (suspensionType) 
        {
        case 1:
            // Camber follows wheel height: with suspensionDistance 0.3 and y = -0.1, case 1 with
            // camberFactor 0 gives 0.4 * 40 - 20 = -4, and case 2 gives 0.4 * -30 + 15 = 3.
            wheelScript.camber = (wheelCol.suspensionDistance - transform.localPosition.y) * (40 + camberFactor) - (20 + camberFactor);
            break;
        case 2:
            wheelScript.camber = (wheelCol.suspensionDistance - transform.localPosition.y) * -30 + 15;
            break;
        }
        if(wheelScript.wideCol && wheelScript.vertCol)
        {
            // The wide helper collider follows the wheel's height.
            Vector3 widePos = wheelScript.wideCol.transform.localPosition;
            widePos.y = transform.localPosition.y;
            wheelScript.wideCol.transform.localPosition = widePos;
            Vector3 vertPos = wheelScript.vertCol.transform.localPosition;
            // The vertical capsule is offset by half its height along the camber angle.
            vertPos.x = transform.localPosition.x - Mathf.Sin(wheelScript.camber * Mathf.Deg2Rad) * (wheelScript.vertCol.height * 0.5f);
            wheelScript.vertCol.transform.localPosition = vertPos;
            vertPos = wheelScript.vertCol.transform.localPosition;
            vertPos.y = transform.localPosition.y + Mathf.Cos(wheelScript.camber * Mathf.Deg2Rad) * (wheelScript.vertCol.height * 0.5f);
            wheelScript.vertCol.transform.localPosition = vertPos;
        }
        // A landing sound plays only on the first grounded frame after more than 50 units of air
        // time. Speed 5 gives volume 0.35 and pitch 0.74 before the car's volume factor is
        // applied.
        if(wheelCol.isGrounded && !wasGrounded && hitSnd && airTime > 50)
        {
            if(popped)
                hitSnd.clip = rimSnd;
            else
                hitSnd.clip = tireSnd[Random.Range(0, tireSnd.Length)];
            hitSnd.Play();
            hitSnd.volume = Mathf.Clamp01(carScript.velMag * 0.1f) * 0.7f;
            hitSnd.pitch = (0.6f + hitSnd.volume * 0.4f) * Time.timeScale;
            hitSnd.volume = hitSnd.volume * carScript.volumeFactor;
        }
        // Stored for next frame's landing check.
        wasGrounded = wheelCol.isGrounded;
    }
    
    /// <summary>
    /// Needs an intact tire and a pop sound, otherwise nothing happens. It shrinks the collider,
    /// gives the helper colliders their popped sizes, reruns their setup, removes their bounce,
    /// drops grip to 0.4 and hides the tire mesh.
    /// </summary>
    public virtual void PopTire (){
        if(!popped && tire && popSound)
        {
            popped = true;
            wheelCol.radius = poppedRadius;
            if(wheelScript.wideCol && wheelScript.vertCol)
            {
                wheelScript.wideCol.height = ((WheelEnhance)wheelScript.wideCol.GetComponent(typeof(WheelEnhance))).poppedHeight;
                wheelScript.vertCol.height = ((WheelEnhance)wheelScript.vertCol.GetComponent(typeof(WheelEnhance))).poppedHeight;
                wheelScript.wideCol.radius = ((WheelEnhance)wheelScript.wideCol.GetComponent(typeof(WheelEnhance))).poppedRadius;
                wheelScript.vertCol.radius = ((WheelEnhance)wheelScript.vertCol.GetComponent(typeof(WheelEnhance))).poppedRadius;
                Vector3 vertPos = wheelScript.vertCol.transform.localPosition;
                vertPos.y = poppedRadius * 0.5f;
                wheelScript.vertCol.transform.localPosition = vertPos;
                ((WheelEnhance)wheelScript.wideCol.GetComponent(typeof(WheelEnhance))).Start();
                ((WheelEnhance)wheelScript.vertCol.GetComponent(typeof(WheelEnhance))).Start();
                ((WheelEnhance)wheelScript.wideCol.GetComponent(typeof(WheelEnhance))).mat.bounciness = 0;
                ((WheelEnhance)wheelScript.vertCol.GetComponent(typeof(WheelEnhance))).mat.bounciness = 0;
            }
            wheelScript.grip = 0.4f;
            wheelScript.sideGrip = 0.4f;
            tire.gameObject.SetActive(false);
            skidding = false;
            popSound.Play();
            popSound.pitch = Time.timeScale;
            popSound.volume = carScript.volumeFactor;
        }
    }
    /// <summary>
    /// Undoes PopTire using wheelScript's stored initial radius and grips. The helper colliders are
    /// rebuilt from the width and radius, not from stored values, and bounciness returns to 0.5; no
    /// pop sound is required.
    /// </summary>
    public virtual void FixTire (){
        if(popped && tire)
        {
            popped = false;
            wheelCol.radius = wheelScript.initialRadius;
            if(wheelScript.wideCol && wheelScript.vertCol)
            {
                wheelScript.wideCol.radius = wheelScript.width;
                wheelScript.vertCol.radius = wheelScript.width;
                wheelScript.wideCol.height = wheelCol.radius * 2;
                wheelScript.vertCol.height = wheelCol.radius;
                Vector3 vertPos = wheelScript.vertCol.transform.localPosition;
                vertPos.y = wheelCol.radius * 0.5f;
                wheelScript.vertCol.transform.localPosition = vertPos;
                ((WheelEnhance)wheelScript.wideCol.GetComponent(typeof(WheelEnhance))).Start();
                ((WheelEnhance)wheelScript.vertCol.GetComponent(typeof(WheelEnhance))).Start();
                ((WheelEnhance)wheelScript.wideCol.GetComponent(typeof(WheelEnhance))).mat.bounciness = 0.5f;
                ((WheelEnhance)wheelScript.vertCol.GetComponent(typeof(WheelEnhance))).mat.bounciness = 0.5f;
            }
            wheelScript.grip = wheelScript.initialGrip;
            wheelScript.sideGrip = wheelScript.initialSideGrip;
            tire.gameObject.SetActive(true);
            skidding = false;
        }
    }
    /// <summary>
    /// Records how far this wheel's local yaw differs from its parent's, for FixedUpdate's steering
    /// offset.
    /// </summary>
    public virtual void Main (){
        steerDelta = this.transform.parent.localEulerAngles.y - this.transform.localEulerAngles.y;
    }
}
