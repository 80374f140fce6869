// Part of the engine stand-in (Unity is not rebuilt; placeholders draw nothing): bodies and colliders hold what is set; no physics runs.
namespace UnityEngine {
	public enum ForceMode {
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5,
	}

	/// <summary>No simulation: a force or torque changes the velocity at once as a VelocityChange would
	/// (mass 1, no time step), and nothing moves the body afterwards.</summary>
	public class Rigidbody : Component {
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public bool detectCollisions { get; set; } = true;

		public void AddForce(Vector3 force, ForceMode mode) { if (!isKinematic) velocity += force; }
		public void AddTorque(Vector3 torque, ForceMode mode) { if (!isKinematic) angularVelocity += torque; }
	}

	public class Collider : Component {
		public bool enabled { get; set; } = true;
	}

	public class SphereCollider : Collider {
		public float radius { get; set; } = 0.5f;
	}

	/// <summary>What a contact reports; no physics runs, so the engine never makes one itself.</summary>
	public class Collision {
		public Collision(GameObject gameObject, Vector3 relativeVelocity) {
			this.gameObject = gameObject;
			this.relativeVelocity = relativeVelocity;
		}

		public GameObject gameObject { get; private set; }
		public Vector3 relativeVelocity { get; private set; }
		/// <summary>Unity 5 keeps this old name as relativeVelocity.</summary>
		public Vector3 impactForceSum { get { return relativeVelocity; } }
	}
}
