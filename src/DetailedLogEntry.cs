/// <summary>
/// A wireless network an ECU can be reached over (UDP); RendererFactory makes an EcuUdpConnection
/// for it.
/// </summary>
public sealed class DetailedLogEntry : ItemDescriptor
{
    private readonly string networkName;
    private readonly int signalQuality;
    private readonly bool secured;

    public DetailedLogEntry(string networkName, int signalQuality, bool secured)
    {
        this.networkName = networkName;
        this.signalQuality = signalQuality;
        this.secured = secured;
    }

    public string GetNetworkName()
    {
        return networkName;
    }

    public int GetSignalQuality()
    {
        return signalQuality;
    }

    public bool IsSecured()
    {
        return secured;
    }

    public override string GetTitle()
    {
        return networkName;
    }
}
