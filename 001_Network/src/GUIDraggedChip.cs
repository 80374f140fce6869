/*
 * Shows a chip that follows the pointer while a bet chip is dragged over the roulette table, and
 * keeps one such chip alive at a time. While it exists, it replaces the dialog manager's start and
 * hide resolvers, so any dialog that starts or hides first removes the chip. It puts the previous
 * resolvers back on destroy. Each move raycasts from the chip center into the table to light the
 * cell or Anonce under it. On release, it passes a synthetic touch-up at the chip center to the
 * current control round and removes itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

using Network;
using Network.Packets;

public class GUIDraggedChip : UINode
{
	public static GUIDraggedChip instance = null;
	
	public static void Instantiate(Roulette _Roulette, ChipType _ChipType, double _Amount, BetInfo _Bet, int _BetIndex, Vector2 _InitPos)
	{
	    // Any dragged chip that already exists is removed before a new one is created and stored
	    // in the static field.
	    if (ExtensionUINode.IsNotNULL(instance))
	        instance.Remove(-1.0f);
	    
		instance = UITools.CreateObject<GUIDraggedChip>(_Roulette.UIRootForDraggedChip, "DraggedChip");
		instance.Create(_Roulette, _ChipType, _Amount, _Bet, _BetIndex, _InitPos);
	}
	
	public override UIEventType SupportEvents { get { return base.SupportEvents | UIEventType.All; } }
	
    private Func<UIDialog.BehaviourType, bool> m_PrevStartResolver = null;
    private Func<UIDialog.BehaviourType, bool> m_PrevHideResolver = null;
        
	private ChipType m_DraggedChipType = ChipType.Unknown;
	public  ChipType ChipType { get { return m_DraggedChipType; } }
    private Roulette m_Roulette  = null;
    private BetInfo  m_Bet       = new BetInfo();
    private int      m_BetIndex  = -1;
    
	public  BetInfo Bet       { get { return m_Bet;      } }
	public  int     BetIndex  { get { return m_BetIndex; } }
	
    private Vector2 ChipCenter { get { return m_Chip.RectInWCS.center; } }
    private Vector2 ChipOffset { get; set; }
    private UINode m_Chip           = null;
    private UIText m_TextCost       = null;

    /// <summary>
    /// Removes the chip, then defers to the resolver that was installed before this chip, or allows
    /// the dialog when there was none.
    /// </summary>
    private bool OnHideDialogResolver(UIDialog.BehaviourType _Type)
    {
        Remove(-1.0f);
        return m_PrevHideResolver != null ? m_PrevHideResolver(_Type) : true;
    }
    
    private bool OnStartDialogResolver(UIDialog.BehaviourType _Type)
    {
        Remove(-1.0f);
        return m_PrevStartResolver != null ? m_PrevStartResolver(_Type) : true;
    }
    
	protected override void DoAwake()
	{
		base.DoAwake();
		
		// The current resolvers are saved before they are replaced, so DoDestroy can restore them.
		m_PrevStartResolver = DialogManager.instance.OnStartResolver;
		m_PrevHideResolver  = DialogManager.instance.OnHideResolver;
	
        DialogManager.instance.OnStartResolver = OnStartDialogResolver;
        DialogManager.instance.OnHideResolver  = OnHideDialogResolver;
        
        UIRender.HotControl = 0;
	}
	
	protected override void DoDestroy()
	{
        base.DoDestroy();
        
        // Falls back to the manager's default resolvers when none were set at the time this chip
        // woke.
        DialogManager.instance.OnStartResolver = m_PrevStartResolver == null ? DialogManager.StartResolver : m_PrevStartResolver;
        DialogManager.instance.OnHideResolver  = m_PrevHideResolver  == null ? DialogManager.HideResolver  : m_PrevHideResolver;

        // Clears the highlights left by the last move, so none stay lit after the chip is gone.
        ResetSpelledCells();
        UIRender.HotControl = 0;
	}
	
	public CollisionManager.HitInfo HitTheTable(Vector2 _ScreenPoint, Roulette _Roulette, params int[] _Layers)
    {
        // Casts a ray from the GUI camera through the screen point, limited to the given layers.
        return CollisionManager.Raycast(_Roulette.GUICamera.Camera.ScreenPointToRay(_ScreenPoint), Layers.GetFlags(_Layers));
    }

	public void Create(Roulette _Roulette, ChipType _ChipType, double _Amount, BetInfo _Bet, int _BetIndex, Vector2 _InitPos)
	{
        // we create this elements in UICamera plane                
	    base.Create(UICamera.viewPort);
	    
		m_DraggedChipType = _ChipType;
	    m_Roulette  = _Roulette;
	    m_Bet       = _Bet;
	    m_BetIndex  = _BetIndex;
        
        UIStyle chipStyle = UIUtils.GetChipStyle(m_DraggedChipType, false);
        
        float CHIP_SCALE = 1.4f;
        // The sprite is scaled 1.4 times, centered on the start position and then moved 6 units
        // back on both axes: a 50 by 50 sprite gives a 70 by 70 rect at x = initX - 41.
        Rect chipRect = new Rect(_InitPos.x - 0.5f * CHIP_SCALE * chipStyle.SpriteSize.width - 6, _InitPos.y - 0.5f * CHIP_SCALE * chipStyle.SpriteSize.height - 6, CHIP_SCALE * chipStyle.SpriteSize.width, CHIP_SCALE * chipStyle.SpriteSize.height);
        
        m_Chip = UIImage.Create(this, "chip", chipRect, chipStyle);
        // The cost text shares the chip rect, so both start centered at the same point.
        m_TextCost = UIText.Create(this, "chip_cost", chipRect, Utility.CashToCompactString(_Amount), UIRender.GetStyle("game_control_dragged_chip_text"), false);
        
        // Uses one unscaled sprite height on y; MoveEvent adds it only for touch input.
        ChipOffset = new Vector2(0, -chipStyle.SpriteSize.height);
	}

	public override void OnProcessEvent(UIEvent _Event)
	{
        base.OnProcessEvent(_Event);
        
        switch (_Event.Type)
        {
	    case UIEventType.TouchMove:
	        MoveEvent(_Event);
	        break;
	    case UIEventType.TouchUp:
	        TouchUpEvent();
	        break;
	    }
	    
	    // Every event except touch-up is marked as used.
	    if (_Event.Type != UIEventType.TouchUp)
            UseEvent(_Event);
	}

	private void TouchUpEvent()
	{
        if (m_Roulette.CurrControlRound != null)
            m_Roulette.CurrControlRound.Select(new UIEvent(){ Position = ChipCenter, Type = UIEventType.TouchUp });
        Remove(-1.0f);
	}
	
	private void MoveEvent(UIEvent _Event)
	{
        // Highlights are reset on every move, so only the target under the current chip center
        // stays lit.
        ResetSpelledCells();
                
        // The chip center is in UI camera world space, so it is turned into a screen point before
        // the GUI camera raycast.
        Vector2 spelledPos = (Vector2)UICamera.Camera.WorldToScreenPoint(ChipCenter);
        
        CollisionManager.HitInfo hitResult = HitTheTable(spelledPos, m_Roulette, new int[] { m_Roulette.LayerAnonce, m_Roulette.LayerCell });
	    Cell toSpel = null;
	    if (hitResult != null) {
	        if (hitResult.Collision.layer == m_Roulette.LayerCell)
	            toSpel = hitResult.Collision.GetComponent<Cell>();
	        // A hit on the Anonce layer sets the active Anonce instead of a cell highlight.
	        if (hitResult.Collision.layer == m_Roulette.LayerAnonce) {
                Anonce anonce = hitResult.Collision.GetComponent<Anonce>();
                if (anonce != null)
                    SetSpelledAnonce(anonce);
	        }
	    }
        if (toSpel != null)
            SetSpelledCells(new Cell[1] { toSpel });

		if (ExtensionUINode.IsNotNULL(m_Chip)) {
            // The offset moves each element's center onto the pointer; for touch input, ChipOffset
            // is added on top.
            m_Chip.Offset = _Event.Position - m_Chip.RectInLCS.center;
            if (_Event.SourceType == UIEventSource.Touch)
                m_Chip.Offset += ChipOffset;
        }
		if (ExtensionUINode.IsNotNULL(m_TextCost)) {
            m_TextCost.Offset = _Event.Position - m_TextCost.RectInLCS.center;
                if (_Event.SourceType == UIEventSource.Touch)
                    m_TextCost.Offset += ChipOffset;
        }
	}
		
    private void SetSpelledCells(Cell[] _Cells)
    {
        m_Roulette.Tablo.SetActiveCells(_Cells, true, 1.0f);
    }
    
    private void SetSpelledAnonce(Anonce _Anonce)
    {
        m_Roulette.Tablo.ActiveAnonce = _Anonce;
    }
    
    private void ResetSpelledCells()
    {
        m_Roulette.Tablo.ResetActiveCells();
        m_Roulette.Tablo.ResetAnonceCells();
    }        
}
