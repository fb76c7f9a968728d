/*
 * Drives an in-game HUD for one vehicle: every frame it reads the target's VehicleParent and
 * writes that state into world-space meter meshes and TextMesh labels, which are anchored through
 * cam's viewport. Start must run before Update, because it caches targetScript, swaps in the combo
 * meter meshes for boost types 1 and 3, copies the boost material before tinting it, and picks the
 * units. Update then tracks drift and jump state, eases meter cutoffs and colors, writes speed,
 * gear, chain and score text, and copies each label into its four offset shadow copies. OnGUI adds
 * a slider that changes the camera's orthographic size.
 */
using UnityEngine;

[System.Serializable]
public class HUDScript : MonoBehaviour {
	public Transform target;
	/// <summary>
	/// Set in Start from target. Update reads it every frame with no null check, so target must be
	/// assigned.
	/// </summary>
	VehicleParent targetScript;
	public Camera cam;
	public Transform meters;
	public Transform boostMeter;
	public Transform tempBoostMeter;
	public Transform rpmMeter;
	public Transform meterShade;
	public Transform meterBack;
	
	public Transform speedometer;
	public Transform speedometerShadow;
	
	public Transform stuntScore;
	public Transform stuntScoreShadow0;
	public Transform stuntScoreShadow1;
	public Transform stuntScoreShadow2;
	public Transform stuntScoreShadow3;
	public Transform stuntScoreSmall;
	public Transform stuntScoreShadowSmall0;
	public Transform stuntScoreShadowSmall1;
	public Transform stuntScoreShadowSmall2;
	public Transform stuntScoreShadowSmall3;
	
	public Transform totalScore;
	public Transform totalScoreShadow0;
	public Transform totalScoreShadow1;
	public Transform totalScoreShadow2;
	public Transform totalScoreShadow3;
	
	public Transform tempScore;
	public Transform tempScoreShadow0;
	public Transform tempScoreShadow1;
	public Transform tempScoreShadow2;
	public Transform tempScoreShadow3;
	
	public Transform gear;
	public Transform gearShadow;
	public Transform chainNumber;
	public Transform chainNumberShadow;
	
	public Mesh comboostMeter;
	public Mesh comboostMeterBack;
	public GameObject comboostMeterShade;
	public GameObject comboostText;
	
	public Light guiLight;
	/// <summary>
	/// Sine of Time.time*15. The boost, temp-boost and rpm colors all use it, so their pulses stay
	/// in step.
	/// </summary>
	float timeSin;
	
	/// <summary>
	/// The boost meter color after Start applies boostColors. Update's target colors are offsets
	/// from it.
	/// </summary>
	Color initialBoostColor;
	Material boostMat;
	Material tempBoostMat;
	/// <summary>
	/// Indexed by targetScript.boostType, so it needs an entry for every boost type value in use.
	/// </summary>
	public Color[] boostColors;
	
	/// <summary>
	/// Prefix for the stunt label: "Drift: ", "Jump: " or empty.
	/// </summary>
	string stuntIndicate;
	/// <summary>
	/// Stunt text captured on the first frame of a new stunt and shown in the small label while
	/// stuntTimer is above zero.
	/// </summary>
	string stuntTextPrev;
	bool stunting;
	bool wasStunting;
	/// <summary>
	/// Refilled to 100 on every frame of a stunt, then counts down by 0.02 per delta unit.
	/// </summary>
	float stuntTimer;
	/// <summary>
	/// Viewport offset that pushes stuntScore down. It moves toward 0 while stuntTimer runs and
	/// toward 0.5 after it expires.
	/// </summary>
	float stuntPos;
	
	/// <summary>
	/// Multiplier for distances in the stunt text. It is 1.094 with " yds" when metricUnits is off,
	/// and 1 with " m" otherwise.
	/// </summary>
	float distUnit;
	string distUnitText;
	float speedUnit;
	
	/// <summary>
	/// Either -1 or 0; scales the 0.05 per-channel dimming of the idle boost color.
	/// </summary>
	float boostTypeConstant;
	
