using UnityEngine;
using UnityEngine.UI;
 
// This script is the coordinator for the car script package, taking input from 
// the player and feeding it to the selected CarControl object
[System.Serializable]
public class CarMain : MonoBehaviour
{
	public CarControl[]		Cars;
	public int				startupCar = 0;
	public CameraControl	MainCamera;
	public Light            MainLight;
	
	private bool			reverseRequiresStop = true;
	
	private Rigidbody		Payload;
	public float			slowTime = 0.25f;
	private bool			showHelp = false;
	private bool            guiEnabled = true;
	
	private GUIStyle		BigTextStyle;
	private GUIStyle		TextStyle;
	private GUIStyle		BoxStyle;
	
	private GUISkin			guiSkin;
	
	public bool				testMode = false;
	
	private int				m_currentCar = 0;
	private CarControl		m_Car;
	private CarTelemetry	m_CarTelemetry;
	private CarSettings		m_CarSettings;
	private CarCameras		m_CarCameras;
	private CarSound		m_CarSound;
	
	private CarControl		m_SecondaryCar = null;
	
	private bool			m_bBrakeRelease = false;

	// Controller
	[System.NonSerialized] static float steerValue = 0;
	[System.NonSerialized] static float forwardValue = 0;
	[System.NonSerialized] static float reverseValue = 0;
	[System.NonSerialized] static float handbrakeValue = 0;

	// Debug Controller
	[System.NonSerialized] public static bool debugBool = false; // Debug is toggled


	// Button Controller
	bool ButtonGUIForwardBoolean = false;
	bool ButtonGUIReverseBoolean = false;
	[System.NonSerialized] static bool ButtonGUILeftBoolean = false;
	[System.NonSerialized] static bool ButtonGUIRightBoolean = false;
	[System.NonSerialized] static bool ButtonGUIHandBrakeBoolean = false;

	[System.NonSerialized] static float ButtonGUIForwardValue = 0;
	[System.NonSerialized] static float ButtonGUIReverseValue = 0;
	[System.NonSerialized] static float ButtonGUILeftValue = 0;
	[System.NonSerialized] static float ButtonGUIRightValue = 0;
	[System.NonSerialized] static float ButtonGUIHandBrakeValue = 0;

	// TextOption
	Text OptionMenuABSButtonText;
	Text OptionMenuTCButtonText;
	Text OptionMenuESPButtonText;
	Text OptionMenu4x4ButtonText;
	Text OptionMenuStyleButtonText;


	// TextPlay
	Text TextSpeed ;
	Text TextGear ;
	Text TextMoney ;
	Text TextHelp ;


	/// <summary>
	/// These are static, so money and the unit setting keep their values when a scene is reloaded
	/// with R or Exit. They are shared by every CarMain.
	/// </summary>
	[System.NonSerialized] public static int money = 10000;
	[System.NonSerialized] static float GEARSPEEDMIN = 0.2f;
	[System.NonSerialized] static bool kmphBool = true;
	[System.NonSerialized] static int choosed = 1;





	// Controller Prefabs

	[System.NonSerialized] static GameObject ButtonControllerCanvas;
	[System.NonSerialized] static GameObject AccelerationControllerCanvas;
	[System.NonSerialized] static GameObject JoystickControllerCanvas;
	[System.NonSerialized] static GameObject WheelControllerCanvas;
	[System.NonSerialized] static Vector2 joyInput;
	[System.NonSerialized] static Material brakeLightMaterial;



	public CarControl getSelectedCar()
	{
		return Cars[m_currentCar];
	}
	
