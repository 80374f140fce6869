/*
 * Dealer animator trigger names. The lose trigger is a composite format pattern with one
 * placeholder.
 */
using UnityEngine;

public class DealerStateTriggers
{
    public static string WaitForDecision = "WaitForDecision";
    public static string SplitChipsPlayer = "SplitChipsPlayer";

    public static string MoveChipsPlayer_Lose = "MoveChipsPlayer{0}Lose";
}
