/// <summary>
/// Poker-specific seat data that every poker player exposes: the stake, the dealer flag, a state
/// text and a chat view.
/// </summary>
public abstract class PlayerPoker : PlayerBase
{
    public abstract double Stake { get; set; }
    public abstract bool IsDealer { get; set; }
    public abstract string State { get; set; }
    
    public abstract GUIChatView ChatView { get; }
}