	// Use this for initialization
	public void  Start ()
	{
		
		m_CarTelemetry = GetComponent(typeof(CarTelemetry)) as CarTelemetry;
		m_currentCar = startupCar;
		
		if (m_currentCar >= Cars.Length) m_currentCar = Cars.Length - 1;
		
		// Every car is parked first so that only the selected one has its fixed cameras shown and
		// ABS active.
		for (int i = 0; i < Cars.Length; i++) DisableCar(Cars[i]);
		SelectCar(Cars[m_currentCar]);

		debugBool = testMode;
		if (GameObject.Find ("/CanvasEdy") != null) { // Only if the Canvas Edy is available

			OptionMenuABSButtonText = GameObject.Find ("/CanvasEdy/ButtonOptionMenu/Button 1/Text").GetComponent <Text>();
			OptionMenuTCButtonText = GameObject.Find ("/CanvasEdy/ButtonOptionMenu/Button 2/Text").GetComponent <Text>();
			OptionMenuESPButtonText = GameObject.Find ("/CanvasEdy/ButtonOptionMenu/Button 3/Text").GetComponent <Text>();
			OptionMenu4x4ButtonText = GameObject.Find ("/CanvasEdy/ButtonOptionMenu/Button 4/Text").GetComponent <Text>();
			OptionMenuStyleButtonText = GameObject.Find ("/CanvasEdy/ButtonOptionMenu/Button 5/Text").GetComponent <Text>();

			TextSpeed = GameObject.Find ("/CanvasEdy/TextSpeed").GetComponent <Text>();
			TextGear =  GameObject.Find ("/CanvasEdy/TextGear").GetComponent <Text>();
			TextMoney = GameObject.Find ("/CanvasEdy/TextMoney").GetComponent <Text>();
			TextHelp =  GameObject.Find ("/CanvasEdy/TextHelp").GetComponent <Text>();

			TextHelp.text = "GO !";
			TextHelp.GetComponent <Animation>().Play ();
			TextMoney.text = string.Format("{0} $", money);
			TextMoney.GetComponent <Animation>().Play ();

			// PlayerPrefs returns 0 when the key was never saved, and 0 matches none of the
			// controller branches in SendInput.
			choosed = PlayerPrefs.GetInt("ControllerChoosed");

			ButtonControllerCanvas = GameObject.Find ("/CanvasEdy/ButtonController");
			AccelerationControllerCanvas = GameObject.Find ("/CanvasEdy/AccelerationController");
			JoystickControllerCanvas = GameObject.Find ("/CanvasEdy/JoystickController");
			WheelControllerCanvas = GameObject.Find ("/CanvasEdy/WheelController");

		} else guiEnabled = false; // Without the canvas OnGUI has no texts to keep

		if (debugBool == true) {
			choosed = 1;
		}
	}
	
