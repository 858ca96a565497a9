/*
 * Drives the game through Program's Begin and Frame and checks what CarMain makes of each input
 * line, covering car selection and parking, each controller, keyboard driving, displays, aids,
 * repair and money, reloads, cameras, telemetry and toggles. Begin restores CarMain's static
 * fields from a snapshot and resets Input, time scale and controller choice before it builds the
 * scene. Run feeds lines as frames and refreshes Game, since a reload replaces it. The Game
 * collection keeps these tests from running in parallel over the shared static state.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each job of ../shared/JOBS.md driven through the start program's scene and frame. CarMain's
// statics carry from scene to scene, so every test starts from the values of a fresh run.
[Collection("Game")]
public class JobTests
{
	CarMain Game;
	CarControl Car1 { get { return Game.Cars[0]; } }
	CarControl Car2 { get { return Game.Cars[1]; } }

	static readonly FieldInfo[] Statics = typeof(CarMain).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
	/// <summary>
	/// Taken when JobTests is first initialized; Begin writes these values back before it builds
	/// each scene.
	/// </summary>
	static readonly object[] Fresh = Array.ConvertAll(Statics, f => f.GetValue(null));

	void Begin (params string[] args)
	{
		for (int i = 0; i < Statics.Length; i++) Statics[i].SetValue(null, Fresh[i]);
		Input.axes.Clear();
		Input.acceleration = Vector3.zero;
		Time.timeScale = 1;
		// 0 picks no controller; Begin with no arguments leaves it at 0, and the controller test
		// relies on that to show that no controller takes no input.
		PlayerPrefs.SetInt("ControllerChoosed", 0);
		Game = Program.Begin(args);
	}

	string Run (params string[] lines)
	{
		string seen = null;
		// Returns the summary of the last line only; with no lines it returns null.
		foreach (string line in lines) seen = Program.Frame(line);
		Game = Program.Game;
		return seen;
	}

	static string Label (string path) { return GameObject.Find("/CanvasEdy/" + path).GetComponent<Text>().text; }
	static Color LabelColor (string path) { return GameObject.Find("/CanvasEdy/" + path).GetComponent<Text>().color; }
	static bool Shown (string canvas) { return GameObject.Find("/CanvasEdy/" + canvas).active; }

	static string Output (Action action)
	{
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		// Restores the real console even when the action throws, so a failed assertion does not
		// swallow later output.
		try { action(); } finally { Console.SetOut(console); }
		return output.ToString();
	}

	[Fact]
	public void Start_SelectsFirstCarParksTheOthersAndGreets ()
	{
		Begin("test");
		Run("");
		Assert.Same(Car1, Game.getSelectedCar());
		// Car 2 is parked: no motor, full brake, bypassABS set, no fixed cameras and no user
		// input.
		Assert.Equal(new object[] { 0f, 1f, true, false, false },
			new object[] { Car2.motorInput, Car2.brakeInput, Car2.GetComponent<CarSettings>().bypassABS, Car2.GetComponent<CarCameras>().showFixedCams, Car2.readUserInput });
		Assert.False(Car1.GetComponent<CarSettings>().bypassABS);
		Assert.True(Car1.GetComponent<CarCameras>().showFixedCams);
		Assert.Equal("GO !", Label("TextHelp"));
		Assert.Equal("10000 $", Label("TextMoney"));
		Assert.False(Shown("ButtonController") || Shown("AccelerationController") || Shown("JoystickController") || Shown("WheelController"));

		// A scene without the canvas starts and runs its frames with no texts to keep
		GameObject.scene.Remove(GameObject.Find("/CanvasEdy"));
		// Called directly, so this part passes as long as Start, Update and OnGUI do not throw.
		CarMain bare = new GameObject("Bare").AddComponent<CarMain>();
		bare.Cars = Game.Cars;
		bare.Start();
		bare.Update();
		bare.OnGUI();
	}

	[Fact]
	public void Start_ShowsTheChosenControllerOnlyAndNoneTakesNoInput ()
	{
		Begin("2");
		Run("");
		Assert.Equal(new bool[] { false, true, false, false }, new bool[] { Shown("ButtonController"), Shown("AccelerationController"), Shown("JoystickController"), Shown("WheelController") });

		Begin();
		// Three frames of a forward button and tilt leave motor and steer at 0 when no controller
		// was chosen.
		Run("ButtonGUIForward=true Tilt=0.5", "", "");
		Assert.Equal(0, Car1.motorInput);
		Assert.Equal(0, Car1.steerInput);
	}

	[Fact]
	public void Keyboard_DrivesSteersAndHandbrakes ()
	{
		Begin("test");
		// Horizontal=-3 comes out as a steer of -1, and Jump=1 sets the handbrake.
		Run("", "Vertical=1 Horizontal=-3 Jump=1", "");
		Assert.Equal(1, Car1.gearInput);
		Assert.Equal(1, Car1.motorInput);
		Assert.Equal(-1, Car1.steerInput);
		Assert.Equal(1, Car1.handbrakeInput);
		// Axes persist between lines, so Vertical stays 1 and the next frame's physics moves the
		// car forward.
		Run("Jump=0", "");
		Assert.True(Vector3.Dot(Car1.rigidbody.velocity, Car1.transform.forward) > 0);
		Assert.Equal(0.5f, Car1.brakeLightMaterial.GetFloat("_Intensity"));
	}

	[Fact]
	public void DownPedal_BrakesWhileRollingAndReversesOnlyAfterAStop ()
	{
		Begin("test");
		Run("", "Vertical=1", "", "", "", "", "", "Vertical=-1");
		Assert.Equal(new float[] { 1, 0, 1 }, new float[] { Car1.gearInput, Car1.motorInput, Car1.brakeInput });
		Assert.Equal(2.5f, Car1.brakeLightMaterial.GetFloat("_Intensity"));
		// At brake 1, CarControl takes maxBrake 10 × dt 0.02 = 0.2 m/s off per frame, and
		// MoveTowards stops at 0 instead of crossing it.
		for (int i = 0; i < 20; i++) Run("");
		Assert.Equal(0, Car1.rigidbody.velocity.magnitude);
		Assert.Equal(1, Car1.gearInput);

		Run("Vertical=0");
		Assert.Equal(0, Car1.gearInput);
		Run("Vertical=-1", "", "");
		Assert.Equal(new float[] { -1, 1, 0 }, new float[] { Car1.gearInput, Car1.motorInput, Car1.brakeInput });
		Run("", "", "", "");
		// Full reverse motor adds -1 × 1 × 5 × 0.02 = -0.1 m/s per frame, so getting past -0.45
		// needs at least five driven frames.
		Assert.True(Vector3.Dot(Car1.rigidbody.velocity, Car1.transform.forward) < -0.45f);
		Run("Vertical=1");
		Assert.Equal(new float[] { -1, 0, 1 }, new float[] { Car1.gearInput, Car1.motorInput, Car1.brakeInput });
	}

	[Fact]
	public void Buttons_ReachTheCarAFrameLaterAndSteerStepwise ()
	{
		Begin("1");
		Run("", "ButtonGUIForward=true ButtonGUIReverse=true ButtonGUIHandBrake=true");
		// Buttons set on the second frame have not reached motorInput by the end of that frame.
		Assert.Equal(0, Car1.motorInput);
		Run("ButtonGUIRight=true");
		// Both pedals from a standstill: first gear, the down pedal as brake
		Assert.Equal(new float[] { 1, 1, 1, 1 }, new float[] { Car1.gearInput, Car1.motorInput, Car1.brakeInput, Car1.handbrakeInput });
		Assert.Equal(0.1f, Car1.steerInput, 4);
		Run("ButtonGUILeft=true", "");
		Assert.Equal(0.3f, Car1.steerInput, 4);
		Run("ButtonGUIRight=false", "", "", "");
		// Steer moves 0.1 per frame: four frames with only left held take it from 0.3 to -0.1.
		Assert.Equal(-0.1f, Car1.steerInput, 4);
		Run("ButtonGUILeft=false", "", "");
		Assert.Equal(0, Car1.steerInput, 4);
	}

	[Fact]
	public void Tilt_SteersUnclamped ()
	{
		Begin("2");
		Run("Tilt=1.5 ButtonGUIForward=true", "", "");
		// Tilt 1.5 comes through as 1.5, unlike the keyboard axis of -3 that came out as -1.
		Assert.Equal(1.5f, Car1.steerInput);
		Assert.Equal(1, Car1.motorInput);
	}

	[Theory]
	[InlineData("3", "JoystickController")]
	[InlineData("4", "WheelController")]
	public void JoystickAndWheel_SteerByTheStoredX (string controller, string canvas)
	{
		Begin(controller);
		// The joystick value is given as x,y; steer takes its x, and the reverse button from a
		// standstill selects gear -1.
		Run("JoyInput=0.4,-1 ButtonGUIReverse=true", "", "");
		Assert.Equal(0.4f, Car1.steerInput);
		Assert.Equal(-1, Car1.gearInput);
		Assert.True(Shown(canvas));
	}

	[Fact]
	public void Display_ShowsSpeedInKmhOrMphAndTheGear ()
	{
		Begin("test");
		Run("", "Vertical=1");
		// Set directly so that the gear can be traced: CarSound gives min(5, 1 + (int)(v / 8)),
		// and a v just over 20 m/s gives 1 + 2 = 3.
		Car1.rigidbody.velocity = new Vector3(0, 0, 20);
		Run("");
		float speed = Car1.rigidbody.velocity.magnitude;
		Assert.Equal(string.Format("{0:0.} km/h", speed * 3.6f), Label("TextSpeed"));
		Assert.Equal("Gear: 3", Label("TextGear"));		// CarSound's gear, rising with speed
		Run("SwitchKMPHtoMPH");
		Assert.Equal(string.Format("{0:0.} mph", Car1.rigidbody.velocity.magnitude * 2.237f), Label("TextSpeed"));
		Run("SwitchKMPHtoMPH");
		Assert.EndsWith("km/h", Label("TextSpeed"));

		Run("PageDown Vertical=0", "");
		// PageDown selects Car 2, which has no CarSound, and with Vertical at 0 its gear reads N.
		Assert.Equal("Gear: N", Label("TextGear"));		// CarControl's gear on a car without CarSound
	}

	[Fact]
	public void Aids_ToggleAndCycleOnTheOptionButtons ()
	{
		Begin("test");
		Run("Alpha1 Alpha2 Alpha3");
		Assert.Equal(new string[] { "ABS\nOff", "TC\nOff", "ESP\nOff" }, new string[] { Label("ButtonOptionMenu/Button 1/Text"), Label("ButtonOptionMenu/Button 2/Text"), Label("ButtonOptionMenu/Button 3/Text") });
		Assert.Equal(Color.red, LabelColor("ButtonOptionMenu/Button 2/Text"));
		Run("ButtonGUIOptionABS ButtonGUIOptionTC ButtonGUIOptionESP");
		Assert.Equal(new string[] { "ABS\nOn", "TC\nOn", "ESP\nOn" }, new string[] { Label("ButtonOptionMenu/Button 1/Text"), Label("ButtonOptionMenu/Button 2/Text"), Label("ButtonOptionMenu/Button 3/Text") });
		Assert.Equal(Color.green, LabelColor("ButtonOptionMenu/Button 3/Text"));

		// Traction and stabilizer modes cycle back to the first
		string[] traction = new string[4], style = new string[4];
		for (int i = 0; i < 4; i++)
		{
			traction[i] = Label("ButtonOptionMenu/Button 4/Text");
			style[i] = Label("ButtonOptionMenu/Button 5/Text");
			// Alternates keys and buttons; each label is read before the input, so the first
			// reading is the starting mode and the fourth shows the wrap after three steps.
			Run(i % 2 == 0 ? "Alpha4 Alpha5" : "ButtonGUIOptionFour ButtonGUIOptionStyle");
		}
		Assert.Equal(new string[] { "RWD", "FWD", "4x4", "RWD" }, traction);
		Assert.Equal(new string[] { "Comfort", "Sport", "Offroad", "Comfort" }, style);

		Run("PageDown");
		// Car 2 has no traction modes or variable stabilizer, and its buttons read Normal and
		// grey.
		Assert.Equal("Normal", Label("ButtonOptionMenu/Button 4/Text"));
		Assert.Equal(Color.grey, LabelColor("ButtonOptionMenu/Button 5/Text"));
	}

	[Fact]
	public void ExternalInput_StopsInputUntilToggledBack ()
	{
		Begin("test");
		Run("", "I", "Vertical=1");
		Assert.Equal(0, Car1.motorInput);
		Run("I", "");
		Assert.Equal(1, Car1.motorInput);
	}

	[Fact]
	public void SwitchCar_WrapsBothWaysParksTheCarLeftAndMovesCameraAndTelemetry ()
	{
		Begin("test");
		Run("", "PageDown");
		Assert.Same(Car2, Game.getSelectedCar());
		// The car left behind is parked with no motor and full brake, and loses its fixed cameras.
		Assert.Equal(new float[] { 0, 1 }, new float[] { Car1.motorInput, Car1.brakeInput });
		Assert.False(Car1.GetComponent<CarCameras>().showFixedCams);
		Assert.Same(Car2.transform, Game.MainCamera.Target);
		Assert.Same(Car1.GetComponent<CarCameras>().CameraLookAtPoint, Game.MainCamera.Target2);
		Assert.Same(Car2, Game.GetComponent<CarTelemetry>().Target);
		Run("PageDown");
		Assert.Same(Car1, Game.getSelectedCar());
		Run("PageUp");
		Assert.Same(Car2, Game.getSelectedCar());

		// F3 sets main view 2; switching cars with the button returns the main camera to view 0.
		Run("F3", "ButtonGUIGameNextCar");
		Assert.Same(Car1, Game.getSelectedCar());
		Assert.Equal(0, Game.MainCamera.currentView);

		Transform lookAt = Car2.GetComponent<CarCameras>().CameraLookAtPoint;
		Game.Cars = new CarControl[] { Car1 };
		// With only one car, stepping wraps straight back to Car 1, and Target2 keeps Car 2's
		// look-at point.
		Run("PageDown");
		Assert.Same(Car1, Game.getSelectedCar());
		Assert.Same(lookAt, Game.MainCamera.Target2);
	}

	[Theory]
	[InlineData("Return")]
	[InlineData("ButtonGUIGameReturn")]
	public void Reset_StopsLevelsAndLiftsTheCar (string input)
	{
		Begin("test");
		Run("", "Vertical=1", "", "");
		Car1.transform.localEulerAngles = new Vector3(10, 30, 5);
		Car1.rigidbody.angularVelocity = new Vector3(1, 1, 1);
		Vector3 before = Car1.transform.position;
		// The pedal is released on the same line as the reset: motion is cleared, pitch and roll
		// drop to 0 while heading 30 stays, and the car rises 1.6 m.
		Run("Vertical=0 " + input);
		Assert.Equal(Vector3.zero, Car1.rigidbody.velocity);
		Assert.Equal(Vector3.zero, Car1.rigidbody.angularVelocity);
		Assert.Equal(new Vector3(0, 30, 0), Car1.transform.localEulerAngles);
		Assert.Equal(1.6f, Car1.transform.position.y - before.y, 4);
	}

	[Fact]
	public void Repair_FreeWithShiftRChargedByTheButton ()
	{
		Begin("test");
		CarDamage damage = Car1.GetComponent<CarDamage>();
		// The collision has speed 5, so damage becomes 5; Shift R repairs it without asking for a
		// level or charging money.
		Run("Crash=5");
		Assert.Equal(5, damage.damage);
		Run("LeftShift R");
		Assert.Equal(0, damage.damage);
		Assert.Null(Application.levelToLoad);
		Assert.Equal(10000, CarMain.money);

		Run("Crash=5", "ButtonGUIGameRepair");
		Assert.Equal(0, damage.damage);
		// The button repair costs 200: 10000 - 200 = 9800, shown in both texts.
		Assert.Equal(9800, CarMain.money);
		Assert.Equal("Repaired -200$", Label("TextHelp"));
		Assert.Equal("9800 $", Label("TextMoney"));
	}

	[Fact]
	public void Repair_RefusedWithoutMoneyAndOnANoDamageCar ()
	{
		Begin("test");
		CarMain.money = 199;
		// 199 is one short of the repair price, so damage and money stay as they were.
		Run("Crash=5", "ButtonGUIGameRepair");
		Assert.Equal(5, Car1.GetComponent<CarDamage>().damage);
		Assert.Equal(199, CarMain.money);
		Assert.Equal("No enought money $.", Label("TextHelp"));

		CarMain.money = 1000;
		// Car 2 takes no damage, yet its repair is refused with the same message and no charge.
		Run("PageDown Crash=5", "ButtonGUIGameRepair");
		Assert.Equal(0, Car2.GetComponent<CarDamage>().damage);
		Assert.Equal(1000, CarMain.money);
		Assert.Equal("No enought money $.", Label("TextHelp"));
	}

	[Fact]
	public void MoneyTimer_TakesOneAndTheTextWaitsForItsUpdate ()
	{
		Begin("test");
		Run("ReduceMoneySeconds");
		Assert.Equal(9999, CarMain.money);
		// The method lowers money, but the money label is not rewritten in that frame.
		Assert.Equal("10000 $", Label("TextMoney"));
	}

	[Fact]
	public void Reload_KeepsMoneyAndUnitsAndExitAsksForTheStartScene ()
	{
		Begin("test");
		CarMain first = Game;
		Run("SwitchKMPHtoMPH ReduceMoneySeconds", "R", "");
		// R reloads the scene with a new CarMain, and money and the mph setting carry over through
		// CarMain's statics.
		Assert.NotSame(first, Game);
		Assert.Equal("9999 $", Label("TextMoney"));
		Assert.EndsWith("mph", Label("TextSpeed"));

		Console.SetIn(new StringReader("\nButtonGUIGameExit\n\n"));
		string output = Output(() => Program.Main(new string[] { "test" }));
		// Three lines: one summary for each of the two frames run, then the message for the scene
		// asked for by name; the last blank line is never read.
		Assert.Equal(3, output.Trim().Split('\n').Length);
		Assert.Contains("The scene \"Start\" was asked for", output);
	}

	[Fact]
	public void SlowMotion_TogglesTheTimeScale ()
	{
		Begin("test");
		Run("T");
		Assert.Equal(0.25f, Time.timeScale);
		Run("T");
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void Cameras_SwitchViewsMapMirrorsAndTheCarsOwn ()
	{
		Begin("test");
		string[] keys = { "F1", "F2", "F3", "F4", "F5", "F6" };
		for (int i = 5; i >= 0; i--)
		{
			Run(keys[i]);
			Assert.Equal(i, Game.MainCamera.currentView);
		}
		// Whatever the first two steps give, F6 sets view 5 and C wraps (5 + 1) % 6 back to 0.
		Run("C", "ButtonGUIGameCamera", "F6", "C");
		Assert.Equal(0, Game.MainCamera.currentView);
		Run("M N V");
		Assert.True(Game.MainCamera.showMap && Game.MainCamera.showMirrors);
		Assert.Equal(1, Car1.GetComponent<CarCameras>().currentView);
		// The car's own views: V gave 1, and two more give 2 and then (2 + 1) % 3 = 0.
		Run("V", "V");
		Assert.Equal(0, Car1.GetComponent<CarCameras>().currentView);
	}

	[Fact]
	public void Telemetry_ShowsTheSelectedCarAndItsCurves ()
	{
		Begin("test");
		// Frame returns its summary rather than printing it, so only telemetry labels reach the
		// console.
		Assert.Equal("", Output(() => Run("")));
		Assert.Contains("Telemetry Car 1", Output(() => Run("B")));
		// Shift with B shows the curve lines while telemetry stays on; a plain B then turns it
		// off.
		Assert.Contains("speed:", Output(() => Run("LeftShift B")));
		Assert.Equal("", Output(() => Run("B")));
	}

	[Fact]
	public void HelpExitAndPause_ToggleTheHelpLogAndBreak ()
	{
		Begin("test");
		Assert.EndsWith("help True", Run("H"));
		string output = Output(() => Assert.EndsWith("help False", Run("Escape")));
		// Escape hides the help and logs Exit; P's pause only prints Break.
		Assert.Contains("Exit", output);
		Assert.Contains("Break", Output(() => Run("P")));
	}

	[Fact]
	public void Shadows_ToggleWithImageEffects ()
	{
		Begin("test");
		Run("F12");
		Assert.Equal(LightShadows.None, Game.MainLight.shadows);
		Assert.False(Game.MainCamera.enableImageEffects);
		Run("F12");
		Assert.Equal(LightShadows.Soft, Game.MainLight.shadows);
		Assert.True(Game.MainCamera.enableImageEffects);
	}

	[Fact]
	public void Payload_KickDoesNothingWithoutAPayload ()
	{
		Begin("test");
		Run("", "E");
		// Car 1 starts at the origin, so a kick without a payload leaves both position and
		// velocity at zero.
		Assert.Equal(Vector3.zero, Car1.rigidbody.velocity);
		Assert.Equal(Vector3.zero, Car1.transform.position);
	}
}
