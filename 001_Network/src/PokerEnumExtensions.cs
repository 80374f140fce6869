using System;

/// <summary>
/// Расширения для enum'ов покера
/// </summary>
public static class PokerEnumExtensions
{
    #region Методы
    /// <summary>
    /// Перевод сложности покера в кодовое слово для локализации
    /// </summary>
    public static String ToLocalization(this PokerTableDifficulty _Difficulty)
    {
        string[] Translate = new[]
        {
            "LOBBY_POKER_TABLE_DIFFICULTY_EASY",
            "LOBBY_POKER_TABLE_DIFFICULTY_NORMAL",
            "LOBBY_POKER_TABLE_DIFFICULTY_HARD",
        };
        // The array order must match the numeric values of PokerTableDifficulty. A value outside 0
        // to 2 throws IndexOutOfRangeException.
        return Translate[(Int32)_Difficulty];
    }
    #endregion
}
