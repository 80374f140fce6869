/*
 * Remembers the object's world position at Start for GetDefaultPos, which returns a zero vector
 * before then, and sets its WeightShadow child to render queue 3001.
 */
using UnityEngine;


[AddComponentMenu("Scripts/Common/Weight")]
public class Weight : MonoBehaviour 
{
    private Vector3 m_Default;

    public Vector3 GetDefaultPos()
    {
        return m_Default;
    }

	// Use this for initialization
	void Start () 
    {
        m_Default = transform.position;

        GameObject oShadowWeight = transform.FindChild("WeightShadow").gameObject;
        oShadowWeight.GetComponent<Renderer>().material.renderQueue = 3001; // transparent queue
	}
}
