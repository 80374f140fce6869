/*
 * Abstract base for dialog nodes: each subclass supplies an ID, Show and Hide. BehaviourType names
 * three numbered hide policies, one of which the buddy dialog passes to UIDialogText.
 */
using System;
using UnityEngine;

[ AddComponentMenu ( "UI/Dialog" ) ]
public abstract class UIDialog : UINode 
{
	// -------------------------------------------------------------------------
    #region Behaviour Type
    // -------------------------------------------------------------------------

    public enum BehaviourType
    {
        Nothing = 0,
        HideIfInvisible = 1,
        HideIfHidden = 2,
    }

    #endregion
	// -------------------------------------------------------------------------
    #region Abstract
	// -------------------------------------------------------------------------

    public abstract string ID { get; }
    public abstract void Hide();
    public abstract void Show();
    #endregion
}
