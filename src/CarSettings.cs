using UnityEngine;

// The driving aids and modes of one car, switched from CarMain's keys and option buttons
public class CarSettings : MonoBehaviour
{
	public bool				abs = true;
	public bool				tc = true;
	public bool				esp = true;
	public bool				bypassABS = false;
	public bool				externalInput = false;

	// How many of the traction modes below the car switches among; 0 for none
	public int				hasTractionModes = 0;
	public bool				hasVariableStabilizer = false;

	static string[]			TractionAxleStr = { "RWD", "FWD", "4x4" };
	static string[]			StabilizerModeStr = { "Comfort", "Sport", "Offroad" };

	private int				m_tractionAxle = 0;
	private int				m_stabilizerMode = 0;

	// CarMain only increments these: past the car's last mode they go back to the first.
	public int tractionAxle
	{
		get { return m_tractionAxle; }
		set { m_tractionAxle = hasTractionModes > 0 ? value % hasTractionModes : 0; }
	}

	public int stabilizerMode
	{
		get { return m_stabilizerMode; }
		set { m_stabilizerMode = hasVariableStabilizer ? value % StabilizerModeStr.Length : 0; }
	}

	public string getTractionAxleStr () { return TractionAxleStr[m_tractionAxle]; }
	public string getStabilizerModeShortStr () { return StabilizerModeStr[m_stabilizerMode]; }
}
