/// <summary>
/// Poker sound store that only adds the PREFAB_PATH constant.
/// </summary>
public class PokerSoundStore : SoundStore
{
    public const string PREFAB_PATH = "Prefabs/PokerSoundStore";
}
