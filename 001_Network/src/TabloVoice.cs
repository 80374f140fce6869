/*
 * Switches the table's voice panel between a compact state, where only the show button is
 * clickable and visible, and an expanded state, where the tap cells, the hide button collider and
 * the config's Voice object are active. SampleAnimation drives the switch from table animation
 * frames, Init starts in the expanded state and sets up materials, and TurnVoicePanel forces
 * either state. Both helper methods find the Roulette lazily and hide the buttons when the config
 * has no Voice object.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Common/TabloVoice")]
public class TabloVoice : MonoBehaviour
{
    private Roulette m_Roulette;

    public GameObject m_VoiceTapViewCells;

    public GameObject m_ShowVoiceButton;
    public GameObject m_HideVoiceButton;
    public GameObject m_VoicePanel;

    [SerializeField]
    private GameObject m_AmericanRoulettist;


    /// <summary>
    /// During the VOICE_LESS animation the colliders switch to compact on its first frame, but the
    /// show button appears only on its last frame. Any other animation keeps the panel expanded on
    /// every sampled frame.
    /// </summary>
    public void SampleAnimation( TableAnimationManager.AnimationArg _Arg )
    {
        if(m_Roulette.CurrAnimation == TableAnimationManager.TableAnimationState.VOICE_LESS)
        {
            if(_Arg.FirstFrame)
            {
                TweakButtonsColliders(true);
            }
            if(_Arg.LastFrame)
            {
                TweakButtonsVisibility(true);
            }
        }
        if(m_Roulette.CurrAnimation != TableAnimationManager.TableAnimationState.VOICE_LESS)
        {
            TweakButtonsColliders(false);
            TweakButtonsVisibility(false);
        }
    }

    public void Init()
    {
        // These calls come first because they find m_Roulette if it is unset, and the material
        // assignment below dereferences it.
        TweakButtonsColliders(false);
        TweakButtonsVisibility(false);

        m_VoicePanel.GetComponent<Renderer>().sharedMaterial = m_Roulette.m_SharedTabloMaterial;

        if( m_Roulette.TableType == RouletteType.American )
        {
            m_AmericanRoulettist.GetComponent<Renderer>().material = m_Roulette.m_SharedTabloMaterial;
            // 2999 sits just below Unity's transparent queue (3000), so this renderer draws before
            // transparent objects.
            m_AmericanRoulettist.GetComponent<Renderer>().material.renderQueue = 2999;
        }
        else
        {
            m_AmericanRoulettist.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// _On true selects the compact state, so turning the panel on shows only the show button.
    /// </summary>
    public void TurnVoicePanel( bool _On )
    {
        gameObject.SetActive( _On );
        TweakButtonsColliders( _On );
        TweakButtonsVisibility( _On );
    }

    private void TweakButtonsColliders( bool _CompactMode )
    {
        if( ExtensionUINode.IsNULL( m_Roulette ) )
        {
            m_Roulette = FindObjectOfType(typeof(Roulette)) as Roulette;
        }

        // With no Voice object both buttons are deactivated, and the tap cells and colliders are
        // left as they were.
        if(m_Roulette.GetConfig().Voice == null)
        {
            m_ShowVoiceButton.SetActive(false);
            m_HideVoiceButton.SetActive(false);
            return;
        }
        
        if(_CompactMode)
        {
            m_VoiceTapViewCells.SetActive(false);
        }
        else
        {
            m_VoiceTapViewCells.SetActive(true);
        }


        if(_CompactMode)
        {
            m_ShowVoiceButton.GetComponent<CollisionObject>().enabled = true;
            m_HideVoiceButton.GetComponent<CollisionObject>().enabled = false;

            if(m_Roulette.GetConfig().Voice != null)
            {
                m_Roulette.GetConfig().Voice.SetActive(false);
            }
        }
        else
        {
            m_ShowVoiceButton.GetComponent<CollisionObject>().enabled = false;
            m_HideVoiceButton.GetComponent<CollisionObject>().enabled = true;

            if(m_Roulette.GetConfig().Voice != null)
            {
                m_Roulette.GetConfig().Voice.SetActive(true);
            }
        }
    }

    private void TweakButtonsVisibility( bool _CompactMode )
    {
        if( ExtensionUINode.IsNULL( m_Roulette ) )
        {
            m_Roulette = FindObjectOfType(typeof(Roulette)) as Roulette;
        }

        if(m_Roulette.GetConfig().Voice == null)
        {
            m_ShowVoiceButton.GetComponent<Renderer>().enabled = false;
            return;
        }

        if(_CompactMode)
        {
            m_ShowVoiceButton.GetComponent<Renderer>().enabled = true;
        }
        else
        {
            m_ShowVoiceButton.GetComponent<Renderer>().enabled = false;
        }
    }
}