	public void Update ()
	{
		
		// Send input to the selected car object.
		if (m_CarSettings.externalInput == false) m_bBrakeRelease = SendInput(m_Car, reverseRequiresStop, m_bBrakeRelease);
		
		    bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
 
		
		if (Input.GetKeyDown(KeyCode.Escape)) Debug.Log("Exit");
		if (Input.GetKeyDown(KeyCode.P)) Debug.Break();
		
		// Any time scale below 1 counts as slowed, so T always returns to normal speed from there.
		if (Input.GetKeyDown(KeyCode.T))
			if (Time.timeScale < 1.0f) Time.timeScale = 1.0f;
			else Time.timeScale = slowTime;
			
		if (Input.GetKeyDown(KeyCode.E) && Payload) Payload.rigidbody.AddForce(new Vector3(0,6,0), ForceMode.VelocityChange);
		
		if (Input.GetKeyDown(KeyCode.R))
		    if (!shift) Application.LoadLevel(0);
		
		if (Input.GetKeyDown(KeyCode.PageUp)) SwitchCar(-1);
		if (Input.GetKeyDown(KeyCode.PageDown)) SwitchCar(1);
		// The car is stopped, kept at its heading only, and lifted 1.6 units so it drops back onto
		// its wheels.
		if (Input.GetKeyDown(KeyCode.Return))
		{
			m_Car.rigidbody.velocity = Vector3.zero;
			m_Car.rigidbody.angularVelocity = Vector3.zero;
			
			m_Car.transform.localEulerAngles =  new Vector3(0, m_Car.transform.localEulerAngles.y, 0);
			m_Car.transform.position = m_Car.transform.position + new Vector3(0,1.6f,0);
		}
		
		// Shift+R repairs without charging money, while R alone reloads the first scene.
		if (Input.GetKeyDown(KeyCode.R)) if (shift)
		{
		    CarDamage crash = m_Car.GetComponent(typeof(CarDamage)) as CarDamage; if (crash) crash.DoBounce();
		}
		
		// Set options
		if (Input.GetKeyDown(KeyCode.Alpha1)) m_CarSettings.abs = !m_CarSettings.abs;
		if (Input.GetKeyDown(KeyCode.Alpha2)) m_CarSettings.tc = !m_CarSettings.tc;
		if (Input.GetKeyDown(KeyCode.Alpha3)) m_CarSettings.esp = !m_CarSettings.esp;
		if (Input.GetKeyDown(KeyCode.Alpha4)) m_CarSettings.tractionAxle++;
		if (Input.GetKeyDown(KeyCode.Alpha5)) m_CarSettings.stabilizerMode++;
		if (Input.GetKeyDown(KeyCode.I)) m_CarSettings.externalInput = !m_CarSettings.externalInput;

		if (MainCamera) {
			if (Input.GetKeyDown(KeyCode.C)) MainCamera.Next();
			if (Input.GetKeyDown(KeyCode.F1)) MainCamera.SwitchTo(0);
			if (Input.GetKeyDown(KeyCode.F2)) MainCamera.SwitchTo(1);
			if (Input.GetKeyDown(KeyCode.F3)) MainCamera.SwitchTo(2);
			if (Input.GetKeyDown(KeyCode.F4)) MainCamera.SwitchTo(3);
			if (Input.GetKeyDown(KeyCode.F5)) MainCamera.SwitchTo(4);
			if (Input.GetKeyDown(KeyCode.F6)) MainCamera.SwitchTo(5);
			if (Input.GetKeyDown(KeyCode.M)) MainCamera.ToggleMap();
			if (Input.GetKeyDown(KeyCode.N)) MainCamera.showMirrors = ! MainCamera.showMirrors;
		}
		
		if (Input.GetKeyDown(KeyCode.V)) m_CarCameras.Next();
		if (m_CarTelemetry)
			if (Input.GetKeyDown(KeyCode.B)) 
				if (!shift) m_CarTelemetry.Enabled = ! m_CarTelemetry.Enabled;
				else m_CarTelemetry.Curves = ! m_CarTelemetry.Curves;
		
		// Escape both logs "Exit" and toggles the help flag.
		if (Input.GetKeyDown(KeyCode.H) || Input.GetKeyDown(KeyCode.Escape)) showHelp = !showHelp;
		
		if (Input.GetKeyDown(KeyCode.F12)) if (MainLight.light.shadows != LightShadows.None) { MainLight.light.shadows = LightShadows.None; MainCamera.enableImageEffects = false; } else { MainLight.light.shadows = LightShadows.Soft; MainCamera.enableImageEffects = true; }
		
		
		// These 0/1 values are set after SendInput has already run this frame. A button press
		// therefore reaches the car on the following frame.
		if (ButtonGUIForwardBoolean == true) ButtonGUIForwardValue = 1 ; else ButtonGUIForwardValue = 0 ;
		if (ButtonGUIReverseBoolean == true) ButtonGUIReverseValue = 1; else ButtonGUIReverseValue = 0; 
		if (ButtonGUILeftBoolean == true) ButtonGUILeftValue = 1; else ButtonGUILeftValue = 0;
		if (ButtonGUIRightBoolean == true) ButtonGUIRightValue = 1 ; else ButtonGUIRightValue = 0 ;
		if (ButtonGUIHandBrakeBoolean == true)  ButtonGUIHandBrakeValue= 1;  else ButtonGUIHandBrakeValue = 0;
	
	}
	
	
	// Button Controller
	public void ButtonGUIReverse (bool down) { ButtonGUIReverseBoolean = down; }
	public void ButtonGUIForward (bool down) {  ButtonGUIForwardBoolean = down; }
	public void ButtonGUILeft (bool down) {  ButtonGUILeftBoolean = down; }
	public void ButtonGUIRight (bool down) { ButtonGUIRightBoolean = down; }
	public void ButtonGUIHandBrake (bool down) {  ButtonGUIHandBrakeBoolean = down;}
	// Button Option Menu
	public void ButtonGUIOptionABS () {m_CarSettings.abs = !m_CarSettings.abs;}
	public void ButtonGUIOptionTC () {m_CarSettings.tc = !m_CarSettings.tc;}
	public void ButtonGUIOptionESP () {m_CarSettings.esp = !m_CarSettings.esp;}
	public void ButtonGUIOptionFour () {m_CarSettings.tractionAxle++;}
	public void ButtonGUIOptionStyle () {m_CarSettings.stabilizerMode++;}
	// Game buttons
	public void ButtonGUIGameExit () { Application.LoadLevel ("Start"); }
	public void ButtonGUIGameReturn () {
		m_Car.rigidbody.velocity = Vector3.zero;
		m_Car.rigidbody.angularVelocity = Vector3.zero;		
		m_Car.transform.localEulerAngles =  new Vector3(0, m_Car.transform.localEulerAngles.y, 0);
		m_Car.transform.position = m_Car.transform.position + new Vector3(0,1.6f,0);
			}
	/// <summary>
	/// A repair costs 200 and needs at least that much money. A car flagged noDamage, or one
	/// without CarDamage, is neither repaired nor charged, and no message is shown.
	/// </summary>
	public void ButtonGUIGameRepair () {
		if (money >= 200) {
		CarDamage crash = m_Car.GetComponent(typeof(CarDamage)) as CarDamage;
		if (crash && crash.noDamage != true) {
			crash.DoBounce();
			money-=200;
				TextHelp.text = "Repaired -200$";
				TextHelp.GetComponent <Animation>().Play ();
				TextMoney.text = string.Format("{0} $", money);
				TextMoney.GetComponent <Animation>().Play ();

		}} else {
			TextHelp.text = "No enought money $.";
			TextHelp.GetComponent <Animation>().Play ();
			TextMoney.text = string.Format("{0} $", money);
			TextMoney.GetComponent <Animation>().Play ();
		}

	}
	public void ButtonGUIGameCamera () {this.MainCamera.Next();   }
	public void ButtonGUIGameNextCar () { 	if (MainCamera) this.MainCamera.SwitchTo(0);  SwitchCar(1); }
	public void SwitchKMPHtoMPH () { if (kmphBool == true) kmphBool = false; else kmphBool = true;}

