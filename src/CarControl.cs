using UnityEngine;

// Drives one car. CarMain (or another script, while the car's externalInput is set) writes the
// inputs; each physics step turns them into the car's motion in the plainest form.
public class CarControl : MonoBehaviour
{
	public float			steerInput = 0;
	public float			motorInput = 0;
	public float			brakeInput = 0;
	public float			handbrakeInput = 0;
	public int				gearInput = 0;		// -1 reverse, 0 neutral, 1 forward
	public bool				readUserInput = true;
	public Material			brakeLightMaterial;

	public float			maxAcceleration = 5.0f;	// m/s² at full motor input
	public float			maxBrake = 10.0f;		// m/s² at full brake
	public float			steerRate = 0.1f;		// rad/s of turn per m/s of speed at full lock

	// The gear as the HUD shows it
	public string getGear ()
	{
		if (gearInput > 0) return gearInput.ToString();
		else if (gearInput < 0) return "R";
		else return "N";
	}

	public void FixedUpdate ()
	{
		float dt = Time.deltaTime;
		float speed = Vector3.Dot(rigidbody.velocity, transform.forward);

		// The motor pushes along the heading in the gear's direction; brakes slow the car
		// towards standstill and never past it.
		speed += gearInput * motorInput * maxAcceleration * dt;
		speed = Mathf.MoveTowards(speed, 0, (brakeInput + handbrakeInput) * maxBrake * dt);

		rigidbody.velocity = transform.forward * speed;
		rigidbody.angularVelocity = new Vector3(0, steerInput * speed * steerRate, 0);
	}
}
