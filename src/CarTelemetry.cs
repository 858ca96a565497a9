/*
 * Records and prints the Target car's speed, gear and four driver inputs. While Enabled and a
 * Target is set, Update appends one six-value sample per frame to a history capped at curveFrames.
 * OnGUI prints a summary of the current values, then, with Curves on, one line per value listing
 * its history oldest first.
 */
using UnityEngine;
using System.Collections.Generic;

// Shows the Target car's speed, gear and inputs, and with Curves on, those values over the last
// frames.
public class CarTelemetry : MonoBehaviour
{
	public bool				Enabled = false;
	public bool				Curves = false;
	public CarControl		Target;
	public int				curveFrames = 5;

	static string[]			Names = { "speed", "gear", "steer", "motor", "brake", "handbrake" };
	private List<float[]>	m_History = new List<float[]>();

	float[] Values ()
	{
		return new float[] { Target.rigidbody.velocity.magnitude, Target.gearInput, Target.steerInput, Target.motorInput, Target.brakeInput, Target.handbrakeInput };
	}

	public void Update ()
	{
		if (!Enabled || !Target) return;

		m_History.Add(Values());
		// With curveFrames 5, the sixth Add makes six samples and RemoveAt(0) drops the oldest, so
		// a curve line lists at most five values.
		if (m_History.Count > curveFrames) m_History.RemoveAt(0);
	}

	public void OnGUI ()
	{
		if (!Enabled || !Target) return;

		float[] values = Values();
		GUI.Label(new Rect(10, 10, 600, 20), string.Format("Telemetry {0}: {1:0.0} m/s gear {2} steer {3:0.00} motor {4:0.00} brake {5:0.00} handbrake {6:0.00}",
			Target.gameObject.name, values[0], Target.getGear(), values[2], values[3], values[4], values[5]));

		if (!Curves) return;
		for (int i = 0; i < Names.Length; i++)
		{
			string curve = Names[i] + ":";
			foreach (float[] frame in m_History) curve += string.Format(" {0:0.00}", frame[i]);
			GUI.Label(new Rect(10, 30 + 20 * i, 600, 20), curve);
		}
	}
}
