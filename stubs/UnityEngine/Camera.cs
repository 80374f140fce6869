// Part of the engine stand-in (Unity is not rebuilt; placeholders draw nothing): cameras hold their settings and map points with plain projections.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>Nothing is rendered. Points are mapped as Unity does: the camera looks along its transform's forward (+z),
	/// its viewport is rect (normalised) of the screen, an orthographic camera sees orthographicSize world units
	/// above and below its centre, a perspective one fieldOfView degrees from bottom to top.</summary>
	public class Camera : Behaviour {
		/// <summary>The first enabled camera on an active object, as Unity's main camera (there is no "MainCamera" tag lookup).</summary>
		public static Camera main {
			get {
				foreach (Camera c in FindObjectsOfType<Camera>()) if (c.enabled) return c;
				return null;
			}
		}

		/// <summary>The enabled cameras on active objects.</summary>
		public static Camera[] allCameras {
			get {
				List<Camera> list = new List<Camera>();
				foreach (Camera c in FindObjectsOfType<Camera>()) if (c.enabled) list.Add(c);
				return list.ToArray();
			}
		}

		public float depth { get; set; }
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;

		/// <summary>Width over height of the part of the target (render texture or screen) that the camera covers.</summary>
		public float aspect {
			get {
				Rect p = PixelRect();
				return p.height > 0f ? p.width / p.height : 1f;
			}
		}

		/// <summary>Draws nothing.</summary>
		public void Render() { }

		/// <summary>Screen pixels for x and y, distance in front of the camera for z.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfH = HalfHeightAt(p.z), halfW = halfH * aspect;
			Rect px = PixelRect();
			float nx = halfW != 0f ? p.x / halfW : 0f, ny = halfH != 0f ? p.y / halfH : 0f;
			return new Vector3(px.x + (nx + 1f) * 0.5f * px.width, px.y + (ny + 1f) * 0.5f * px.height, p.z);
		}

		/// <summary>The inverse of WorldToScreenPoint: z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position) {
			Rect px = PixelRect();
			float nx = px.width != 0f ? (position.x - px.x) / px.width * 2f - 1f : 0f;
			float ny = px.height != 0f ? (position.y - px.y) / px.height * 2f - 1f : 0f;
			float halfH = HalfHeightAt(position.z), halfW = halfH * aspect;
			return transform.position + transform.rotation * new Vector3(nx * halfW, ny * halfH, position.z);
		}

		/// <summary>A ray from the near plane through the screen point.</summary>
		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
			return new Ray(origin, direction);
		}

		float HalfHeightAt(float distance) {
			return orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		Rect PixelRect() {
			float w = targetTexture != null ? targetTexture.width : Screen.width;
			float h = targetTexture != null ? targetTexture.height : Screen.height;
			Rect r = rect;
			return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
		}
	}
}