	// Joy input
	public void JoyInput (Vector2 input) {
		joyInput = input;
	}

	// One Sec Timer
	public void ReduceMoneySeconds () {
		money--;
	}
	
	// Switch car 
	public void SwitchCar(int iDir)
	{
		// Switching needs at least two cars. The sign of iDir picks the step, so any positive
		// value moves by one, and Mathf.Sign(0) gives 1. The index wraps at both ends.
		if (Cars.Length < 2) return;
		
		DisableCar(Cars[m_currentCar]);
		
		m_currentCar += (int)Mathf.Sign(iDir);
		if (m_currentCar < 0) m_currentCar = Cars.Length-1;
		else if (m_currentCar >= Cars.Length) m_currentCar = 0;
		
		SelectCar(Cars[m_currentCar]);
	}

	
	// Disable the specified car and its user input gathering
	public static void DisableCar(CarControl Car)
	{
		// A car that is not selected gets no throttle and full brake. ABS is bypassed for it until
		// SelectCar clears the flag.
		CarCameras CarCameras = Car.GetComponent(typeof(CarCameras)) as CarCameras; 
		CarCameras.showFixedCams = false;
		Car.motorInput = 0;
        Car.brakeInput = 1;
        CarSettings settings = Car.GetComponent(typeof(CarSettings)) as CarSettings;
        if (settings) settings.bypassABS = true;
		Car.readUserInput = false;
	}

