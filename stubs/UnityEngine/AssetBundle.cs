// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
using System;

namespace UnityEngine {
	/// <summary>A bundle of downloaded assets; none can be built here, so it holds nothing.</summary>
	public class AssetBundle : Object {
		public bool Contains(string name) { return false; }

		public Object LoadAsset(string name) { return null; }

		public Object LoadAsset(string name, Type type) { return null; }

		public Object[] LoadAllAssets() { return new Object[0]; }

		public void Unload(bool unloadAllLoadedObjects) {
		}
	}
}
