using UnityEngine;

// The main camera: which of its six views is on, the map and the mirrors. Drawing is the engine's.
public class CameraControl : MonoBehaviour
{
	public Transform		Target;
	public Transform		Target2;
	public bool				showMirrors = false;
	public bool				enableImageEffects = true;
	public int				views = 6;

	[System.NonSerialized] public int currentView = 0;
	[System.NonSerialized] public bool showMap = false;

	public void SwitchTo (int view)
	{
		currentView = view;
	}

	// Steps to the next view, and from the last back to the first
	public void Next ()
	{
		SwitchTo((currentView + 1) % views);
	}

	public void ToggleMap ()
	{
		showMap = !showMap;
	}
}