	// Select the specified car
	public void SelectCar(CarControl Car)
	{
		// This must run before m_CarCameras is reassigned below, because the previous car's
		// look-at point becomes the camera's second target. On the first call from Start m_Car is
		// still null, so there is no secondary car.
		if (m_Car)
		{
			if (MainCamera) MainCamera.Target2 = m_CarCameras.CameraLookAtPoint;
			m_SecondaryCar = m_Car;
		}
		
		m_Car = Car;
		
		m_CarSettings = m_Car.GetComponent(typeof(CarSettings)) as CarSettings;
		m_CarCameras = m_Car.GetComponent(typeof(CarCameras)) as CarCameras;
		m_CarSound = m_Car.GetComponent(typeof(CarSound)) as CarSound;
		
		if (MainCamera) MainCamera.Target = m_Car.transform;
		
		m_CarCameras.showFixedCams = true;
		m_CarSettings.bypassABS = false;
		
		if (m_CarTelemetry) m_CarTelemetry.Target = Car;


		// brakeLightMaterial is static and is only replaced when the new car has a material. A car
		// without one leaves the previous car's material in use.
		if (m_Car.brakeLightMaterial != null) brakeLightMaterial = m_Car.brakeLightMaterial;

	}

	public static void BrakeLightOnOff () {

		// The light intensity follows the reverse pedal value (2.5 at 0.1 or above, 0.5
		// otherwise), not the brake sent to the car. It does nothing until a car with a brake
		// light material has been selected.
		if (reverseValue >= 0.1f && brakeLightMaterial != null) brakeLightMaterial.SetFloat("_Intensity", 2.5f) ; else if (brakeLightMaterial != null) brakeLightMaterial.SetFloat("_Intensity", 0.5f);

	}
	
