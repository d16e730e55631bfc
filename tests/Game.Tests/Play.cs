// Test helpers: the game run whole by the host in its own process (as a player runs it), and the start scene in this process.
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	public static string newData()
	{
		// Each call gets its own folder, so no two runs share a saved game.
		string _folder = Path.Combine(Path.GetTempPath(), "smith-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(_folder);
		return _folder;
	}

	/// <summary>Runs the host on pData with the commands, one a line; answers what it printed.</summary>
	public static string host(string pData, params string[] pCommands)
	{
		// The host runs in its own process on the data folder given by --data.
		ProcessStartInfo _start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\" --data \"" + pData + "\"");
		_start.RedirectStandardInput = _start.RedirectStandardOutput = true;
		_start.UseShellExecute = false;
		using (Process _host = Process.Start(_start)) {
			// All commands are written and input is then closed to mark their end. Output is read
			// to its end before WaitForExit, so a full pipe cannot block the host.
			_host.StandardInput.Write(string.Join("\n", pCommands) + "\n");
			_host.StandardInput.Close();
			string _output = _host.StandardOutput.ReadToEnd();
			_host.WaitForExit();
			// A non-zero exit fails the test with all the output as its message.
			Assert.True(_host.ExitCode == 0, _output);
			return _output;
		}
	}

	/// <summary>A saved game past the first play (as after the first won fight), with pChange applied, in a new data folder.</summary>
	public static string savedGame(Action<GameData> pChange = null)
	{
		string _data = newData();
		Application.persistentDataPath = _data;
		// Clearing _savedGame keeps the previous test's game from being read back for the new
		// folder.
		typeof(SaveData).GetField("_savedGame", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		SaveData.savedGame.firstTimePlay = false;
		if (pChange != null) pChange(SaveData.savedGame);
		SaveData.Save();
		return _data;
	}

	/// <summary>The saved game in pData, as the next start loads it.</summary>
	public static GameData loaded(string pData)
	{
		Application.persistentDataPath = pData;
		typeof(SaveData).GetField("_savedGame", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		SaveData.Load();
		return SaveData.savedGame;
	}

	/// <summary>The part of pOutput after the last line "> pCommand".</summary>
	public static string after(string pOutput, string pCommand)
	{
		// Uses the last echo of the command; when it is absent, the test fails with the whole
		// output.
		int _at = pOutput.LastIndexOf("> " + pCommand + "\n");
		Assert.True(_at >= 0, pOutput);
		return pOutput.Substring(_at);
	}

	/// <summary>The start scene in this process, with a MonoBehaviour that updates the cloud each frame as Main does.</summary>
	public static void scene()
	{
		EngineLoop.reset();
		GameObject _ui = new GameObject("UI Content");
		GameObject _camera = new GameObject("UI Camera");
		_camera.transform.SetParent(_ui.transform);
		// An orthographic size of 384 is half of a 768-pixel height, so one unit is one screen
		// pixel.
		_camera.transform.position = new Vector3(0, 0, -100);
		_camera.AddComponent<Camera>().orthographicSize = 384;
		_ui.AddComponent<CloudDriver>();
	}

	/// <summary>
	/// 35 frames make one second.
	/// </summary>
	public static void frame() { EngineLoop.runFrame(1 / 35f); }

	public static void tap(float pX, float pY)
	{
		// A tap is down for one frame and up on the next.
		Input.feedMouse(new Vector3(pX, pY, 0), true);
		frame();
		Input.feedMouse(new Vector3(pX, pY, 0), false);
		frame();
	}

	/// <summary>A swipe as the host's command gives it: held down over five frames along the line, then let go.</summary>
	public static void swipe(float pX1, float pY1, float pX2, float pY2)
	{
		for (int i = 0; i <= 4; i++) {
			// Five points from start to end: for 500 to 300, y is 500, 450, 400, 350, 300.
			Input.feedMouse(new Vector3(pX1 + (pX2 - pX1) * i / 4f, pY1 + (pY2 - pY1) * i / 4f, 0), true);
			frame();
		}
		// The release comes on the frame after the last point, at the end point.
		Input.feedMouse(new Vector3(pX2, pY2, 0), false);
		frame();
	}

	private class CloudDriver : MonoBehaviour
	{
		private void Update() { WMCloud.instance.update(Time.unscaledDeltaTime); }
	}
}
