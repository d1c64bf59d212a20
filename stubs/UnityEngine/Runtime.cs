// A plain stand-in for the Unity engine's scripting API: the player loop (scene building, script
// lifecycle, coroutines, Invoke, frames, level loads) and the static services (Time, Screen, Input,
// Physics, Application, Debug, WWW).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	internal static class Runtime
	{
		internal class InvokeTimer
		{
			public MonoBehaviour mbTarget;
			public string szMethod;
			public float fDue;
		}

		internal const float fFrameTime = 1f / 60f;

		internal static List<GameObject> lObjects = new List<GameObject>();
		internal static List<Object> lPendingDestroy = new List<Object>();
		internal static List<Coroutine> lCoroutines = new List<Coroutine>();
		internal static List<InvokeTimer> lInvokes = new List<InvokeTimer>();
		internal static Action fnBuildScene;
		internal static bool bBuilding;
		internal static bool bLoadPending;
		internal static bool bQuitPending;
		internal static int nFrame;

		// This frame's input, set by the console device before the frame and cleared after it.
		internal static bool bTouch;
		internal static Vector3 v3Mouse;
		internal static List<KeyCode> lKeys = new List<KeyCode>();

		private static Dictionary<string, MethodInfo> dMethods = new Dictionary<string, MethodInfo>();

		// Active objects in the scene, in creation order.
		internal static List<GameObject> LiveObjects()
		{
			return lObjects.FindAll(goObject => goObject.Live);
		}

		// Components of active scene objects, in creation order.
		internal static List<T> LiveComponents<T>() where T : Component
		{
			return LiveObjects().SelectMany(goObject => goObject.lComponents.OfType<T>()).ToList();
		}

		private static bool Runs(MonoBehaviour mbScript)
		{
			return !mbScript.bDestroyed && mbScript.bAwoken && mbScript.enabled && mbScript.gameObject.Live;
		}

		// Calls a script's method by name (private ones too), passing the argument when it takes one.
		internal static void Call(MonoBehaviour mbScript, string szMethod, object oArgument)
		{
			MethodInfo miMethod = FindMethod(mbScript.GetType(), szMethod);
			if (miMethod == null)
			{
				return;
			}
			ParameterInfo[] aParameters = miMethod.GetParameters();
			object[] aArguments = new object[aParameters.Length];
			if (aParameters.Length == 1)
			{
				Type tParameter = aParameters[0].ParameterType;
				aArguments[0] = oArgument ?? (tParameter.IsValueType ? Activator.CreateInstance(tParameter) : null);
			}
			try
			{
				object oResult = miMethod.Invoke(mbScript, aArguments);
				if (oResult is IEnumerator)
				{
					StartCoroutine(mbScript, (IEnumerator)oResult);
				}
			}
			catch (Exception eError)
			{
				LogException(eError is TargetInvocationException ? eError.InnerException : eError);
			}
		}

		private static MethodInfo FindMethod(Type tScript, string szMethod)
		{
			string szKey = tScript.FullName + ":" + szMethod;
			MethodInfo miMethod;
			if (dMethods.TryGetValue(szKey, out miMethod))
			{
				return miMethod;
			}
			for (Type tType = tScript; miMethod == null && tType != null && tType != typeof(MonoBehaviour); tType = tType.BaseType)
			{
				miMethod = tType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(miCandidate => miCandidate.Name == szMethod && miCandidate.GetParameters().Length <= 1);
			}
			dMethods[szKey] = miMethod;
			return miMethod;
		}

		internal static void LogException(Exception eError)
		{
			Console.WriteLine("Exception: " + eError);
		}

		// Awake for those not yet awoken, then OnEnable for the enabled ones.
		internal static void WakeUp(List<MonoBehaviour> lScripts)
		{
			foreach (MonoBehaviour mbScript in lScripts)
			{
				if (!mbScript.bAwoken && !mbScript.bDestroyed && mbScript.gameObject.Live)
				{
					mbScript.bAwoken = true;
					Call(mbScript, "Awake", null);
				}
			}
			foreach (MonoBehaviour mbScript in lScripts)
			{
				if (mbScript.bAwoken && !mbScript.bNotified && Runs(mbScript))
				{
					mbScript.bNotified = true;
					Call(mbScript, "OnEnable", null);
				}
			}
		}

		// Runs the registered scene builder, then wakes the new scripts up.
		internal static void BuildScene()
		{
			int nFirst = lObjects.Count;
			bBuilding = true;
			try
			{
				fnBuildScene();
			}
			finally
			{
				bBuilding = false;
			}
			List<GameObject> lNew = lObjects.GetRange(nFirst, lObjects.Count - nFirst).FindAll(goObject => goObject.Live);
			WakeUp(lNew.SelectMany(goObject => goObject.lComponents.OfType<MonoBehaviour>()).ToList());
		}

		// A fresh launch: everything goes, time starts again.
		internal static void Reset()
		{
			foreach (GameObject goObject in lObjects.ToArray())
			{
				if (!goObject.bDestroyed)
				{
					goObject.DestroyNow(false);
				}
			}
			lObjects.Clear();
			lPendingDestroy.Clear();
			lCoroutines.Clear();
			lInvokes.Clear();
			bLoadPending = false;
			bQuitPending = false;
			nFrame = 0;
			ClearInput();
			GUI.Reset();
		}

		internal static void ClearInput()
		{
			bTouch = false;
			lKeys.Clear();
		}

		internal static void FlushDestroys()
		{
			while (lPendingDestroy.Count > 0)
			{
				Object oObject = lPendingDestroy[0];
				lPendingDestroy.RemoveAt(0);
				if (oObject.bDestroyed)
				{
					continue;
				}
				if (oObject is GameObject)
				{
					((GameObject)oObject).DestroyNow(true);
				}
				else if (!(oObject is Component))
				{
					oObject.bDestroyed = true;
				}
				else if (!(oObject is Transform))
				{
					((Component)oObject).DestroyNow(true);
				}
			}
			lCoroutines.RemoveAll(cRoutine => cRoutine.mbOwner.bDestroyed);
			lInvokes.RemoveAll(itTimer => itTimer.mbTarget.bDestroyed);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mbOwner, IEnumerator eRoutine)
		{
			Coroutine cRoutine = new Coroutine(mbOwner, eRoutine);
			lCoroutines.Add(cRoutine);
			cRoutine.Step();
			return cRoutine;
		}

		// One frame of the player loop.
		internal static void RunFrame()
		{
			nFrame++;
			GUI.BeginFrame();
			bool bStarted = true;
			while (bStarted)
			{
				bStarted = false;
				foreach (MonoBehaviour mbScript in LiveComponents<MonoBehaviour>())
				{
					if (!mbScript.bStarted && Runs(mbScript))
					{
						mbScript.bStarted = true;
						bStarted = true;
						Call(mbScript, "Start", null);
					}
				}
			}
			// Only Start, Update and OnGUI run each frame here; Unity also calls FixedUpdate and
			// LateUpdate, which this stub never sends.
			CallStarted("Update");
			foreach (Coroutine cRoutine in lCoroutines.ToArray())
			{
				if (cRoutine.Ready)
				{
					cRoutine.Step();
				}
			}
			lCoroutines.RemoveAll(cRoutine => cRoutine.bDone);
			foreach (InvokeTimer itTimer in lInvokes.ToArray())
			{
				if (itTimer.fDue <= Time.time && !itTimer.mbTarget.bDestroyed && itTimer.mbTarget.gameObject.Live)
				{
					lInvokes.Remove(itTimer);
					Call(itTimer.mbTarget, itTimer.szMethod, null);
				}
			}
			foreach (Component cComponent in LiveComponents<Component>())
			{
				cComponent.Advance(fFrameTime);
			}
			// OnGUI is called once a frame here, whereas Unity calls it once for each GUI event,
			// layout and repaint included.
			CallStarted("OnGUI");
			FlushDestroys();
			if (bLoadPending)
			{
				LoadLevel();
			}
		}

		// Update or OnGUI for the started scripts that run (GUI state is fresh for each).
		private static void CallStarted(string szMethod)
		{
			foreach (MonoBehaviour mbScript in LiveComponents<MonoBehaviour>())
			{
				if (mbScript.bStarted && Runs(mbScript))
				{
					GUI.BeginScript();
					Call(mbScript, szMethod, null);
				}
			}
		}

		// Everything not kept goes, the scene is built again, then OnLevelWasLoaded to all scripts.
		private static void LoadLevel()
		{
			bLoadPending = false;
			foreach (GameObject goObject in lObjects.ToArray())
			{
				if (!goObject.bDestroyed && goObject.InScene && (object)goObject.transform.parent == null && !goObject.bKeep)
				{
					goObject.DestroyNow(true);
				}
			}
			lObjects.RemoveAll(goObject => !goObject.InScene);
			FlushDestroys();
			BuildScene();
			foreach (MonoBehaviour mbScript in LiveComponents<MonoBehaviour>())
			{
				Call(mbScript, "OnLevelWasLoaded", Application.loadedLevel);
			}
			FlushDestroys();
		}

		internal static void SendToAll(string szMethod, object oArgument)
		{
			foreach (MonoBehaviour mbScript in LiveComponents<MonoBehaviour>())
			{
				Call(mbScript, szMethod, oArgument);
			}
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float fSeconds;

		public WaitForSeconds(float seconds)
		{
			fSeconds = seconds;
		}
	}

	/// <summary>
	/// A running coroutine: a stack of iterators (a yielded IEnumerator runs as a sub-coroutine)
	/// and what it waits for. It pauses while its object is inactive and ends with its script.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour mbOwner;
		internal bool bDone;
		private Stack<IEnumerator> sRoutines = new Stack<IEnumerator>();
		private int nLastFrame;
		private float fResumeTime;
		private WWW wwwRequest;
		private Coroutine cAwaited;

		internal Coroutine(MonoBehaviour mbOwner, IEnumerator eRoutine)
		{
			this.mbOwner = mbOwner;
			sRoutines.Push(eRoutine);
		}

		internal bool Ready
		{
			get
			{
				// An inactive object only pauses its coroutines here, and they go on once it is
				// active again; Unity stops all of a script's coroutines when its object is
				// deactivated.
				if (bDone || mbOwner.bDestroyed || nLastFrame == Runtime.nFrame || !mbOwner.gameObject.Live)
				{
					return false;
				}
				if (wwwRequest != null)
				{
					// The frame waits for the answer, so a run does not depend on the network's speed.
					wwwRequest.WaitDone();
					if (!wwwRequest.isDone)
					{
						return false;
					}
				}
				return Time.time + 1e-4f >= fResumeTime && (cAwaited == null || cAwaited.bDone);
			}
		}

		internal void Step()
		{
			nLastFrame = Runtime.nFrame;
			fResumeTime = 0;
			wwwRequest = null;
			cAwaited = null;
			while (sRoutines.Count > 0)
			{
				IEnumerator eRoutine = sRoutines.Peek();
				bool bMore;
				try
				{
					bMore = eRoutine.MoveNext();
				}
				catch (Exception eError)
				{
					Runtime.LogException(eError);
					break;
				}
				if (!bMore)
				{
					sRoutines.Pop();
					continue;
				}
				object oYield = eRoutine.Current;
				if (oYield is IEnumerator)
				{
					sRoutines.Push((IEnumerator)oYield);
					continue;
				}
				if (oYield is WaitForSeconds)
				{
					// The wait is in this stub's frame time with no time scale, whereas Unity
					// scales WaitForSeconds by Time.timeScale.
					fResumeTime = Time.time + ((WaitForSeconds)oYield).fSeconds;
				}
				wwwRequest = oYield as WWW;
				cAwaited = oYield as Coroutine;
				return;
			}
			bDone = true;
		}
	}

	public static class Time
	{
		public static float deltaTime { get { return Runtime.fFrameTime; } }
		/// <summary>
		/// Time here advances exactly 1/60 s per frame whatever the real elapsed time, unlike
		/// Unity, which measures each frame's real duration.
		/// </summary>
		public static float time { get { return Runtime.nFrame / 60f; } }
		public static int frameCount { get { return Runtime.nFrame; } }
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 800 by 480 screen, unlike Unity, which reports the actual window size.
		/// </summary>
		public static int width { get { return 800; } }
		public static int height { get { return 480; } }
	}

	public static class Input
	{
		public static Vector3 mousePosition { get { return Runtime.v3Mouse; } }

		public static bool GetMouseButtonDown(int button)
		{
			// Only button 0 can report a press, taken from the console's touch flag; Unity reports
			// every mouse button.
			return button == 0 && Runtime.bTouch;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return Runtime.lKeys.Contains(key);
		}
	}

	public static class Physics
	{
		// The ray goes straight down: it hits the enabled box whose x/z span holds it and whose top is highest.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float fBestTop = float.NegativeInfinity;
			foreach (BoxCollider bcBox in Runtime.LiveComponents<BoxCollider>())
			{
				if (!bcBox.enabled)
				{
					continue;
				}
				Vector3 v3Center = bcBox.WorldCenter;
				// The box's rotation is ignored and its span is taken as axis-aligned, whereas
				// Unity's BoxCollider turns with its transform.
				Vector3 v3Half = Vector3.Scale(bcBox.size, bcBox.transform.lossyScale) * 0.5f;
				v3Half = new Vector3(Math.Abs(v3Half.x), Math.Abs(v3Half.y), Math.Abs(v3Half.z));
				float fTop = v3Center.y + v3Half.y;
				if (Math.Abs(ray.origin.x - v3Center.x) <= v3Half.x && Math.Abs(ray.origin.z - v3Center.z) <= v3Half.z && fTop > fBestTop && fTop <= ray.origin.y)
				{
					fBestTop = fTop;
					hitInfo.collider = bcBox;
					hitInfo.point = new Vector3(ray.origin.x, fTop, ray.origin.z);
				}
			}
			return (object)hitInfo.collider != null;
		}
	}

	public static class Application
	{
		public static int loadedLevel { get { return 0; } }
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// A fixed value, unlike Unity, which reports the device's actual network state.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		// There is one scene: any level reloads it at the end of the frame.
		public static void LoadLevel(string name)
		{
			Runtime.bLoadPending = true;
		}

		public static void LoadLevel(int index)
		{
			Runtime.bLoadPending = true;
		}

		public static void Quit()
		{
			Runtime.bQuitPending = true;
		}

		public static void OpenURL(string url)
		{
			Console.WriteLine("OpenURL " + url);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message == null ? "Null" : message.ToString());
		}
	}

	/// <summary>
	/// A real HTTP GET, run in the background by one shared client (which honours http_proxy).
	/// </summary>
	public sealed class WWW
	{
		private static readonly HttpClient hcClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		private readonly Task tRequest;
		private string szText = "";
		private string szError;

		public WWW(string url)
		{
			tRequest = Task.Run(() => Fetch(url));
		}

		private async Task Fetch(string szUrl)
		{
			try
			{
				using (HttpResponseMessage hrmResponse = await hcClient.GetAsync(szUrl))
				{
					szText = await hrmResponse.Content.ReadAsStringAsync();
					if (!hrmResponse.IsSuccessStatusCode)
					{
						szError = (int)hrmResponse.StatusCode + " " + hrmResponse.ReasonPhrase;
					}
				}
			}
			catch (Exception eError)
			{
				szError = eError.Message;
			}
		}

		internal void WaitDone()
		{
			tRequest.Wait(TimeSpan.FromSeconds(35));
		}

		public bool isDone { get { return tRequest.IsCompleted; } }
		public string text { get { return isDone ? szText : ""; } }
		public string error { get { return isDone ? szError : null; } }
	}
}
