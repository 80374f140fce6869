using System.Xml.Linq;

/// <summary>
/// A seat's turn to act begins (STATUS 1, TIME seconds) or ends (pushed as C N="STAKE").
/// </summary>
public class PlayerStakeEventArgs : CommonActionEventArgs
{
	public PlayerStakeEventArgs(XContainer _Node) : base(_Node)
	{
	}

	public PlayerStakeEventArgs(PlayerStakeEventArgs _Original) : base(_Original)
	{
	}

	public override GameEventArgs Clone()
	{
		return new PlayerStakeEventArgs(this);
	}

	public override void Invoke()
	{
		EventSink.InvokePlayerStake(this);
	}
}