	// Gather input data for forces and throttle. Check for reverse gear
	public static bool SendInput(CarControl Car, bool reverseRequiresStop, bool brakeRelease)
	{	
		if (debugBool == true) {
			
			if (ButtonControllerCanvas != null && AccelerationControllerCanvas != null && JoystickControllerCanvas != null && WheelControllerCanvas != null) {
				ButtonControllerCanvas.gameObject.SetActive(false);
				AccelerationControllerCanvas.gameObject.SetActive(false);
				JoystickControllerCanvas.gameObject.SetActive(false);
				WheelControllerCanvas.gameObject.SetActive(false);
			}
			
			steerValue = Mathf.Clamp(Input.GetAxis ("Horizontal"), -1 , 1);
			forwardValue = Mathf.Clamp(Input.GetAxis ("Vertical"), 0 , 1);
			// Only the negative half of the vertical axis is used, with its sign flipped. An axis
			// value of -0.6 gives reverseValue 0.6 and forwardValue 0.
			reverseValue = -1*Mathf.Clamp(Input.GetAxis ("Vertical"), -1 , 0);
			handbrakeValue = Mathf.Clamp(Input.GetAxis ("Jump"), 0 , 1);
			
			BrakeLightOnOff();
		} else {
			if (choosed == 1) {
				if (ButtonControllerCanvas != null && AccelerationControllerCanvas != null && JoystickControllerCanvas != null && WheelControllerCanvas != null) {
				ButtonControllerCanvas.gameObject.active = true;
				AccelerationControllerCanvas.gameObject.active = false;
				JoystickControllerCanvas.gameObject.active = false;
				WheelControllerCanvas.gameObject.active = false;
				}

				// Steering moves 0.1 per call, so it takes 10 calls to go from centre to full
				// lock. Right wins over left when both are held, and the wheel returns to centre
				// when neither is held.
				if (ButtonGUIRightBoolean == true) steerValue = Mathf.MoveTowards(steerValue, 1f, 0.1f) ; else	if (ButtonGUILeftBoolean == true) steerValue = Mathf.MoveTowards(steerValue, -1f, 0.1f);	else steerValue = Mathf.MoveTowards(steerValue, 0 , 0.1f) ;
				forwardValue    = ButtonGUIForwardValue ;
				reverseValue    = ButtonGUIReverseValue ;
				handbrakeValue   = ButtonGUIHandBrakeValue ;
				BrakeLightOnOff();
			} else if (choosed == 2) {
				if (ButtonControllerCanvas != null && AccelerationControllerCanvas != null && JoystickControllerCanvas != null && WheelControllerCanvas != null) {
				ButtonControllerCanvas.gameObject.active = false;
				AccelerationControllerCanvas.gameObject.active = true;
				JoystickControllerCanvas.gameObject.active = false;
				WheelControllerCanvas.gameObject.active = false;
				}
				// The tilt reading is used as the steering value without clamping.
				steerValue = Input.acceleration.x ;
				forwardValue    = ButtonGUIForwardValue ;
				reverseValue    = ButtonGUIReverseValue ;
				handbrakeValue   = ButtonGUIHandBrakeValue ;
				BrakeLightOnOff();
			} else if (choosed == 3) {
				if (ButtonControllerCanvas != null && AccelerationControllerCanvas != null && JoystickControllerCanvas != null && WheelControllerCanvas != null) {
				ButtonControllerCanvas.gameObject.active = false;
				AccelerationControllerCanvas.gameObject.active = false;
				JoystickControllerCanvas.gameObject.active = true;
				WheelControllerCanvas.gameObject.active = false;
				}
				// The joystick and wheel modes both steer from the x component stored by JoyInput.
				steerValue = joyInput.x;
				forwardValue    = ButtonGUIForwardValue ;
				reverseValue    = ButtonGUIReverseValue ;
				handbrakeValue   = ButtonGUIHandBrakeValue ;
				BrakeLightOnOff();
			} else if (choosed == 4) {
				if (ButtonControllerCanvas != null && AccelerationControllerCanvas != null && JoystickControllerCanvas != null && WheelControllerCanvas != null) {
				ButtonControllerCanvas.gameObject.active = false;
				AccelerationControllerCanvas.gameObject.active = false;
				JoystickControllerCanvas.gameObject.active = false;
				WheelControllerCanvas.gameObject.active = true;
				}



				steerValue = joyInput.x;
				forwardValue    = ButtonGUIForwardValue ;
				reverseValue    = ButtonGUIReverseValue ;
				handbrakeValue   = ButtonGUIHandBrakeValue ;
				BrakeLightOnOff();
			}

		
		}


		float forwardSpeed = Vector3.Dot(Car.rigidbody.velocity, Car.transform.forward);
		float sideSpeed = Vector3.Dot(Car.rigidbody.velocity, Car.transform.right);
		
		// The angular speed is not squared, so the check below compares it directly with 0.2
		// rad/s. The side speed is squared on the next lines, so its limit is also about 0.45 m/s.
		float mag = Car.rigidbody.angularVelocity.magnitude;
		// Squaring the forward speed means the comparisons below against GEARSPEEDMIN (0.2) treat
		// the car as stopped below about 0.45 m/s, since 0.45 * 0.45 ≈ 0.2. Forward and backward
		// motion count the same.
		float sqrMagnitude = forwardSpeed * forwardSpeed; // magnitude without needing to sqrt
		sideSpeed *= sideSpeed;
		
		// Determine the appropriate amounts of throttle, brakes, reverse, and gear up/down if needed
		float myForwardAxis = 0;
		float myReverseAxis = 0;
		if (reverseRequiresStop)
		{
			// When GEARSPEEDMIN or greater, you need to hit the down arrow in order to go into reverse.
			// This mode uses brakeRelease to help it in addition to the current desired gear to determine
			// what it's doing. The algorithm is very simple but it may not generalize to all situations.
			
			// First, see if we are in the right gear for our input. This verification leaves the value of
			// brakeRelease alone in most cases to give stability in mis-matched gearing transitions.
			
			// If reverse speed, velocity norm, and inputs are all zero then we are ready to!
			if (sqrMagnitude < GEARSPEEDMIN && forwardValue == 0 && reverseValue == 0) 
			{
				// Brake release is armed only when the car is nearly stopped and neither pedal is
				// pressed. Neutral is selected until a pedal picks a direction.
				brakeRelease = true;
				Car.gearInput = 0;
			}
			
			if (brakeRelease)
			{
				if (sqrMagnitude < GEARSPEEDMIN)
				{
					// Not really moving forward for sure.
					if (reverseValue > 0) Car.gearInput = -1;
					// Forward is checked after reverse, so holding both pedals from a standstill
					// selects first gear.
					if (forwardValue > 0) Car.gearInput = 1;
				}
				else if (sideSpeed < GEARSPEEDMIN && mag < GEARSPEEDMIN)
				{
					// Make sure that the car gets put into the right gear for the input state we are in.
					if (forwardSpeed > 0 && Car.gearInput <= 0)
					{	// Car is facing forward but not moving forward and gear is not positive force it into
						// a good 1 gear state if any forward input by user.
						if (forwardValue > 0 || reverseValue > 0) Car.gearInput = 1;
					}
					// This only runs with brake release armed and the car barely sliding or
					// turning. It puts the gear back in line with the direction the car is rolling
					// once a pedal is pressed.
					if (forwardSpeed < 0 && Car.gearInput >= 0)
					{	// Car is facing reverse but not moving reverse and gear is not negative, force it into
						// a good -1 gear state if any reverse input by user.
						if (forwardValue > 0 || reverseValue > 0) Car.gearInput = -1;
					}
				}
			}

		
			
			// Now we are ready for business in using the current gear state and brakeRelease to process the
			// inputs correctly.

			if (Car.gearInput < 0) // Reverse
			{
				// In reverse gear the pedals swap: the reverse pedal drives the motor and the
				// forward pedal becomes the brake. Any brake input then clears brake release
				// below.
				myForwardAxis = reverseValue;
				myReverseAxis = forwardValue;
			} 
			else // Regular forward
			{
				myForwardAxis = forwardValue;
				myReverseAxis = reverseValue;
			}
			
			// Now afte computation is complete, if you aren't releasing the brakes then you should turn
			// off brake release mode.
			if (myReverseAxis > 0) brakeRelease = false;
		}
		else
		{
			// Only pay attention to the Reverse key. Many games, like Need For Speed II on the PS, do not require 
			// you hit the down arrow to shift into reverse while in gear. You just need to apply back force.
			// This is analogous to the =brakeRelease is always on= mode but may be a little more intuitive to players.
			
			// When the vehicle is moving forward, you just need to hit the braking key, regardless.
			if (forwardSpeed > GEARSPEEDMIN) 
			{
				// In this mode the threshold is compared with the raw forward speed, so it means
				// 0.2 m/s, not the squared value used above.
				Car.gearInput = 1;
				myForwardAxis = forwardValue;
				myReverseAxis = reverseValue;
			} 
			else 
			// At this point we are basically stopped, so we can easily shift to reverse gear or forward gear, whichever key is hit
			// on a one shot. The reverse value is used. The state itself will not shift you by itself but it will set you
			// up in a good state to send throttle next step. 
			if (forwardSpeed <= GEARSPEEDMIN && reverseValue > GEARSPEEDMIN)
			{
				// From a near stop the reverse pedal shifts straight into reverse and drives the
				// motor with no brake applied.
				Car.gearInput = -1;
				myForwardAxis = reverseValue;
				myReverseAxis = 0;
			}
			else
			if (forwardValue > GEARSPEEDMIN && reverseValue <= 0)
			{
				Car.gearInput = 1;
				myForwardAxis = forwardValue;
				myReverseAxis = 0;
			}
			else
			if (forwardValue > GEARSPEEDMIN)
				Car.gearInput = 1;
			else if (reverseValue > GEARSPEEDMIN) Car.gearInput = -1; else Car.gearInput = 0;
			// Brake release is never kept in this mode, so the value returned is always false.
			brakeRelease = false;
		}

		// Send the input through the axes from Project Settings Input Manager
		Car.steerInput = steerValue ;
		Car.motorInput = myForwardAxis;
		Car.brakeInput = myReverseAxis;
		Car.handbrakeInput = handbrakeValue ;

		// The caller has to keep this value and pass it back on the next call. Update does this
		// through m_bBrakeRelease, which is how the stop-then-reverse state carries from one frame
		// to the next.
		return brakeRelease;
	}
	
