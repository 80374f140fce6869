// Part of the engine stand-in (Unity is not rebuilt; placeholders draw nothing): layer names to layer numbers.
using System.Collections.Generic;

namespace UnityEngine {
	public struct LayerMask {
		static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int> {
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
		};
		static int s_NextUserLayer = 8;

		/// <summary>The built-in layers keep Unity's numbers. The project's layer settings are not shipped, so another
		/// name gets the next free user layer (8..31) the first time it is asked for, and keeps it; -1 once all are used.</summary>
		public static int NameToLayer(string layerName) {
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (s_Layers) {
				int layer;
				if (s_Layers.TryGetValue(layerName, out layer)) return layer;
				if (s_NextUserLayer > 31) return -1;
				layer = s_NextUserLayer++;
				s_Layers[layerName] = layer;
				return layer;
			}
		}
	}
}
