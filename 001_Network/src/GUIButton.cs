/*
 * Swaps this object's renderer between a normal and a hover material, and forwards hover and press
 * events by name through SendMessage to a receiver object. A press also sends the object name and
 * event position to StatisticManager and puts the normal material back.
 */
using UnityEngine;

[AddComponentMenu("GUI/Scripts/Button")]
public class GUIButton : MonoBehaviour
{

	public string m_Method;
	public string m_DoOver;
	public GameObject m_Receiver;
	
	public Material m_Normal;
	public Material m_Over;

	public int m_RenderQueue;

	public bool m_DontChangeMaterial;

    public float m_Delay = .2f;

	void Awake ()
	{
		SetMaterial (m_Normal);
	}

	public void OverButton (UIEvent _Event)
	{
		if (m_Receiver != null && !string.IsNullOrEmpty(m_DoOver))
        {
			m_Receiver.SendMessage(m_DoOver, _Event);
        }
        SetMaterial(m_Over);
	}

	public void OutButton (UIEvent _Event)
	{
		SetMaterial (m_Normal);
	}

	public void ProcessButton (UIEvent _Event)
	{
		if (m_Receiver != null && !string.IsNullOrEmpty(m_Method))
        {
            m_Receiver.SendMessage(m_Method, _Event);
        }
		SetMaterial (m_Normal);

		StatisticManager.LogButtonPressed(gameObject.name, _Event.Position);
	}

	public void RefreshMaterial()
	{
		SetMaterial (m_Normal);
	}

	void SetMaterial(Material _Material)
	{
        // The swap is skipped when there is no Renderer or when m_DontChangeMaterial is set. An
        // m_RenderQueue of zero leaves the material's own render queue in place.
        if (GetComponent<Renderer>() != null && ! m_DontChangeMaterial)
        {
    		GetComponent<Renderer>().material = _Material;
            
            if(m_RenderQueue != 0 && _Material != null)
            {
                GetComponent<Renderer>().material.renderQueue = m_RenderQueue;
            }
        }
	}
}
