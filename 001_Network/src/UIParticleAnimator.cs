/*
 * Wraps a particle prefab loaded from a file as a UI node and lets its particle start sizes be
 * scaled together. Create records every child ParticleSystem, including inactive ones, along with
 * its start size at that moment. StartSizeScale multiplies those recorded sizes, so repeated
 * changes do not compound. A scale set before Create is only stored and takes effect once it is
 * set again.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Classe per gestire una particella 
/// </summary>
public class UIParticleAnimator : UINode
{
    #region Private Classes
    class ParticleParam
    {
        public ParticleSystem Particles;
        /// <summary>
        /// The size read at Create time, which every scaling starts from.
        /// </summary>
        public float StartSize;
    }
    #endregion

    #region Properties
    List<ParticleParam> m_Particles;
    float m_StartSizeScale = 1.0f;
    #endregion

    #region Createor
    /// <summary>
    /// Create an UIParticleAnimator
    /// </summary>
    /// <param name="_Parent">Parent</param>
    /// <param name="_ID">ID</param>
    /// <param name="_Rect">Rect</param>
    static public UIParticleAnimator Create(UINode _Parent, string _ID, Rect _Rect, string _FileName)
    {
        UIParticleAnimator lObject = UITools.InstantiateObject<UIParticleAnimator>(_Parent, _ID, _FileName);
        lObject.Create(_Rect);

        return lObject;
    }
    #endregion

    #region Set/Get
    /// <summary>
    /// Imposta la scala
    /// </summary>
    public float StartSizeScale
    {
        get
        {
            return m_StartSizeScale;
        }

        set
        {
            m_StartSizeScale = value;
            if (m_Particles != null)
            {
                for (int i = 0; i < m_Particles.Count; i++)
                {
                    // With a recorded size of 2, a scale of 1.5 gives 3; setting 0.5 afterwards
                    // gives 1, not 1.5.
                    m_Particles[i].Particles.startSize = m_Particles[i].StartSize * m_StartSizeScale;
                }
            }
        }
    }

    #endregion

    #region Overrides
    /// <summary>
    /// Metodo di awake chiamato unity
    /// </summary>
    protected override void DoAwake()
    {
        base.DoAwake();
        HasMeshes = true;
    }
    #endregion

    #region Private
    /// <summary>
    /// Update per aggiornamento valori
    /// </summary>
    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);
        UpdateParticles();
    }

    /// <summary>
    /// Update della dimensione delle particle
    /// </summary>
    void UpdateParticles()
    {
        // The list is rebuilt on each call, so particle systems added later are picked up only by
        // another Create.
        m_Particles = new List<ParticleParam>();
        ParticleSystem[] l_Particles = this.gameObject.GetComponentsInChildren<ParticleSystem>(true);

        if (l_Particles != null)
        {
            for (int i = 0; i < l_Particles.Length; i++)
            {
                m_Particles.Add(new ParticleParam { Particles = l_Particles[i], StartSize = l_Particles[i].startSize });
            }
        }
    }
    #endregion
}
