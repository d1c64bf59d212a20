// A plain stand-in for the Unity engine's scripting API: the console device, the host's phone. It
// launches the scene the host builds and runs text commands (wait, tap, key, pause, show, quit).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public static class ConsoleDevice
	{
		private class Sight
		{
			public GameObject goObject;
			public Vector3 v3Screen;
		}

		/// <summary>
		/// A fresh launch: clears the scene and time, reseeds Random, reloads PlayerPrefs, then builds
		/// the scene with the given builder (also used by every level load) and wakes its scripts.
		/// </summary>
		public static void Start(Action fnBuildScene)
		{
			Runtime.Reset();
			Random.Reseed();
			PlayerPrefs.Load();
			Runtime.fnBuildScene = fnBuildScene;
			Runtime.BuildScene();
			Runtime.FlushDestroys();
		}

		/// <summary>
		/// Starts, then runs the commands read from standard input, each echoed as "> line", until
		/// quit or the end of the input (which quits too).
		/// </summary>
		public static void Run(Action fnBuildScene)
		{
			Start(fnBuildScene);
			string szLine;
			while ((szLine = Console.In.ReadLine()) != null)
			{
				if (szLine.Trim().Length > 0)
				{
					Console.WriteLine("> " + szLine);
				}
				if (!Execute(szLine))
				{
					return;
				}
			}
			Quit();
		}

		/// <summary>
		/// Runs one command line; false once the application has quit.
		/// </summary>
		public static bool Execute(string szLine)
		{
			string szCommand = szLine.Trim();
			if (szCommand.Length == 0 || szCommand.StartsWith("#"))
			{
				return true;
			}
			string[] aWords = szCommand.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			string szRest = szCommand.Substring(aWords[0].Length).Trim();
			float fSeconds;
			KeyCode kcKey;
			switch (aWords[0])
			{
				case "wait":
					if (aWords.Length != 2 || !float.TryParse(aWords[1], NumberStyles.Float, CultureInfo.InvariantCulture, out fSeconds))
					{
						return Error("usage: wait SECONDS");
					}
					for (int i = Math.Max(1, (int)Math.Round(fSeconds * 60)); i > 0; --i)
					{
						if (!Frame())
						{
							return false;
						}
					}
					return true;
				case "tap":
					return Tap(aWords, szRest);
				case "key":
					if (aWords.Length != 2 || int.TryParse(aWords[1], out _) || !Enum.TryParse(aWords[1], true, out kcKey))
					{
						return Error("unknown key: " + szRest);
					}
					Runtime.lKeys.Add(kcKey);
					return Frame();
				case "pause":
					Runtime.SendToAll("OnApplicationPause", true);
					return true;
				case "show":
					Show();
					return true;
				case "quit":
					Quit();
					return false;
				default:
					return Error("unknown command: " + aWords[0]);
			}
		}

		private static bool Error(string szMessage)
		{
			Console.WriteLine("error: " + szMessage);
			return true;
		}

		// One frame with this frame's input, which is cleared after it.
		private static bool Frame()
		{
			Runtime.RunFrame();
			Runtime.ClearInput();
			if (Runtime.bQuitPending)
			{
				Quit();
				return false;
			}
			return true;
		}

		private static void Quit()
		{
			Runtime.bQuitPending = false;
			Runtime.SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		// "tap X Y" (pixels, origin top-left) or "tap NAME [N]" (the N-th visible object so named).
		private static bool Tap(string[] aWords, string szRest)
		{
			float fX, fY;
			if (aWords.Length == 3 && float.TryParse(aWords[1], NumberStyles.Float, CultureInfo.InvariantCulture, out fX) && float.TryParse(aWords[2], NumberStyles.Float, CultureInfo.InvariantCulture, out fY))
			{
				return Touch(new Vector3(fX, Screen.height - fY, 0));
			}
			if (szRest.Length == 0)
			{
				return Error("usage: tap NAME [N] or tap X Y");
			}
			List<Sight> lVisible = VisibleObjects();
			string szName = szRest;
			int nIndex = 1;
			string szLast = aWords[aWords.Length - 1];
			if (!lVisible.Exists(sSight => sSight.goObject.name == szRest) && aWords.Length > 2 && int.TryParse(szLast, out nIndex))
			{
				szName = szRest.Substring(0, szRest.Length - szLast.Length).Trim();
			}
			List<Sight> lMatches = lVisible.FindAll(sSight => sSight.goObject.name == szName);
			if (nIndex < 1 || nIndex > lMatches.Count)
			{
				return Error("no visible object named " + szName + (nIndex > 1 ? " (#" + nIndex + ")" : ""));
			}
			return Touch(lMatches[nIndex - 1].v3Screen);
		}

		// The finger is down for one frame and lifted for the next, so two taps never fall on
		// consecutive frames.
		private static bool Touch(Vector3 v3Screen)
		{
			Runtime.bTouch = true;
			Runtime.v3Mouse = new Vector3(v3Screen.x, v3Screen.y, 0);
			return Frame() && Frame();
		}

		// Active scene objects with an enabled renderer seen by the main camera, or an enabled GUI
		// texture, at their screen point (origin bottom-left). An object with no renderer but an
		// enabled box collider is a touch area drawn as part of what lies under it, and counts too.
		private static List<Sight> VisibleObjects()
		{
			List<Sight> lVisible = new List<Sight>();
			Camera cMain = Camera.main;
			foreach (GameObject goObject in Runtime.LiveObjects())
			{
				GUITexture gtTexture = goObject.GetComponent<GUITexture>();
				Renderer rRenderer = goObject.renderer;
				BoxCollider bcBox = goObject.GetComponent<BoxCollider>();
				Vector3 v3Screen;
				if (gtTexture != null && gtTexture.enabled)
				{
					v3Screen = gtTexture.ScreenCenter;
				}
				else if (((rRenderer != null && rRenderer.enabled) || (rRenderer == null && bcBox != null && bcBox.enabled)) && cMain != null)
				{
					v3Screen = cMain.WorldToScreenPoint(bcBox != null ? bcBox.WorldCenter : goObject.transform.position);
					if (v3Screen.z < 0)
					{
						continue;
					}
				}
				else
				{
					continue;
				}
				if (v3Screen.x >= 0 && v3Screen.x <= Screen.width && v3Screen.y >= 0 && v3Screen.y <= Screen.height)
				{
					lVisible.Add(new Sight { goObject = goObject, v3Screen = v3Screen });
				}
			}
			return lVisible;
		}

		private static string Number(float fValue)
		{
			return fValue.ToString("0.##", CultureInfo.InvariantCulture);
		}

		private static string Quote(string szText)
		{
			return "\"" + szText.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";
		}

		// Prints the screen: camera, visible objects and touch areas, the GUI drawn last frame and the
		// sounds playing.
		private static void Show()
		{
			Camera cMain = Camera.main;
			Console.WriteLine("screen: frame " + Runtime.nFrame + ", time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s, camera " + (cMain != null ? cMain.name : "none"));
			foreach (Sight sSight in VisibleObjects())
			{
				GameObject goObject = sSight.goObject;
				string szLine = (goObject.renderer == null && goObject.GetComponent<GUITexture>() == null ? "  area " : "  object ") + goObject.name + " at (" + Math.Round(sSight.v3Screen.x) + ", " + Math.Round(Screen.height - sSight.v3Screen.y) + ")";
				TextMesh tmText = goObject.GetComponent<TextMesh>();
				if (tmText != null)
				{
					szLine += " text=" + Quote(tmText.text ?? "");
				}
				GUITexture gtTexture = goObject.GetComponent<GUITexture>();
				Material mMaterial = goObject.renderer != null ? goObject.renderer.mMaterial : null;
				Texture ttTexture = gtTexture != null && gtTexture.enabled ? gtTexture.texture : mMaterial != null ? mMaterial.mainTexture : null;
				if (ttTexture != null)
				{
					szLine += " texture=" + ttTexture.name;
				}
				Color cColor = mMaterial != null ? mMaterial.color : Color.white;
				if (cColor.r != 1 || cColor.g != 1 || cColor.b != 1 || cColor.a != 1)
				{
					szLine += " color=(" + Number(cColor.r) + ", " + Number(cColor.g) + ", " + Number(cColor.b) + ", " + Number(cColor.a) + ")";
				}
				Console.WriteLine(szLine);
			}
			foreach (GUI.Control cControl in GUI.lDrawn)
			{
				Rect rRect = cControl.rRect;
				Console.WriteLine("  gui " + cControl.szKind + " (" + Number(rRect.x) + ", " + Number(rRect.y) + ", " + Number(rRect.width) + ", " + Number(rRect.height) + ") " + Quote(cControl.szText)
					+ (cControl.szBackground != null ? " background=" + cControl.szBackground : "") + (cControl.bEnabled ? "" : " disabled"));
			}
			foreach (GameObject goObject in Runtime.LiveObjects())
			{
				foreach (Component cComponent in goObject.lComponents)
				{
					AudioSource asSource = cComponent as AudioSource;
					if (asSource != null && asSource.isPlaying)
					{
						Console.WriteLine("  sound " + asSource.clip.name + (asSource.loop ? " (loop)" : ""));
					}
				}
			}
		}
	}
}
