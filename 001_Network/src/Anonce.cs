/*
 * Marks a group of roulette cells as an announcement target. Initialize resolves each cell type id
 * through the roulette, keeps only the cells it finds, stores the tap views and moves the object
 * onto the roulette's announcement layer.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Common/Anonce")]
public class Anonce : MonoBehaviour {
    public GameObject[]     m_TapViews;

    public Cell[]   Cells { get; private set; }

    public void     Initialize(Roulette _Roulette, ulong[] _Cells, GameObject[] _TapViews = null) {
        List<Cell> cs = new List<Cell>();
        foreach (ulong c in _Cells) {
            Cell cell = _Roulette.FindCellByTypes(c);
            if (cell != null) {
                cs.Add(cell);
            }
        }
        Cells = cs.ToArray();
        // Replaces the inspector-assigned array, with null when the argument is omitted.
        m_TapViews = _TapViews;
        gameObject.layer = _Roulette.LayerAnonce;
    }
}
