/*
 * Runs CarMain outside the engine. Begin stores the controller choice and builds a fresh scene
 * through LoadScene, which sends Start; Main then turns each input line into one Frame and prints
 * the summary that Seen returns. Frame reads keys, axes and tilt into Input and queues every other
 * word as a CarMain call. It then sends FixedUpdate, moves each rigidbody, makes the queued calls,
 * and sends Update and OnGUI. A level request by index rebuilds the scene at the end of that
 * frame, and a request by name ends Main.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The engine's part: builds the scene that CarMain expects, calls Start, then runs one frame per
// line of typed input and prints what the player sees.
public static class Program
{
	/// <summary>
	/// Replaced by each LoadScene, so a reference taken before a reload points at the old scene's
	/// CarMain.
	/// </summary>
	public static CarMain Game;
	static bool testMode = false;
	static string[] Controllers = { "ButtonController", "AccelerationController", "JoystickController", "WheelController" };

	public static int Main (string[] args)
	{
		Begin(args);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.WriteLine(Frame(line));
			// Only a request by name stops here; Frame has already handled a request by index by
			// rebuilding the scene.
			if (Application.levelToLoad is string)
			{
				Console.WriteLine("The scene \"{0}\" was asked for; it is not part of this project.", Application.levelToLoad);
				return 0;
			}
		}
		return 0;
	}

	static GameObject Child (GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	/// <summary>
	/// Only a full car gets CarSound, a brake light material, three traction modes, a variable
	/// stabilizer and damage; Seen reads Cars[0]'s brake light, so the first car must be full.
	/// </summary>
	static CarControl Car (string name, float x, bool full)
	{
		GameObject car = new GameObject(name);
		car.transform.position = new Vector3(x, 0, 0);
		car.AddComponent<Rigidbody>();
		CarControl control = car.AddComponent<CarControl>();
		CarSettings settings = car.AddComponent<CarSettings>();
		car.AddComponent<CarCameras>().CameraLookAtPoint = Child(car, "LookAt").transform;
		car.AddComponent<CarDamage>().noDamage = !full;
		if (full)
		{
			car.AddComponent<CarSound>();
			control.brakeLightMaterial = new Material();
			settings.hasTractionModes = 3;
			settings.hasVariableStabilizer = true;
		}
		return control;
	}

	// A controller number is saved as the start menu saves it; "test" drives by keyboard.
	public static CarMain Begin (params string[] args)
	{
		testMode = false;
		foreach (string arg in args)
			if (arg == "test") testMode = true; else PlayerPrefs.SetInt("ControllerChoosed", int.Parse(arg));
		return LoadScene();
	}

	// Builds the scene anew, as the engine loads level 0, and calls Start
	static CarMain LoadScene ()
	{
		GameObject.scene.Clear();
		// Cleared so that a reload request is acted on once; if it stayed set, Frame would rebuild
		// the scene again on every later frame.
		Application.levelToLoad = null;

		GameObject canvas = new GameObject("CanvasEdy");
		GameObject menu = Child(canvas, "ButtonOptionMenu");
		for (int i = 1; i <= 5; i++) Child(Child(menu, "Button " + i), "Text").AddComponent<Text>();
		foreach (string name in new string[] { "TextSpeed", "TextGear", "TextMoney", "TextHelp" })
		{
			GameObject text = Child(canvas, name);
			text.AddComponent<Text>();
			if (name == "TextMoney" || name == "TextHelp") text.AddComponent<Animation>();
		}
		foreach (string name in Controllers) Child(canvas, name);

		// CarMain's object comes first, so that its Update sets the gear before the car's own
		// components read it.
		GameObject game = new GameObject("CarMain");
		Game = game.AddComponent<CarMain>();
		game.AddComponent<CarTelemetry>();
		Game.MainCamera = new GameObject("Main Camera").AddComponent<CameraControl>();
		Game.MainLight = new GameObject("Main Light").AddComponent<Light>();
		Game.MainLight.shadows = LightShadows.Soft;
		Game.Cars = new CarControl[] { Car("Car 1", 0, true), Car("Car 2", 5, false) };
		Game.testMode = testMode;

		Send("Start");
		return Game;
	}

	static void Send (string message)
	{
		// Iterates a copy, since a handler that creates an object adds it to the scene list while
		// the message is being sent.
		foreach (GameObject o in GameObject.scene.ToArray()) o.SendMessage(message);
	}

	static float Number (string text)
	{
		// Invariant culture, so "0.5" parses the same whatever the machine's locale.
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	// One frame on a line of typed input; returns what the player sees
	public static string Frame (string line)
	{
		// Keys count as down for this one frame only, while axes and tilt keep their last value
		// until a later line sets them again.
		Input.keysDown.Clear();
		List<string[]> calls = new List<string[]>();
		foreach (string word in line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] parts = word.Split('=');
			KeyCode key;
			if (parts.Length == 1 && Enum.TryParse(parts[0], out key)) Input.keysDown.Add(key);
			else if (parts[0] == "Horizontal" || parts[0] == "Vertical" || parts[0] == "Jump") Input.axes[parts[0]] = Number(parts[1]);
			else if (parts[0] == "Tilt") Input.acceleration = new Vector3(Number(parts[1]), 0, 0);
			else calls.Add(parts);
		}

		// The engine's order: physics scripts, the physics step and its collisions, the on-screen
		// UI's calls, Update, then OnGUI
		float dt = Time.deltaTime;
		Send("FixedUpdate");
		foreach (GameObject o in GameObject.scene)
		{
			Rigidbody body = o.GetComponent<Rigidbody>();
			if (!body) continue;
			o.transform.position = o.transform.position + body.velocity * dt;
			// Heading advances in degrees from angularVelocity in rad/s: at 1 rad/s and dt 0.02
			// the car turns about 1.15 degrees per frame.
			o.transform.localEulerAngles = o.transform.localEulerAngles + body.angularVelocity * (dt * 180 / (float)Math.PI);
		}
		// A queued word names a public CarMain method: "Name=true" passes a bool when the first
		// parameter is a bool, "Name=x,y" passes a Vector2 when it is a Vector2, and a plain word
		// calls the method with no arguments; names that CarMain lacks are printed and skipped.
		foreach (string[] parts in calls)
		{
			MethodInfo method = typeof(CarMain).GetMethod(parts[0]);
			Type type = method != null && method.GetParameters().Length > 0 ? method.GetParameters()[0].ParameterType : null;
			// Crash=v is handled before the method lookup: it sends the selected car a collision
			// of speed v, which CarDamage adds to damage unless noDamage is set.
			if (parts[0] == "Crash") Game.getSelectedCar().gameObject.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(0, 0, Number(parts[1])) });
			else if (method == null) Console.WriteLine("Unknown input: " + string.Join("=", parts));
			else if (type == typeof(bool)) method.Invoke(Game, new object[] { bool.Parse(parts[1]) });
			else if (type == typeof(Vector2)) { string[] xy = parts[1].Split(','); method.Invoke(Game, new object[] { new Vector2(Number(xy[0]), Number(xy[1])) }); }
			else method.Invoke(Game, null);
		}
		Send("Update");
		Send("OnGUI");

		string seen = Seen();
		// Seen is taken first, so the returned line shows the frame that asked for the reload, not
		// the rebuilt scene.
		if (Application.levelToLoad is int) LoadScene();
		return seen;
	}

	static string Label (string path, bool withColor)
	{
		Text text = GameObject.Find("/CanvasEdy/" + path).GetComponent<Text>();
		// Any color other than exactly green or red, including an unset one, is reported as grey.
		string color = text.color.Equals(Color.green) ? "green" : text.color.Equals(Color.red) ? "red" : "grey";
		return text.text.Replace("\n", " ") + (withColor ? " " + color : "");
	}

	static string Seen ()
	{
		CarControl car = Game.getSelectedCar();
		string options = "";
		for (int i = 1; i <= 5; i++) options += Label("ButtonOptionMenu/Button " + i + "/Text", true) + ", ";

		string controller = "none";
		foreach (string name in Controllers) if (GameObject.Find("/CanvasEdy/" + name).active) controller = name;

		// Read by reflection, so renaming CarMain's private showHelp field breaks every frame's
		// summary.
		bool help = (bool)typeof(CarMain).GetField("showHelp", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
		Material brakeLight = Game.Cars[0].brakeLightMaterial;
		return string.Format(CultureInfo.InvariantCulture,
			"{0} | {1} | {2} | {3} | {4} | {5}steer {6:0.##} motor {7:0.##} brake {8:0.##} handbrake {9:0.##} gear {10} | pos {11} heading {12:0.#} damage {13:0.#} | brake light {14} | view {15} car view {16} map {17} mirrors {18} shadows {19} effects {20} | time {21} | controller {22} | help {23}",
			car.gameObject.name, Label("TextSpeed", false), Label("TextGear", false), Label("TextMoney", false), Label("TextHelp", false), options,
			car.steerInput, car.motorInput, car.brakeInput, car.handbrakeInput, car.gearInput,
			car.transform.position, car.transform.localEulerAngles.y, car.GetComponent<CarDamage>().damage, brakeLight.GetFloat("_Intensity"),
			Game.MainCamera.currentView, car.GetComponent<CarCameras>().currentView, Game.MainCamera.showMap, Game.MainCamera.showMirrors,
			Game.MainLight.shadows, Game.MainCamera.enableImageEffects, Time.timeScale, controller, help);
	}
}
