/*
 * Draws one roulette player in the portrait layout. Each update it marks the player as confirmed
 * once their bets are confirmed. The shown amount can be the balance, the last win or the total
 * bet, and in bet mode it is coloured by the player's chip colour. Instantiate builds the view
 * with a left orientation unless another is passed.
 */
using UnityEngine;

public class GUIPlayerViewPortraitRoulette : GUIPlayerViewPortrait
{
  private Roulette m_Table;

    public override Table Table
    {
        get
        {
            return this.m_Table;
        }
        protected set
        {
            Roulette roulette = value as Roulette;
            // Only a Roulette or null is stored. Any other table type is logged as an error and
            // the previous table is kept.
            if (roulette == null && value != null)
                Print.LogError("GUIPlayerViewPortraitRoulette.Table should be of type Roulette!");
            else
                this.m_Table = roulette;
        }
    }

    protected override bool HasConfirmView
    {
        get
        {
            return true;
        }
    }

    protected override float GiftViewOffs
    {
        get
        {
            return this.ViewRect.center.y;
        }
    }

    public static GUIPlayerViewPortraitRoulette Instantiate(UINode _Group, Rect _Rect, Table _Table, PlayerBase _Player, bool _ShowOwnPlayer, PlayerViewOrientation _Orientation = PlayerViewOrientation.Left)
    {
        GUIPlayerViewPortraitRoulette view = UITools.CreateObject<GUIPlayerViewPortraitRoulette>(_Group, "PlayerView");
        view.Create(_Rect, _Table, _Player, _ShowOwnPlayer, _Orientation, true);
        return view;
    }

    protected override void UpdateView()
    {
        // The confirm state is set before base.UpdateView runs. The direct cast requires Player to
        // be a PlayerRoulette.
        this.SetConfirm(((PlayerRoulette) this.Player).BetsConfirmed);
        base.UpdateView();
    }

    protected override double GetDisplayMoneyTargetValue()
    {
        // Shows 0 when there is no player or the player has left. Otherwise the value follows the
        // display mode. A mode with no case falls back to Money, and TotalBet gives 0 for a player
        // that is not a PlayerRoulette.
        if (this.Player != null && !this.Player.Leave)
        {
            switch (this.CurrDisplayMoneyMode)
            {
                case GUIPlayerView.CurrentDisplayMoneyMode.InGame:
                    return this.Player.Money;
                case GUIPlayerView.CurrentDisplayMoneyMode.LastWin:
                    return this.Player.LastWin;

                case GUIPlayerView.CurrentDisplayMoneyMode.TotalBet:
                    PlayerRoulette playerRoulette = this.Player as PlayerRoulette;
                    return playerRoulette == null ? 0.0 : playerRoulette.TotalBet;
            }
            return this.Player.Money;
        }
        else
            return 0.0;
    }

    protected override Color GetDisplayMoneyColor()
    {
        // Uses the same mode selection as GetDisplayMoneyTargetValue, so each value and its colour
        // stay paired. The total bet takes the player's chip colour, and every other case uses
        // DefaultColor.
        if (this.Player != null && !this.Player.Leave)
        {
            switch (this.CurrDisplayMoneyMode)
            {
                case GUIPlayerView.CurrentDisplayMoneyMode.InGame:
                    return this.DefaultColor;
                case GUIPlayerView.CurrentDisplayMoneyMode.LastWin:
                    return this.WinColor;

                case GUIPlayerView.CurrentDisplayMoneyMode.TotalBet:
                    PlayerRoulette playerRoulette = this.Player as PlayerRoulette;
                    return playerRoulette == null ? this.DefaultColor : this.GetBetColor(playerRoulette.ChipColor);
            }
            return this.DefaultColor;
        }
        else
            return this.DefaultColor;
    }

	private Color GetBetColor(int _PlayerColor)
	{
		// Turns chip indexes 0 to 4 into fixed RGB colours given as bytes over 255, so index 1
		// gives (0, 179/255 ≈ 0.702, 0). Any other index returns DefaultColor.
		switch (_PlayerColor)
        {
		    case 0:
		        return new Color(242f / 255f, 17f / 255f, 56f / 255f);
		    case 1:
                return new Color(0f, 179f / 255f, 0f);
		    case 2:
                return new Color(0f, 162f / 255f, 255f / 255f);
		    case 3:
                return new Color(255f / 255f, 144f / 255f, 0f);
		    case 4:
                return new Color(204f / 255f, 0f, 255f / 255f);
		    default:
		        return this.DefaultColor;
		}
	}
}
