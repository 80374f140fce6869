/// <summary>
/// Declares the abstract roulette player contract: name, avatar, chip color, total bet and a
/// bets-confirmed flag, a chat view, begin and end hooks, a per-time-step Process, and methods that
/// create, repeat and remember bets and total the last bet over given cells.
/// </summary>
public abstract class PlayerRoulette : PlayerBase
{
    public abstract string Name { get; }
    public abstract UnityEngine.Texture Avatar {get;set;}
    public abstract double TotalBet {get;set;}
    public abstract int ChipColor { get; set; }
    public abstract bool BetsConfirmed {get;set;}

    public abstract double TotalLastBet(CellType[] _Cells, out BetInfo[] lastBetInfo);

    public abstract void BeginPlay();
    public abstract void EndPlay();

    public abstract void Process(float _Time);

    public abstract void OnRepeatChip(params BetInfo[] _Bets);
    public abstract void RememberRepeatedChips(params BetInfo[] _Bets);

    public abstract void CreateBets(bool _InstantBets, params BetInfo[] _Bets);

    public abstract GUIChatView ChatView { get; }
}
