/// <summary>
/// Plain holder of minimum, maximum and total bets with a buy-in range.
/// </summary>
public class BetMinMax
{
    public double MinBet;
    public double MaxBet;
    public double TotalBet;
    public Buyin Buyins;
}
