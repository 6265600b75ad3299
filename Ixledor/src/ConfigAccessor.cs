/// <summary>
/// Keeps a ConnectionSource in a context under a parent Transport, and GetConfig returns that
/// stored reference unchanged.
/// </summary>
internal sealed class ConfigAccessor : ContextBase
{
    private readonly ConnectionSource source;

    public ConfigAccessor(ConnectionSource owner, Transport parentNode) : base(parentNode, owner.cep().aif())
    {
        source = owner;
    }

    public ConnectionSource GetConfig()
    {
        return source;
    }
}
