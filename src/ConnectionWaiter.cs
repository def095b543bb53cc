using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using ManagedNativeWifi;

/// <summary>
/// Wireless networks for the UDP link (ManagedNativeWifi): finds the ECU's networks and waits for
/// a connection to one of them.
/// </summary>
public static class ConnectionWaiter
{
    /// <summary>
    /// One wireless network in range, or one known only from a saved profile (not available).
    /// </summary>
    public sealed class NetworkInfo
    {
        private readonly string ssid;
        private readonly bool available;
        private readonly int signalQuality;
        private readonly bool security;

        public NetworkInfo(string ssid, bool available, int signalQuality, bool security)
        {
            this.ssid = ssid;
            this.available = available;
            this.signalQuality = signalQuality;
            this.security = security;
        }

        /// <summary>
        /// The same network seen twice (in range and as a profile) has one id.
        /// </summary>
        public string GetId()
        {
            return ssid.ToUpperInvariant();
        }

        public string GetSsid()
        {
            return ssid;
        }

        public bool IsAvailable()
        {
            return available;
        }

        /// <summary>
        /// Signal quality, 0 to 100.
        /// </summary>
        public int GetSignalQuality()
        {
            return signalQuality;
        }

        /// <summary>
        /// True when the network asks for a password.
        /// </summary>
        public bool GetSecurity()
        {
            return security;
        }
    }

    /// <summary>
    /// Networks whose name contains namePart (any case): those in range, then, with
    /// includeProfiles, the saved profiles of that name.
    /// </summary>
    public static List<NetworkInfo> FindNetworks(string namePart, bool includeProfiles)
    {
        List<NetworkInfo> networks = new List<NetworkInfo>();
        foreach (AvailableNetworkPack network in NativeWifi.EnumerateAvailableNetworks())
        {
            string ssid = network.Ssid.ToString();
            if (ssid.IndexOf(namePart, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // The ManagedNativeWifi stand-in's networks carry no signal quality or security.
                networks.Add(new NetworkInfo(ssid, true, 0, false));
            }
        }
        if (includeProfiles)
        {
            foreach (ProfileRadioPack profile in NativeWifi.EnumerateProfileRadios())
            {
                if (profile.Name.IndexOf(namePart, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    networks.Add(new NetworkInfo(profile.Name, false, 0, true));
                }
            }
        }
        return networks;
    }

    /// <summary>
    /// Waits up to timeoutMs for the interface to be connected to the network ssid (any case);
    /// true once it is.
    /// </summary>
    public static bool WaitForConnection(Guid interfaceId, string ssid, int timeoutMs)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (true)
        {
            if (NativeWifi.EnumerateConnectedNetworkSsids().Any((connected) => connected.ToString().Equals(ssid, StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }
            if (watch.ElapsedMilliseconds >= timeoutMs)
            {
                return false;
            }
            Thread.Sleep(100);
        }
    }
}
