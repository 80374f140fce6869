// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
namespace UnityEngine {
	/// <summary>
	/// A component that can be switched on and off; a MonoBehaviour gets OnEnable/OnDisable when that changes its activity.
	/// </summary>
	public class Behaviour : Component {
		internal bool m_Enabled = true;

		/// <summary>Whether the behaviour is switched on.</summary>
		public bool enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled == value) return;
				m_Enabled = value;
				PlayerLoop.EnabledChanged(this);
			}
		}

		/// <summary>Enabled and on a GameObject active in the hierarchy.</summary>
		public bool isActiveAndEnabled { get { return m_Enabled && !m_Destroyed && m_GameObject != null && m_GameObject.activeInHierarchy; } }
	}
}