	public virtual void Start () {
		if(target){
			targetScript = (VehicleParent)target.GetComponent(typeof(VehicleParent));
			
			// Boost types 1 and 3 use the combo meter: both meshes are replaced and the extra
			// shade and text objects are enabled.
			if(targetScript.boostType == 1 || targetScript.boostType == 3){
				((MeshFilter)meters.GetComponent(typeof(MeshFilter))).mesh = comboostMeter;
				((MeshFilter)meterBack.GetComponent(typeof(MeshFilter))).mesh = comboostMeterBack;
				comboostMeterShade.SetActive(true);
				comboostText.SetActive(true);
			}
		}
		
		
		// Copies the boost meter's material and assigns the copy back, so the tint and the
		// per-frame _Cutoff and _Color changes apply to this copy.
		boostMat = new Material(boostMeter.renderer.material);
		boostMeter.renderer.material = boostMat;
		if(targetScript)
			boostMat.SetColor("_Color",boostColors[targetScript.boostType]);
		// Read after the tint, so later color lerps are relative to the boost-type color. Without
		// targetScript it is the material's own color.
		initialBoostColor = boostMat.GetColor("_Color");
		
		// Only boost types 1 and 3 show the temp-boost meter, which gets its own copy of the
		// already tinted boost material.
		if(targetScript.boostType == 1 || targetScript.boostType == 3){
			tempBoostMat = new Material(boostMeter.renderer.material);
			tempBoostMeter.renderer.material = tempBoostMat;
		}else{
			tempBoostMeter.gameObject.SetActive(false);
		}
		
		//Set the units
		distUnit = (!ControlScript.metricUnits)?1.094f:1;
		distUnitText = (!ControlScript.metricUnits)?" yds":" m";
		speedUnit = (!ControlScript.metricUnits)?2.237f:3.599f;
	}
	
