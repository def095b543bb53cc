using FenleLin.ECUCom;

/// <summary>
/// Common base of the links ECUConnection talks through: EcuConnectionService (FTDI serial),
/// UsbConnection (WinUSB) and EcuUdpConnection (UDP).
/// </summary>
public abstract class ConnectionBase
{
    /// <summary>
    /// Opens the link to the device the item describes.
    /// </summary>
    public abstract ECUComResult Open(ItemDescriptor item);

    /// <summary>
    /// Closes the link.
    /// </summary>
    public abstract ECUComResult Close();

    public abstract bool IsOpened();

    /// <summary>
    /// Sets how long a reply is waited for, in milliseconds.
    /// </summary>
    public abstract ECUComResult SetReplyTimeout(uint timeout);

    /// <summary>
    /// Sends a request and reads its reply.
    /// </summary>
    public abstract ECUComResult SendAndReceivePackets(byte[] transmit, uint transmitBytes, byte[] receive, uint receiveBytes, ref uint receivedBytes);

    public abstract ECUConnection.ConnectionKind GetCommType();

    /// <summary>
    /// Names the device at the other end (port name, serial number or network name).
    /// </summary>
    public abstract string GetCommPartnerInfo();
}
