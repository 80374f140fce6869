/// <summary>
/// Chat entry carrying a Label and a parameterless Action delegate.
/// </summary>
public class ChatAction : ChatEntity
{
    public string Label;
    public System.Action Action;
}

public abstract class ChatEntity
{
}