	public virtual void Update () {
		float shadowScale;
		
		// Example: a width of 1280 gives 1.5; 1920 or wider gives 1; 800 gives 2.4, clamped to 2.
		// Shadow offsets below are 0.012 times this value.
		shadowScale = Mathf.Clamp(1920/(float)Screen.width,1,2);
		
		stuntTimer = Mathf.Max(0,stuntTimer-0.02f*ControlScript.delta);
		// Kept so the stunt display can detect the first stunting frame.
		wasStunting = stunting;
		
		// Switching straight from a jump to a drift (or the reverse at 124) clears the indicator
		// and stunting for one frame. That makes wasStunting false on the next frame, so
		// stuntTextPrev captures the finished stunt's text.
		if(targetScript.drifting && Mathf.Round(targetScript.driftDist) > 0){
			if(stuntIndicate == "Jump: "){
				stuntIndicate = string.Empty;
				stunting = false;
			}else{
				stuntIndicate = "Drift: ";
				stunting = true;
			}
			stuntTimer = 100;
		}
		else if(!targetScript.oneGrounded && !targetScript.crashing){
			if(stuntIndicate == "Drift: "){
				stuntIndicate = string.Empty;
				stunting = false;
			}else{
				stuntIndicate = "Jump: ";
				stunting = true;
			}
			stuntTimer = 100;
		}
		else{
			// stuntIndicate is left as it is, so the crash check further down can still see "Jump:
			// " after landing in a crash.
			stunting = false;
		}
		
		
		//Boost meters
		timeSin = Mathf.Sin(Time.time*15);
		// For boost types 1, 2 and 4 this is -1 only while boost is below full and not boosting.
		// Otherwise it is 0.
		boostTypeConstant = (targetScript.boostType == 1 ||  targetScript.boostType == 2 || targetScript.boostType == 4)?((targetScript.boost == 1 || targetScript.boosting)?0:-1):0;
		// The cutoff moves 10% per frame toward 1-boost, not scaled by delta. Example: boost 0.75
		// gives a target of 0.25, so from 0 the next value is 0.025.
		boostMeter.renderer.material.SetFloat("_Cutoff",Mathf.Lerp(boostMeter.renderer.material.GetFloat("_Cutoff"),1-targetScript.boost,0.1f));
		// While boosting, the target color is 0.05 brighter than initialBoostColor plus up to 0.05
		// more from |timeSin|. Otherwise it is dimmed by boostTypeConstant.
		boostMeter.renderer.material.SetColor("_Color",Color.Lerp(boostMeter.renderer.material.GetColor("_Color"),((!targetScript.boosting)?new Color(
		(initialBoostColor.r+0.05f*boostTypeConstant),
		(initialBoostColor.g+0.05f*boostTypeConstant),
		(initialBoostColor.b+0.05f*boostTypeConstant),1
		):
		new Color(
		(initialBoostColor.r+0.05f+0.05f*Mathf.Abs(timeSin)),
		(initialBoostColor.g+0.05f+0.05f*Mathf.Abs(timeSin)),
		(initialBoostColor.b+0.05f+0.05f*Mathf.Abs(timeSin)),1)),0.02f*ControlScript.delta));
		// The temp-boost fill follows 1-tempBoost and sits 0.2 darker than the boost color. It
		// pulses around -0.15 only when tempBoost is exactly 1.
		if(targetScript.boostType == 1 || targetScript.boostType == 3){
			tempBoostMeter.renderer.material.SetFloat("_Cutoff",Mathf.Lerp(tempBoostMeter.renderer.material.GetFloat("_Cutoff"),1-targetScript.tempBoost,0.1f));
			
			tempBoostMeter.renderer.material.SetColor("_Color",Color.Lerp(tempBoostMeter.renderer.material.GetColor("_Color"),(targetScript.tempBoost != 1?new Color(initialBoostColor.r-0.2f,initialBoostColor.g-0.2f,initialBoostColor.b-0.2f,1):new Color(
			(initialBoostColor.r-0.15f+0.05f*Mathf.Abs(timeSin)),
			(initialBoostColor.g-0.15f+0.05f*Mathf.Abs(timeSin)),
			(initialBoostColor.b-0.15f+0.05f*Mathf.Abs(timeSin)),1)),0.02f*ControlScript.delta));
		}
		
		
		//Change the meter back when boosting
		meterBack.renderer.material.SetColor("_Color",Color.Lerp(meterBack.renderer.material.GetColor("_Color"),((!targetScript.boosting)?new Color(0.4f,0.42f,0.5f,0.7f):new Color(0.5f,0.52f,0.6f,0.7f)),0.02f*ControlScript.delta));
		
		//Speed colors
		float speedColorFactor;
		// The pitch range is multiplied by Time.timeScale, so a timeScale of 0 would make the
		// divisor zero. Example: minPitch 1, maxPitch 3, timeScale 1, pitch 2 gives 0.5. Red grows
		// with the factor, and green falls to a floor of 0.3.
		if(targetScript.hasEngine && Time.timeScale > 0){
			speedColorFactor = (targetScript.engine.pitch-targetScript.minPitch*Time.timeScale)/(targetScript.maxPitch*Time.timeScale-targetScript.minPitch*Time.timeScale);
			rpmMeter.renderer.material.SetFloat("_Cutoff",1-speedColorFactor);
			rpmMeter.renderer.material.SetColor("_Color",new Color(speedColorFactor*1.2f,Mathf.Max(1.2f-speedColorFactor,0.2f)+0.1f,0.1f+timeSin*0.1f*speedColorFactor,1));
		}
		
		
		//Set positions
		meters.position = cam.ViewportToWorldPoint(new Vector3(0.02f,0.04f,2));
		boostMeter.position = cam.ViewportToWorldPoint(new Vector3(0.02f,0.04f,2.001f));
		tempBoostMeter.position = cam.ViewportToWorldPoint(new Vector3(0.02f,0.04f,2.002f));
		// stuntScore drops below the screen bottom as stuntPos grows toward 0.5.
		stuntScore.position = cam.ViewportToWorldPoint(new Vector3(0.5f,0.04f-stuntPos,1));
		totalScore.position = cam.ViewportToWorldPoint(new Vector3(0.97f,0.95f,1));
		meterShade.position = cam.ViewportToWorldPoint(new Vector3(0.02f,0.04f,2));
		meterBack.position = cam.ViewportToWorldPoint(new Vector3(0.02f,0.04f,3));
		rpmMeter.position = cam.ViewportToWorldPoint(new Vector3(0.02f,0.04f,2.001f));

		
		//Set the speed
		float factoredVelMag;
		// Airborne speed uses velMag. Grounded speed uses the larger of |forwardSpeed| and
		// |sideSpeed|. The readout is velocity times speedUnit, rounded and capped at 9999.
		factoredVelMag = ((!targetScript.oneGrounded)?targetScript.velMag:Mathf.Max(Mathf.Abs(targetScript.forwardSpeed),Mathf.Abs(targetScript.sideSpeed)));
		((TextMesh)speedometer.GetComponent(typeof(TextMesh))).text = Mathf.Min(9999,Mathf.Round(factoredVelMag*speedUnit)).ToString();
		if(speedometerShadow)
			((TextMesh)speedometerShadow.GetComponent(typeof(TextMesh))).text = ((TextMesh)speedometer.GetComponent(typeof(TextMesh))).text;
			
		//Set the gear
		((TextMesh)gear.GetComponent(typeof(TextMesh))).text = ((targetScript.gear > 0)?targetScript.gear.ToString():((targetScript.gear == 0)?"N":"R"));
		// The gear text shows the gear number above 0, "N" at 0 and "R" below 0.
		if(gearShadow)
			((TextMesh)gearShadow.GetComponent(typeof(TextMesh))).text = ((TextMesh)gear.GetComponent(typeof(TextMesh))).text;
		
		
		//Set the chain number
		((TextMesh)chainNumber.GetComponent(typeof(TextMesh))).text = "x"+targetScript.boostChain;
		// The chain text is "x" followed by boostChain.
		if(chainNumberShadow)
			((TextMesh)chainNumberShadow.GetComponent(typeof(TextMesh))).text = ((TextMesh)chainNumber.GetComponent(typeof(TextMesh))).text;
		
		
		//Display stunt score
		if(stunting){
			// Drifts show driftDist and jumps show the larger of airDistance and airHeight, times
			// distUnit, rounded with "n0". Example: 1234.6 m gives "1,235 m". When not stunting, a
			// crash after a jump shows "Crashed" instead.
			if(!wasStunting)
				stuntTextPrev = ((TextMesh)stuntScore.GetComponent(typeof(TextMesh))).text;
			((TextMesh)stuntScore.GetComponent(typeof(TextMesh))).text = string.Concat(stuntIndicate,((stuntIndicate!="Drift: ")?(Mathf.Round(Mathf.Max(targetScript.airDistance,targetScript.airHeight)*distUnit)).ToString("n0")+distUnitText:(Mathf.Round(targetScript.driftDist*distUnit)).ToString("n0")+distUnitText));
		}else if(targetScript.crashing && stuntIndicate == "Jump: "){
			((TextMesh)stuntScore.GetComponent(typeof(TextMesh))).text = "Crashed";
		}
		//Set lateral shadow offsets
		if(stuntScoreShadow0 && stuntScoreShadow1 && stuntScoreShadow2 && stuntScoreShadow3){
			((TextMesh)stuntScoreShadow0.GetComponent(typeof(TextMesh))).text = ((TextMesh)stuntScore.GetComponent(typeof(TextMesh))).text;
			((TextMesh)stuntScoreShadow1.GetComponent(typeof(TextMesh))).text = ((TextMesh)stuntScore.GetComponent(typeof(TextMesh))).text;
			((TextMesh)stuntScoreShadow2.GetComponent(typeof(TextMesh))).text = ((TextMesh)stuntScore.GetComponent(typeof(TextMesh))).text;
			((TextMesh)stuntScoreShadow3.GetComponent(typeof(TextMesh))).text = ((TextMesh)stuntScore.GetComponent(typeof(TextMesh))).text;
		}
		
		// While the timer runs, the label eases back to stuntPos 0 and the small label shows the
		// captured previous stunt.
		if(stuntTimer > 0){
			stuntPos = Mathf.Lerp(stuntPos,0,0.01f*ControlScript.delta);
			((TextMesh)stuntScoreSmall.GetComponent(typeof(TextMesh))).text = stuntTextPrev;
			if(stuntScoreShadowSmall0 && stuntScoreShadowSmall1 && stuntScoreShadowSmall2 && stuntScoreShadowSmall3){
				((TextMesh)stuntScoreShadowSmall0.GetComponent(typeof(TextMesh))).text = stuntTextPrev;
				((TextMesh)stuntScoreShadowSmall1.GetComponent(typeof(TextMesh))).text = stuntTextPrev;
				((TextMesh)stuntScoreShadowSmall2.GetComponent(typeof(TextMesh))).text = stuntTextPrev;
				((TextMesh)stuntScoreShadowSmall3.GetComponent(typeof(TextMesh))).text = stuntTextPrev;
			}
		}else{
			// After expiry the label slides down, and once past 0.25 both texts are cleared.
			stuntPos = Mathf.Lerp(stuntPos,0.5f,0.002f*ControlScript.delta);
			if(stuntPos > 0.25f){
				((TextMesh)stuntScore.GetComponent(typeof(TextMesh))).text = string.Empty;
				stuntTextPrev = string.Empty;
			}
		}
		// The four shadows sit right, below, left and above the text by 0.012*shadowScale, keeping
		// their other local coordinates.
		if(stuntScoreShadow0 && stuntScoreShadow1 && stuntScoreShadow2 && stuntScoreShadow3){
			stuntScoreShadow0.localPosition = new Vector3(0.012f*shadowScale,stuntScoreShadow0.localPosition.y,stuntScoreShadow0.localPosition.z);
			stuntScoreShadow1.localPosition = new Vector3(stuntScoreShadow1.localPosition.x,-0.012f*shadowScale,stuntScoreShadow1.localPosition.z);
			stuntScoreShadow2.localPosition = new Vector3(-0.012f*shadowScale,stuntScoreShadow2.localPosition.y,stuntScoreShadow2.localPosition.z);
			stuntScoreShadow3.localPosition = new Vector3(stuntScoreShadow3.localPosition.x,0.012f*shadowScale,stuntScoreShadow3.localPosition.z);
		}
		// Same offsets for the small label's shadows.
		if(stuntScoreShadowSmall0 && stuntScoreShadowSmall1 && stuntScoreShadowSmall2 && stuntScoreShadowSmall3){
			stuntScoreShadowSmall0.localPosition = new Vector3(0.012f*shadowScale,stuntScoreShadowSmall0.localPosition.y,stuntScoreShadowSmall0.localPosition.z);
			stuntScoreShadowSmall1.localPosition = new Vector3(stuntScoreShadowSmall1.localPosition.x,-0.012f*shadowScale,stuntScoreShadowSmall1.localPosition.z);
			stuntScoreShadowSmall2.localPosition = new Vector3(-0.012f*shadowScale,stuntScoreShadowSmall2.localPosition.y,stuntScoreShadowSmall2.localPosition.z);
			stuntScoreShadowSmall3.localPosition = new Vector3(stuntScoreShadowSmall3.localPosition.x,0.012f*shadowScale,stuntScoreShadowSmall3.localPosition.z);
		}
		
		((TextMesh)totalScore.GetComponent(typeof(TextMesh))).text = "Score: "+targetScript.score.ToString("n0");
		((TextMesh)tempScore.GetComponent(typeof(TextMesh))).text = "Stunt: "+targetScript.tempScore.ToString("n0")+(((targetScript.boostType == 1 ||targetScript.boostType == 3) && targetScript.boostChain > 0)?" x "+targetScript.boostChain.ToString("n0"):string.Empty);
		//Set lateral shadow offsets
		if(totalScoreShadow0 && totalScoreShadow1 && totalScoreShadow2 && totalScoreShadow3){
			((TextMesh)totalScoreShadow0.GetComponent(typeof(TextMesh))).text = ((TextMesh)totalScore.GetComponent(typeof(TextMesh))).text;
			((TextMesh)totalScoreShadow1.GetComponent(typeof(TextMesh))).text = ((TextMesh)totalScore.GetComponent(typeof(TextMesh))).text;
			((TextMesh)totalScoreShadow2.GetComponent(typeof(TextMesh))).text = ((TextMesh)totalScore.GetComponent(typeof(TextMesh))).text;
			((TextMesh)totalScoreShadow3.GetComponent(typeof(TextMesh))).text = ((TextMesh)totalScore.GetComponent(typeof(TextMesh))).text;
			// Total score text is "Score: " with "n0" grouping.
			totalScoreShadow0.localPosition = new Vector3(0.012f*shadowScale,totalScoreShadow0.localPosition.y,totalScoreShadow0.localPosition.z);
			totalScoreShadow1.localPosition = new Vector3(totalScoreShadow1.localPosition.x,-0.012f*shadowScale,totalScoreShadow1.localPosition.z);
			totalScoreShadow2.localPosition = new Vector3(-0.012f*shadowScale,totalScoreShadow2.localPosition.y,totalScoreShadow2.localPosition.z);
			totalScoreShadow3.localPosition = new Vector3(totalScoreShadow3.localPosition.x,0.012f*shadowScale,totalScoreShadow3.localPosition.z);
		}
		// The temp score text adds " x chain" only for boost types 1 and 3 with a chain above 0.
		if(tempScoreShadow0 && tempScoreShadow1 && tempScoreShadow2 && tempScoreShadow3){
			((TextMesh)tempScoreShadow0.GetComponent(typeof(TextMesh))).text = ((TextMesh)tempScore.GetComponent(typeof(TextMesh))).text;
			((TextMesh)tempScoreShadow1.GetComponent(typeof(TextMesh))).text = ((TextMesh)tempScore.GetComponent(typeof(TextMesh))).text;
			((TextMesh)tempScoreShadow2.GetComponent(typeof(TextMesh))).text = ((TextMesh)tempScore.GetComponent(typeof(TextMesh))).text;
			((TextMesh)tempScoreShadow3.GetComponent(typeof(TextMesh))).text = ((TextMesh)tempScore.GetComponent(typeof(TextMesh))).text;
			tempScoreShadow0.localPosition = new Vector3(0.012f*shadowScale,tempScoreShadow0.localPosition.y,tempScoreShadow0.localPosition.z);
			tempScoreShadow1.localPosition = new Vector3(tempScoreShadow1.localPosition.x,-0.012f*shadowScale,tempScoreShadow1.localPosition.z);
			tempScoreShadow2.localPosition = new Vector3(-0.012f*shadowScale,tempScoreShadow2.localPosition.y,tempScoreShadow2.localPosition.z);
			tempScoreShadow3.localPosition = new Vector3(tempScoreShadow3.localPosition.x,0.012f*shadowScale,tempScoreShadow3.localPosition.z);
		}
	}
	
	/// <summary>
	/// Slider range is 2 to 7. When cam is orthographic, larger values show more world units, so
	/// the fixed-size HUD meshes look smaller while their viewport anchors stay put.
	/// </summary>
	public virtual void OnGUI () {
		//Labels
		GUI.Label(new Rect(ViewHelper.NormalViewPos(new Vector2(0.02f,0.15f)).x,ViewHelper.NormalViewPos(new Vector2(0.02f,0.15f)).y,100,100),"HUD Size");
		cam.orthographicSize = GUI.HorizontalSlider(new Rect(ViewHelper.NormalViewPos(new Vector2(0.02f,0.2f)).x,ViewHelper.NormalViewPos(new Vector2(0.02f,0.2f)).y,ViewHelper.NormalViewPos(new Vector2(0.1f,0.01f)).x,20),cam.orthographicSize,2,7);
	}
}
