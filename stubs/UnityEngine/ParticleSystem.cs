// Part of the engine stand-in (Unity is not rebuilt; placeholders draw nothing): a particle system holds its settings and emits nothing.
namespace UnityEngine {
	public class ParticleSystem : Component {
		public float startSize { get; set; } = 1f;
	}
}
