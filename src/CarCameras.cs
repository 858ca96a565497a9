using UnityEngine;

// The car's own camera views
public class CarCameras : MonoBehaviour
{
	public bool				showFixedCams = false;
	public Transform		CameraLookAtPoint;
	public int				views = 3;

	[System.NonSerialized] public int currentView = 0;

	// Steps to the next view, and from the last back to the first
	public void Next ()
	{
		currentView = (currentView + 1) % views;
	}
}
