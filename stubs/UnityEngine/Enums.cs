// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
namespace UnityEngine {
	/// <summary>The platforms the scripts compare against; the stand-in reports Android.</summary>
	public enum RuntimePlatform {
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		WebGLPlayer = 17,
	}

	/// <summary>How the device reaches the network.</summary>
	public enum NetworkReachability {
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2,
	}

	/// <summary>The kind of a logged message, as passed to Application.logMessageReceived.</summary>
	public enum LogType {
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4,
	}
}
