using System;

/// <summary>
/// The STATUS of a poker seat's action event (STAKE, CALL, RAISE...): 1 when the seat's turn
/// begins, 2 when its action is done.
/// </summary>
public enum PokerActionState
{
	BeginAction = 1,
	EndAction = 2
}