	// Create a Screen Space rectangle
	private Rect ScrRect(float x, float y, float wd, float ht)
	{
		// The arguments are fractions of the screen. (0.5, 0.5, 0.25, 0.1) on a 1920x1080 screen
		// gives x 960, y 540, width 480, height 108.
		return new Rect(x * Screen.width, y * Screen.height, wd * Screen.width, ht * Screen.height);
	}
	
	
	
	// Helper for drawing text
	// full screen rectangle, string, GUIStyle, basecolor
	private void GUIBoxedText(Rect pos, string text, GUIStyle textStyle, Color textColor)
	{
		GUI.Box(pos, string.Empty);
		// The style is shared between calls, so its colour is put back after drawing.
		Color oldColor = textStyle.normal.textColor;
		
		textStyle.normal.textColor = textColor;
		
		GUI.Label(pos, text, textStyle);
		textStyle.normal.textColor = oldColor;
	}
	
	public void OnGUI()
	{
		if (guiEnabled == false) return;
		GUI.skin = guiSkin;

		CarControl Car = getSelectedCar();
		
		// Only the speed in the car's forward/right plane is shown, and vertical motion is
		// ignored.
		float fSpeed = new Vector2(Vector3.Dot(Car.rigidbody.velocity, Car.transform.forward),Vector3.Dot(Car.rigidbody.velocity, Car.transform.right)).magnitude;
		string gear = null;
		int currentGear = 0;
		
		// CarSound's gear is preferred when that component exists. Otherwise the gear is read from
		// the car itself.
		if (m_CarSound) {
			currentGear = m_CarSound.currentGear;
			
			if (currentGear > 0) gear = currentGear.ToString();
			else if (currentGear < 0) gear = "R";
			else gear = "N";
		}
		else {
			currentGear = Car.gearInput;
			gear = Car.getGear();
		}

			// The value is in m/s: 10 m/s shows as 36 km/h or 22 mph. The "0." format rounds to
			// whole units.
			if (kmphBool == true) 		TextSpeed.text = string.Format("{0:0.} km/h", (fSpeed * 3.6f)); else	TextSpeed.text = string.Format("{0:0.} mph", (fSpeed * 2.237f)); // mph and kpm/h switch
			TextGear.text = string.Format("Gear: {0}", gear);

		if (m_CarSettings.abs) {
			OptionMenuABSButtonText.color = Color.green;
			OptionMenuABSButtonText.text = "ABS\nOn";
		} else if (m_CarSettings.abs != true) {
			OptionMenuABSButtonText.color = Color.red;
			OptionMenuABSButtonText.text = "ABS\nOff";
		}


		if (m_CarSettings.tc) {
			OptionMenuTCButtonText.color = Color.green;
			OptionMenuTCButtonText.text = "TC\nOn";
		} else if (m_CarSettings.tc != true) {
			OptionMenuTCButtonText.color = Color.red;
			OptionMenuTCButtonText.text = "TC\nOff";
		}


		if (m_CarSettings.esp) {
			OptionMenuESPButtonText.color = Color.green;
			OptionMenuESPButtonText.text = "ESP\nOn";
		} else if (m_CarSettings.esp != true) {
			OptionMenuESPButtonText.color = Color.red;
			OptionMenuESPButtonText.text = "ESP\nOff";
		}

		if (m_CarSettings.hasTractionModes > 0) {
			OptionMenu4x4ButtonText.color = Color.green;
			OptionMenu4x4ButtonText.text = m_CarSettings.getTractionAxleStr();
		} else  {
			OptionMenu4x4ButtonText.color = Color.grey;
			OptionMenu4x4ButtonText.text = "Normal";
		}


		if (m_CarSettings.hasVariableStabilizer) {
			OptionMenuStyleButtonText.color = Color.green;
			OptionMenuStyleButtonText.text = m_CarSettings.getStabilizerModeShortStr();
		} else {
			OptionMenuStyleButtonText.color = Color.grey;
			OptionMenuStyleButtonText.text = "Normal";
		}


	}

}
