/*
 * Shows a row of dots in which only the dot at the current index gets the active material and the
 * rest get the inactive one. A swipe steps the index one place right or left with wraparound,
 * repaints the dots and, if a receiver is set, sends it the named message with an index. The dots
 * array must not be empty, because every step takes a modulo by its length.
 */
using UnityEngine;

[AddComponentMenu("GUI/Scripts/Dots")]
public class GUIDots : MonoBehaviour
{
    public Material m_ActiveDotMaterial    = null;
    public Material m_InactiveDotMaterial  = null;
    public GameObject[] m_Dots = null;
    public GameObject m_Receiver  = null;
    public string     m_Method    = null;
    
    private int m_CurrDotIndex = 0;
    public int CurrDotIndex {
        get { return m_CurrDotIndex; }
        set {
            // Adding the length first wraps a step below zero: with 4 dots, -1 becomes 3.
            m_CurrDotIndex = (m_Dots.Length + value) % m_Dots.Length;
            SwitchDotsMaterials();
        }
    }
        
    void Awake()
    {
        SwitchDotsMaterials();
    }
    
    public void Swipe(Vector2 _Dir)
    {
        ProcessDots(_Dir);
        Callback();
    }
    
    public void SetVisibility(bool _Active)
    {
        GetComponent<CollisionObject>().enabled = _Active;
        foreach (GameObject dot in m_Dots)
            dot.GetComponent<Renderer>().enabled = _Active;
    }
    
    public void OverButton   (UIEvent _Event) { }
    public void OutButton    (UIEvent _Event) { }
    public void ProcessButton(UIEvent _Event) { }

    private void Callback()
    {
        if (m_Receiver != null)
            m_Receiver.SendMessage(m_Method, (m_Dots.Length + CurrDotIndex - 1) % m_Dots.Length);
    }
    
    private void ProcessDots(Vector2 _Dir)
    {
        // A zero horizontal direction counts as a step to the left.
        int index = _Dir.x > 0 ? 1 : -1;
        CurrDotIndex = (CurrDotIndex + index + m_Dots.Length) % m_Dots.Length;
        SwitchDotsMaterials();
    }
    
    private void SwitchDotsMaterials()
    {
        for (int index = 0; index < m_Dots.Length; ++index)
            ChangeDot(m_Dots[index], index == m_CurrDotIndex);
    }

    private void ChangeDot(GameObject _Dot, bool _Active)
    {
        _Dot.GetComponent<Renderer>().material = _Active ? m_ActiveDotMaterial : m_InactiveDotMaterial;
    }

}
