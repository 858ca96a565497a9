using UnityEngine;

// Works out the gear that the engine sound plays and the HUD shows. The sound itself is the
// engine's.
public class CarSound : MonoBehaviour
{
	public int				gears = 5;
	public float			gearSpeed = 8.0f;	// m/s that each forward gear covers

	[System.NonSerialized] public int currentGear = 0;	// -1 reverse, 0 neutral, 1.. forward

	public void Update ()
	{
		CarControl Car = GetComponent<CarControl>();

		if (Car.gearInput <= 0) currentGear = Car.gearInput;
		else currentGear = System.Math.Min(gears, 1 + (int)(rigidbody.velocity.magnitude / gearSpeed));
	}
}
