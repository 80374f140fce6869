// The start: plays the host's part. It builds what the scenes hold (the engine scenes themselves are
// not written), loads the first scene (Scenes.FIRST, or the scene its first argument names, e.g.
// Physics for the track recorder), runs frames in real time and carries out the commands read on
// standard input, one a line:
//   wait <seconds>     run frames for that long before the next command
//   print              print the screen: the active UI node tree with names, rects and texts, then
//                      the immediate-mode controls (OnGUI) of the last frame under [GUI]
//   tap <path>         tap a UI node by its name path (or the end of it), e.g. tap button_ok, or by its text in quotes;
//                      else click the immediate-mode button with that text, e.g. tap Launch; or tap a UI point, e.g. tap 349,516
//   type <text>        type text into the focused text field
//   key <KeyCode>      press a key (e.g. key Escape)
//   quit               leave (also at the end of the input)
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	private const float FRAME = 1f / 60f;

	public static int Main(string[] _Args)
	{
		EngineHost.Paced = true;
		Scenes.Register();
		SceneManager.LoadScene(_Args.Length > 0 ? _Args[0] : Scenes.FIRST);

		BlockingCollection<string> commands = new BlockingCollection<string>();
		Thread reader = new Thread(() => {
			string line;
			while ((line = Console.In.ReadLine()) != null)
				commands.Add(line);
			commands.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();

		float waitUntil = 0f;
		while (!EngineHost.QuitRequested) {
			string command;
			if (Time.realtimeSinceStartup >= waitUntil && commands.TryTake(out command)) {
				waitUntil = Run(command.Trim());
				continue;
			}
			if (commands.IsCompleted && Time.realtimeSinceStartup >= waitUntil)
				EngineHost.Quit();
			else
				EngineHost.Frame(FRAME);
		}
		return 0;
	}

	/// <summary>
	/// Carries out one command; returns the time until which the next one waits.
	/// </summary>
	private static float Run(string _Command)
	{
		string[] parts = _Command.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		string verb = parts.Length > 0 ? parts[0].ToLowerInvariant() : string.Empty;
		string arg = parts.Length > 1 ? parts[1] : string.Empty;
		switch (verb) {
		case "":
			break;
		case "wait":
			float seconds;
			if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
				return Time.realtimeSinceStartup + seconds;
			Console.WriteLine("wait takes seconds");
			break;
		case "print":
			Console.Write(UIRender.HostPrintTree());
			if (EngineHost.GUIControls.Count > 0)
				Console.WriteLine("[GUI]");
			foreach (GUIControl control in EngineHost.GUIControls)
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} \"{1}\" ({2}, {3}, {4}, {5})", control.Kind, control.Text, control.Rect.x, control.Rect.y, control.Rect.width, control.Rect.height));
			break;
		case "tap":
			string[] point = arg.Split(',');
			float x, y;
			if (point.Length == 2 && float.TryParse(point[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(point[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
				UIRender.HostTapAt(new Vector2(x, y));
			else if (!UIRender.HostTap(arg) && !EngineHost.GUITap(arg.Trim('"')))
				Console.WriteLine("no such node: " + arg);
			break;
		case "type":
			if (!UIRender.HostType(arg))
				Console.WriteLine("no text field has the focus");
			break;
		case "key":
			KeyCode key;
			if (Enum.TryParse(arg, true, out key))
				UIRender.HostKey(key);
			else
				Console.WriteLine("no such key: " + arg);
			break;
		case "quit":
			EngineHost.Quit();
			break;
		default:
			Console.WriteLine("unknown command: " + _Command);
			break;
		}
		return 0f;
	}
}
