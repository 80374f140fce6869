using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A glow of one or more sprite layers that turn and pulse: each layer is an image centred in the
/// rect; every frame its config gives the degrees to turn by and its alpha, from the time since the
/// glow was made and the frame's delta time. The glow's Color tints every layer.
/// </summary>
public class UIAnimatedGlow : UINode
{
	#region Types

	/// <summary>One layer: its style, and functions of (time, delta time) for the turn (degrees this frame) and the alpha.</summary>
	public class SpriteConfig
	{
		public SpriteConfig(UIStyle _Style, Func<float, float, float> _Rotation, Func<float, float, float> _Alpha)
		{
			Style = _Style ?? UIStyle.none;
			Rotation = _Rotation;
			Alpha = _Alpha;
		}

		/// <summary>The sprite of the layer.</summary>
		public UIStyle Style { get; private set; }
		/// <summary>The degrees to turn by this frame (null: no turning).</summary>
		public Func<float, float, float> Rotation { get; private set; }
		/// <summary>The alpha of the layer (null: opaque).</summary>
		public Func<float, float, float> Alpha { get; private set; }
	}

	private class Layer
	{
		public SpriteConfig Config;
		public UINode Pivot;
		public float Angle;
	}

	#endregion

	#region Fields

	private readonly List<Layer> m_Layers = new List<Layer>();
	private float m_StartTime;

	#endregion

	#region Create

	public static UIAnimatedGlow Create(UINode _Group, Rect _Rect, params SpriteConfig[] _Configs)
	{
		UIAnimatedGlow glow = UITools.CreateObject<UIAnimatedGlow>(_Group, "glow");
		glow.Create(_Rect, _Configs);
		return glow;
	}

	public void Create(Rect _Rect, SpriteConfig[] _Configs)
	{
		base.Create(_Rect);
		IgnoreEvents = true;
		m_StartTime = Time.time;
		if (_Configs == null)
			return;
		for (int i = 0; i < _Configs.Length; i++)
		{
			if (_Configs[i] == null)
				continue;
			// The pivot sits at the centre, so turning it turns the image about its centre.
			UINode pivot = UINode.Create(this, "layer_" + i, new Rect(0f, 0f, 0f, 0f), false);
			pivot.Offset = RectInLCS.center;
			UIImage.Create(pivot, "sprite", new Rect(-_Rect.width * 0.5f, -_Rect.height * 0.5f, _Rect.width, _Rect.height), _Configs[i].Style);
			m_Layers.Add(new Layer { Config = _Configs[i], Pivot = pivot, Angle = 0f });
		}
		Animate(0f, 0f);
	}

	#endregion

	#region Animation

	/// <summary>The number of layers.</summary>
	public int LayerCount { get { return m_Layers.Count; } }

	protected override void DoUpdate()
	{
		base.DoUpdate();
		Animate(Time.time - m_StartTime, Time.deltaTime);
	}

	private void Animate(float _Time, float _DeltaTime)
	{
		foreach (Layer layer in m_Layers)
		{
			if (layer.Pivot.IsNULL())
				continue;
			if (layer.Config.Rotation != null)
			{
				layer.Angle = Mathf.Repeat(layer.Angle + layer.Config.Rotation(_Time, _DeltaTime), 360f);
				layer.Pivot.transform.localRotation = Quaternion.Euler(0f, 0f, -layer.Angle);
			}
			if (layer.Config.Alpha != null)
				layer.Pivot.Alpha = Mathf.Clamp01(layer.Config.Alpha(_Time, _DeltaTime));
		}
	}

	#endregion
}
