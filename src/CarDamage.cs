using UnityEngine;

// Dents the car in a collision; DoBounce restores it undamaged
public class CarDamage : MonoBehaviour
{
	public bool				noDamage = false;

	[System.NonSerialized] public float damage = 0;	// the sum of the collision speeds

	public void OnCollisionEnter (Collision collision)
	{
		if (!noDamage) damage += collision.relativeVelocity.magnitude;
	}

	public void DoBounce ()
	{
		damage = 0;
	}
}
