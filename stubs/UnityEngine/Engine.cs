// Stand-in for the Unity engine (UnityEngine), which can't be had here: the player's frame loop,
// time, input, screen and application, for the host (example/) and the tests to drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly List<KeyValuePair<float, IEnumerator>> coroutines = new List<KeyValuePair<float, IEnumerator>>();
		// What the last frame's OnGUI drew, a line a control.
		public static readonly List<string> drawn = new List<string>();
		internal static string tapped;
		internal static string pressed;

		// Replaces the scene with these objects, then sends Awake and Start to their components.
		public static void Load(params GameObject[] objects)
		{
			scene.Clear();
			coroutines.Clear();
			scene.AddRange(objects);
			Send("Awake");
			Send("Start");
		}

		// One frame, in which the control named tap is tapped and the key named key is pressed.
		public static void Frame(string tap = null, string key = null)
		{
			tapped = tap;
			pressed = key;
			Time.frameCount++;
			Send("Update");
			foreach (KeyValuePair<float, IEnumerator> due in coroutines.Where(c => c.Key <= Time.time).ToList())
			{
				coroutines.Remove(due);
				Resume(due.Value);
			}
			drawn.Clear();
			Send("OnGUI");
			tapped = null;
			pressed = null;
		}

		public static void Run(float seconds)
		{
			for (int i = Mathf.RoundToInt(seconds / Time.deltaTime); i > 0; i--)
				Frame();
		}

		// Runs the coroutine up to its next yield and keeps it until its wait has passed.
		internal static void Resume(IEnumerator routine)
		{
			if (routine.MoveNext())
			{
				WaitForSeconds wait = routine.Current as WaitForSeconds;
				coroutines.Add(new KeyValuePair<float, IEnumerator>(Time.time + (wait == null ? 0 : wait.seconds), routine));
			}
		}

		// Unity calls its messages whatever their access.
		static void Send(string message)
		{
			foreach (GameObject gameObject in scene)
				foreach (Component component in gameObject.components)
				{
					MethodInfo method = component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					if (method != null)
						method.Invoke(component, null);
				}
		}
	}

	public static class Time
	{
		internal static int frameCount;

		public static float deltaTime
		{
			get { return 1f / 30; }
		}

		public static float time
		{
			get { return frameCount * deltaTime; }
		}
	}

	public static class Input
	{
		// Set by the host as the device is turned.
		public static DeviceOrientation deviceOrientation { get; set; }

		public static bool GetKeyDown(string name)
		{
			return name == Engine.pressed;
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static ScreenOrientation orientation { get; set; }
	}

	public static class Application
	{
		public static void OpenURL(string url)
		{
			Console.WriteLine("Application.OpenURL(" + url + ")");
		}
	}

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown }

	// The Android banner overlay, which can't be had here: its calls are written to the console.
	public class AndroidJavaObject
	{
		readonly string name;

		public AndroidJavaObject(string name)
		{
			this.name = name;
		}

		public T GetStatic<T>(string fieldName)
		{
			return (T)(object)new AndroidJavaObject(name + "." + fieldName);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Console.WriteLine(name + "." + methodName + "(" + string.Join(", ", args) + ")");
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
