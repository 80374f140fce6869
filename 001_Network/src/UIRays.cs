/*
 * Draws a ring of ray sprites around the centre of a clipped rectangle and can spin them.
 * ANGULAR_SPEED serves both as the angle between rays and as the spin speed in degrees per second.
 * 360 / 30 gives 12 rays, each on its own pivot node under a shared rotation node. When rotation
 * is enabled, Update turns that shared node every frame.
 */
using System;
using UnityEngine;

public class UIRays : UINode
{
	private const Single ANGULAR_SPEED = 30f;

	private UINode m_RotationNode;
    private Boolean m_Rotate;


    public static UIRays Create(UINode _Group, String _ID, Rect _Rect, Boolean _Rotate)
    {
        var _Instantiated = UITools.CreateObject<UIRays>(_Group, _ID);

        _Instantiated.Create(_Rect, _Rotate);

        return _Instantiated;
    }

    private void Create(Rect _Rect, Boolean _Rotate)
    {
		// The offset trims one unit from the bottom of the node's rectangle. Clipping is then
		// enabled, so rays outside the node are cut off.
		var _Correction = new RectOffset(0, 0, 0, 1);
		Create(_Correction.Remove(_Rect));
		EnableAttribute(UIAttributeClipping.ID, true);

		// A zero-size node at the centre of the requested rectangle, expressed relative to this
		// node's own origin. All rays turn about this point.
		var _RotationNodeRect = new Rect(
            _Rect.center.x - Rect.x,
            _Rect.center.y - Rect.y,
			0f,
			0f);

        m_RotationNode = UINode.Create(this, "rotation", _RotationNodeRect, false);
		m_RotationNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;

		var _Angle = ANGULAR_SPEED;
		var _RayNum = Mathf.RoundToInt(360f/_Angle);

		for(var i = 0; i < _RayNum; i++)
		{
            CrtRay(m_RotationNode, _Angle*i);
		}

		m_Rotate = _Rotate;
    }

    private void Update()
    {
        if(m_Rotate)
        {
			// Spins at 30 degrees per second, frame-rate independent through deltaTime.
			m_RotationNode.transform.Rotate(new Vector3(0f, 0f, Time.deltaTime*ANGULAR_SPEED));
        }
    }

	private UINode CrtRay(UINode _Group, Single _Angle)
	{
		var _Style = UIRender.GetStyle("dialog_rays");
		var _PivotRect = new Rect(0f, 0f, _Style.SpriteSize.width, _Style.SpriteSize.height);
		var _PivotNode = UINode.Create(_Group, "ray_pivot", _PivotRect, false);

		// The sprite is shifted left by half its width, so it is centred on its pivot and extends
		// from it. Rotating the pivot then swings the ray around the centre.
		var _RayRect = new Rect(-0.5f*_Style.SpriteSize.width , 0f, _Style.SpriteSize.width, _Style.SpriteSize.height);
		var _RayImage = UIImage.Create(_PivotNode, "ray", _RayRect, _Style, false);

		_PivotNode.transform.Rotate(new Vector3(0f, 0f, _Angle));

		return _RayImage;
	}
}
