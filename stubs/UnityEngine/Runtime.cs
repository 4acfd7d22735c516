// Stand-in for the game engine (not rebuilt): clock, settings store, application and device facts, log.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }

		internal static void Advance(float seconds)
		{
			realtimeSinceStartup += seconds;
			deltaTime = seconds * scale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			scale = 1f;
			time = deltaTime = realtimeSinceStartup = 0f;
			fixedDeltaTime = 0.02f;
		}
	}

	/// <summary>Kept in memory for the run.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> store = new Dictionary<string, object>();

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return store.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { store[key] = value; }
		public static void SetFloat(string key, float value) { store[key] = value; }
		public static void SetString(string key, string value) { store[key] = value; }
		public static void DeleteAll() { store.Clear(); }
		/// <summary>
		/// Does nothing in this stub, unlike Unity, where Save writes the settings to disk; values
		/// live only in the in-memory dictionary and are lost when the run ends.
		/// </summary>
		public static void Save() { }
	}

	public enum RuntimePlatform
	{
		OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, WiiPlayer,
		WindowsEditor, IPhonePlayer, XBOX360, PS3, Android
	}

	public static class Application
	{
		/// <summary>The host may set it to play as another device.</summary>
		public static RuntimePlatform platform { get; set; }
		public static string loadedLevelName { get; internal set; } = "";

		/// <summary>Loads the registered scene at the end of the frame.</summary>
		public static void LoadLevel(string name) { EngineHost.LoadLevel(name); }
		/// <summary>
		/// Only logs the address in this stub, unlike Unity, which opens it in the device's
		/// browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("open URL: " + url); }
	}

	public enum iPhoneGeneration
	{
		Unknown, iPhone, iPhone3G, iPhone3GS, iPodTouch1Gen, iPodTouch2Gen, iPodTouch3Gen, iPad1Gen, iPhone4,
		iPodTouch4Gen, iPad2Gen
	}

	public static class iPhoneSettings
	{
		public static iPhoneGeneration generation { get; set; }
		public static string name { get; set; } = "Player";
	}

	public static class SystemInfo
	{
		public static string deviceName { get; set; } = "Player";
		public static string graphicsDeviceName { get; set; } = "Software renderer";
	}

	public static class RenderSettings
	{
		public static Material skybox { get; set; }
	}

	public static class Debug
	{
		public static void Log(object message) { EngineHost.log.WriteLine(message); }
		public static void LogError(object message) { EngineHost.log.WriteLine("error: " + message); }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}
}
