// Stand-in for the Unity engine, which these machines lack: time, logging, the platform, the device,
// the attributes the scripts carry, and Java interop with no Java VM behind it.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale { get; set; } = 1f;
		public static float unscaledDeltaTime => Engine.FrameLength;
		public static float deltaTime => Engine.FrameLength * timeScale;
	}

	/// <summary>
	/// Writes to the console.
	/// </summary>
	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
	}

	public static class Resources
	{
		/// <summary>
		/// The stand-in holds no loaded assets, so the operation is done the next frame.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			var operation = new AsyncOperation();
			Engine.Post(operation.Done);
			return operation;
		}
	}

	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		WindowsPlayer = 2,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
	}

	public static class Application
	{
		/// <summary>
		/// The desktop player of this operating system, or the platform that UNITY_PLATFORM names.
		/// </summary>
		public static RuntimePlatform platform
			=> Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out RuntimePlatform named) ? named
				: OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
				: OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer
				: RuntimePlatform.LinuxPlayer;
	}

	public static class SystemInfo
	{
		/// <summary>
		/// The operating system's machine id, or "n/a" where there is none.
		/// </summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				foreach (var path in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
				{
					var id = File.Exists(path) ? File.ReadAllText(path).Trim() : "";
					if (id.Length > 0) return id;
				}
				return "n/a";
			}
		}
	}

	/// <summary>
	/// There is no Java VM here: no static field is found, so callers take their own fallback.
	/// </summary>
	public class AndroidJavaObject
	{
		public T GetStatic<T>(string fieldName) => default;

		public T CallStatic<T>(string methodName, params object[] args)
			=> throw new InvalidOperationException("no Java VM to call " + methodName);
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}

	public abstract class PropertyAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DefaultExecutionOrder : Attribute
	{
		public int order { get; }
		public DefaultExecutionOrder(int order) => this.order = order;
	}
}

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception
	{
		public AssertionException(string message) : base(message) { }
	}

	public static class Assert
	{
		public static void IsTrue(bool condition, string message = null)
		{
			if (!condition) throw new AssertionException("Value was False. " + message);
		}

		public static void IsNull<T>(T value, string message = null) where T : class
		{
			if (!IsNullValue(value)) throw new AssertionException("Value was not Null. " + message);
		}

		public static void IsNotNull<T>(T value, string message = null) where T : class
		{
			if (IsNullValue(value)) throw new AssertionException("Value was Null. " + message);
		}

		static bool IsNullValue(object value) => value is null || value is Object obj && obj == null;
	}
}
