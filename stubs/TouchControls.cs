// Stand-ins for the touch-control components that the scene controllers read: a d-pad and a
// button. The host sets their fields as a touch screen would.
using UnityEngine;

public class VCDPadPlaymakerUpdater : MonoBehaviour {
	public bool left;
	public bool right;
	public bool up;
	public bool down;
}

public class VCButtonPlaymakerUpdater : MonoBehaviour {
	public bool pressed;
}
