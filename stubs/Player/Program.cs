// Stands in for Unity running the scripts inside the Android app: builds the scene, runs frames and takes from
// standard input, one per line, what the app and the device would send. End of input ends the program.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Tracker = com.nortavio.ar.unity.ISARCamera;

static class Program
{
	const string Usage = "expected <object> <method> [arg], wait <seconds>, pose x y z qx qy qz qw, lost, "
		+ "touch <phase> x y [<phase> x y], tap <object>, gyro qx qy qz qw, pause, resume or scene";

	// Where each finger was in the last touch line, for the touches' deltaPosition (null: not down).
	static readonly Vector2?[] fingers = new Vector2?[2];

	// While the app is in the background Unity runs no frames.
	static bool paused;

	static void Main()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// The screen is fixed at 720 by 1280, unlike Unity on a device, where Screen.width and
		// height come from the display.
		Host.SetScreen(720, 1280);
		// A new temporary folder each run, unlike Unity's persistentDataPath, which keeps its
		// files between runs, so saved resources and recordings do not carry over.
		Host.PersistentDataPath = Directory.CreateTempSubdirectory("isar-player-").FullName;
		SceneBuilder.Build();
		Host.Frame();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0) continue;
			Console.Out.WriteLine("> " + line);
			try
			{
				string problem = Run(line);
				if (problem != null) Console.Out.WriteLine("player: cannot use this line: " + problem);
			}
			catch (Exception e)
			{
				Console.Out.WriteLine("player: " + e.GetType().Name + ": " + e.Message);
			}
		}
	}

	// Carries out one line; returns why it can't, or null.
	static string Run(string line)
	{
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		float[] numbers = words.Skip(1).Select(Number).ToArray();
		switch (words[0])
		{
			case "wait":
				if (numbers.Length != 1 || !(numbers[0] >= 0)) return "wait needs a number of seconds";
				if (!paused) Host.RunFor(numbers[0]);
				return null;
			case "pose":
				if (numbers.Length != 7 || numbers.Any(float.IsNaN)) return "pose needs x y z qx qy qz qw";
				Tracker.sISARCamera.Track(numbers.Take(3).ToArray(), numbers.Skip(3).ToArray());
				break;
			case "lost":
				if (words.Length != 1) return "lost takes nothing";
				Tracker.sISARCamera.Lose();
				break;
			case "touch":
				string problem = Touches(words);
				if (problem != null) return problem;
				break;
			case "tap":
				string name = line.Substring(3).Trim();
				if (name.Length == 0) return "tap needs an object";
				GameObject target = GameObject.Find(name);
				if (target == null) return "no active object named " + name;
				Tap(target);
				return null;
			case "gyro":
				if (numbers.Length != 4 || numbers.Any(float.IsNaN)) return "gyro needs qx qy qz qw";
				Host.SetGyroAttitude(new Quaternion(numbers[0], numbers[1], numbers[2], numbers[3]));
				break;
			case "pause":
			case "resume":
				if (words.Length != 1) return words[0] + " takes nothing";
				paused = words[0] == "pause";
				Host.ApplicationPause(paused);
				break;
			case "scene":
				if (words.Length != 1) return "scene takes nothing";
				foreach (GameObject root in Host.SceneRoots()) PrintObject(root.transform, 0);
				return null;
			default:
				Match message = Regex.Match(line, @"^(\S+)\s+(\S+)(?:\s+(.*))?$");
				if (!message.Success) return Usage;
				string arg = message.Groups[3].Success ? message.Groups[3].Value : null;
				if (!Host.SendMessage(message.Groups[1].Value, message.Groups[2].Value, arg))
				{
					return "no active object " + message.Groups[1].Value + " with a method " + message.Groups[2].Value;
				}
				break;
		}
		if (!paused) Host.Frame();
		return null;
	}

	static float Number(string word)
	{
		return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : float.NaN;
	}

	// One or two fingers for the next frame: `touch <phase> x y [<phase> x y]`.
	static string Touches(string[] words)
	{
		if (words.Length != 4 && words.Length != 7) return "touch needs <phase> x y [<phase> x y]";
		Touch[] touches = new Touch[(words.Length - 1) / 3];
		for (int i = 0; i < touches.Length; i++)
		{
			string phaseWord = words[1 + i * 3];
			if (!Enum.TryParse(phaseWord, true, out TouchPhase phase) || !Enum.IsDefined(typeof(TouchPhase), phase))
			{
				return "no touch phase " + phaseWord + " (Began, Moved, Stationary, Ended, Canceled)";
			}
			float x = Number(words[2 + i * 3]), y = Number(words[3 + i * 3]);
			if (float.IsNaN(x) || float.IsNaN(y)) return "touch needs numbers for x y";
			Vector2 position = new Vector2(x, y);
			touches[i].fingerId = i;
			touches[i].phase = phase;
			touches[i].position = position;
			touches[i].deltaPosition = fingers[i].HasValue && phase != TouchPhase.Began ? position - fingers[i].Value : Vector2.zero;
		}
		foreach (Touch touch in touches)
		{
			bool up = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
			fingers[touch.fingerId] = up ? (Vector2?)null : touch.position;
		}
		Host.SetTouches(touches);
		return null;
	}

	// The pointer goes down and up on the object: on its collider, or on the first collider below it.
	static void Tap(GameObject target)
	{
		Collider collider = target.GetComponentsInChildren<Collider>().FirstOrDefault();
		GameObject hit = collider != null ? collider.gameObject : target;
		if (Camera.main != null) Host.SetMousePosition(Camera.main.WorldToScreenPoint(hit.transform.position));
		Host.MouseDown(hit);
		Host.Frame();
		Host.MouseUp(hit);
		Host.Frame();
	}

	static void PrintObject(Transform transform, int depth)
	{
		StringBuilder text = new StringBuilder();
		text.Append(' ', depth * 2).Append(transform.name).Append(transform.gameObject.activeSelf ? " active" : " inactive");
		text.Append(" pos=").Append(Format(transform.localPosition)).Append(" scale=").Append(Format(transform.localScale));
		text.Append(" rot=").Append(Format(transform.localEulerAngles));
		Renderer renderer = transform.GetComponent<Renderer>();
		if (renderer != null)
		{
			Texture texture = renderer.sharedMaterial != null ? renderer.sharedMaterial.mainTexture : null;
			if (texture == null) text.Append(" tex=none");
			else text.Append(" tex=").Append(texture.name.Length > 0 ? texture.name : "(unnamed)").Append(' ').Append(texture.width).Append('x').Append(texture.height);
			Color color = renderer.sharedMaterial != null ? renderer.sharedMaterial.color : Color.white;
			if (color != Color.white) text.Append(" color=(").Append(Format(color.r)).Append(", ").Append(Format(color.g)).Append(", ").Append(Format(color.b)).Append(", ").Append(Format(color.a)).Append(')');
			if (!renderer.enabled) text.Append(" (renderer off)");
		}
		Animation animation = transform.GetComponent<Animation>();
		if (animation != null)
		{
			foreach (AnimationState state in animation)
				if (animation.IsPlaying(state.name)) text.Append(" anim=").Append(state.name).Append(' ').Append(animation.wrapMode);
		}
		TextMesh textMesh = transform.GetComponent<TextMesh>();
		if (textMesh != null) text.Append(" text=\"").Append(textMesh.text).Append('"');
		Console.Out.WriteLine(text);
		foreach (Transform child in transform) PrintObject(child, depth + 1);
	}

	static string Format(Vector3 v)
	{
		return "(" + Format(v.x) + ", " + Format(v.y) + ", " + Format(v.z) + ")";
	}

	// At least one decimal and at most three; adding 0 turns -0 into 0.
	static string Format(float f)
	{
		return (f + 0f).ToString("0.0##", CultureInfo.InvariantCulture);
	}
}
