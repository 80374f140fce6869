/*
 * Draws the chips in player trays by writing chip values into vector properties of one shared
 * material. There are no per-chip objects for the trays. Each tray slot from index 1 up maps to a
 * Vector4 named "_Color" plus (index − 1), whose x, y and z hold the value for places 0, 1 and 2.
 * SetChip records each change, and LateUpdate writes only the vectors changed since the last frame
 * to the material. Slot positions and rotations come from the per-place TrayChips arrays.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlackjackTrayMaster : MonoBehaviour
{
    [SerializeField]
    private Material m_TrayMaterial;

    [SerializeField]
    private TrayChips[] m_TrayChips;

    private int m_MaxLength;

    private Dictionary<int, Vector4> m_Colors = new Dictionary<int, Vector4>();
    private Dictionary<int, Vector4> m_ColorsTemp = new Dictionary<int, Vector4>();

    private void Awake()
    {
        // The color table is sized to the longest chip list across all places, so any slot of any
        // place has a vector entry.
        m_MaxLength = -1;

        for (int i = 0; i < m_TrayChips.Length; i++)
        {
            m_MaxLength = Mathf.Max(m_TrayChips[i].Chips.Length, m_MaxLength);
        }

        for (int i = 0; i < m_MaxLength; i++)
        {
            m_Colors[i] = new Vector4(0f, 0f, 0f, 0f);
        }

        for (int trayIndex = 0; trayIndex < m_TrayChips.Length; trayIndex++)
        {
            for (int i = 0; i < m_TrayChips[trayIndex].Chips.Length; i++)
            {
                // Every slot starts as Unknown, which also queues all vectors for the first
                // LateUpdate.
                SetChip(trayIndex, i, ChipType.Unknown);
            }
        }
    }

    private void LateUpdate()
    {
        foreach (KeyValuePair<int, Vector4> pair in m_ColorsTemp)
        {
            m_TrayMaterial.SetVector("_Color" + pair.Key, pair.Value);
        }
        m_ColorsTemp.Clear();
    }

    public Vector3 GetChipPosition(int _Place, int _Index)
    {
        // Indexes past the end are clamped to the last slot of that place.
        if (_Index >= m_TrayChips[_Place].Chips.Length)
        {
            return GetChipPosition(_Place, m_TrayChips[_Place].Chips.Length - 1);
        }
        return m_TrayChips[_Place].Chips[_Index].Position;
    }

    public Quaternion GetChipRotation(int _Place, int _Index)
    {
        if (_Index >= m_TrayChips[_Place].Chips.Length)
        {
            return GetChipRotation(_Place, m_TrayChips[_Place].Chips.Length - 1);
        }
        return m_TrayChips[_Place].Chips[_Index].Rotation;
    }

    public void Clear(int _Place)
    {
        for (int i = 0; i < m_TrayChips[_Place].Chips.Length; i++)
        {
            SetChip(_Place, i, ChipType.Unknown);
        }
    }

    public void SetChip(int _Place, int _Index, ChipType _ChipType, bool debug = false)
    {
        // Slot 0 has no shader vector and is ignored. Slot n writes vector n − 1.
        if (_Index == 0)
            return;
        _Index -= 1;
        // Unknown becomes 2.0. Any other type becomes (type − 1) × 0.1953125, so a type value of 3
        // gives 0.390625.
        float colorValue = _ChipType == ChipType.Unknown ? 2.0f : 0.0f + ((int)_ChipType - 1) * 0.1953125f;
        var color = m_Colors[_Index];

        // A place other than 0, 1 or 2 leaves the vector unchanged, though it is still queued for
        // writing.
        switch (_Place)
        {
            case 0:
                color.x = colorValue;
                break;
            case 1:
                color.y = colorValue;
                break;
            case 2:
                color.z = colorValue;
                break;
        }

        m_Colors[_Index] = color;
        m_ColorsTemp[_Index] = color;
    }

    /// <summary>
    /// The color table and its length are built in Awake from the arrays present then. This call
    /// does not rebuild them.
    /// </summary>
    public void InitPositions(TrayChips[] _TrayChipTransforms, Material _Material)
    {
        m_TrayChips = _TrayChipTransforms;
        m_TrayMaterial = _Material;
    }
}
