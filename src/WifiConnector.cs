/*
 * Connects the machine to a named Wi-Fi network through ManagedNativeWifi and reports the outcome
 * as an OptionEntry holding a success flag, a message and a ParameterKind. ConnectToNetwork first
 * checks that the SSID is visible. It then verifies an existing connection, reuses a saved
 * profile, or prompts for a password and writes a new per-user profile, up to three times. Each
 * path that reaches a connection ends in VerifyConnection, which pings a fixed host. SSID and
 * profile-name comparisons are ordinal and case-insensitive throughout.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using ManagedNativeWifi;

public sealed class WifiConnector {
  public OptionEntry ConnectToNetwork(string ssid) {
    try {
      if (!IsNetworkAvailable(ssid)) {
        return new OptionEntry(false, StringLookup.GetString(-766055114) + ssid + StringLookup.GetString(-766054970), ParameterKind.Small);
      }

      if (IsNetworkConnected(ssid)) {
        return VerifyConnection(ssid);
      }

      // Only the first enumerated interface is used for new profiles.
      var wifiInterface = NativeWifi.EnumerateInterfaces().FirstOrDefault();
      if (wifiInterface == null) {
        return new OptionEntry(false, StringLookup.GetString(-766055033), ParameterKind.MedVag);
      }

      // A saved profile is matched by name against the SSID; when one is found, that profile's own
      // interface is used rather than the first enumerated one.
      var profile = NativeWifi.EnumerateProfileRadios().FirstOrDefault((radio) => {
        return radio.Name.Equals(ssid, StringComparison.OrdinalIgnoreCase);
      });
      if (profile != null) {
        OptionEntry result = ConnectWithExistingProfile(profile.InterfaceInfo.Id, ssid);
        result.IsEnabled();
        return result;
      } else {
        return ConnectWithNewProfile(wifiInterface.Id, ssid);
      }
    } catch (Exception ex) {
      // Any exception from the native calls or the dialog becomes a failed entry with the
      // exception message appended, so callers never see it thrown.
      return new OptionEntry(false, StringLookup.GetString(-766021158) + ex.Message, ParameterKind.Tuning2);
    }
  }

  /// <summary>
  /// Being associated with the SSID is not enough; success needs a reply from the fixed host.
  /// </summary>
  private OptionEntry VerifyConnection(string ssid) {
    if (PingHost(StringLookup.GetString(-766085141))) {
      return new OptionEntry(true, StringLookup.GetString(-766054982) + ssid + StringLookup.GetString(-766054841), ParameterKind.NoError);
    } else {
      return new OptionEntry(false, StringLookup.GetString(-766054813) + ssid + StringLookup.GetString(-766054904), ParameterKind.RolloverExecutive);
    }
  }

  /// <summary>
  /// After waiting with a limit of 2500 and rechecking the connected list, a failure is classed
  /// either as the network having vanished or as a general connection failure.
  /// </summary>
  private OptionEntry ConnectWithExistingProfile(Guid interfaceId, string ssid) {
    if (ConnectionWaiter.WaitForConnection(interfaceId, ssid, 2500)) {
      if (IsNetworkConnected(ssid)) {
        return VerifyConnection(ssid);
      }
    }

    if (!IsNetworkAvailable(ssid)) {
      return new OptionEntry(false, StringLookup.GetString(-766055114) + ssid + StringLookup.GetString(-766054866), ParameterKind.BoostPressureErrorNonclosedloops );
    }

    return new OptionEntry(false, StringLookup.GetString(-766054715) + ssid + StringLookup.GetString(-766054686), ParameterKind.TuningLimited );
  }

  private OptionEntry ConnectWithNewProfile(Guid interfaceId, string ssid) {
    // Allows up to three password attempts; the first prompt names the SSID, later ones format the
    // attempt and the total, e.g. attempt 2 of 3.
    for (int attempt = 1; attempt <= 3; attempt++) {
      string prompt = attempt == 1 ? StringLookup.GetString(-766054728) + ssid + StringLookup.GetString(-766054564) : StringLookup.GetString(-766054661) + string.Format(StringLookup.GetString(-766054761), attempt, 3);
      string password = AskForPassword(prompt, StringLookup.GetString(-766054571));
      // A null or empty password ends all attempts at once instead of counting as one failed try.
      if (string.IsNullOrEmpty(password)) {
        return new OptionEntry(false, StringLookup.GetString(-766054542), ParameterKind.UpdateMismatchError );
      }

      // The network is looked up again on each attempt, since it may drop out of range between
      // prompts.
      var network = NativeWifi.EnumerateAvailableNetworks().FirstOrDefault((available) => {
        return available.Ssid.ToString().Equals(ssid, StringComparison.OrdinalIgnoreCase);
      });
      if (network == null) {
        return new OptionEntry(false, StringLookup.GetString(-766055114) + ssid + StringLookup.GetString(-766054620), ParameterKind.BoostPressureErrorNonclosedloops );
      }

      if (!CreateProfile(interfaceId, ssid, password, network)) {
        return new OptionEntry(false, StringLookup.GetString(-766054462), ParameterKind.WifiProfileCreationFailed);
      }

      if (ConnectionWaiter.WaitForConnection(interfaceId, ssid, 2500)) {
        if (IsNetworkConnected(ssid)) {
          return VerifyConnection(ssid);
        }
      }

      // The profile written with the rejected password is deleted, so each retry starts without
      // it; the loop stops early if the network is no longer visible.
      RemoveProfile(ssid);
      if (!IsNetworkAvailable(ssid)) {
        return new OptionEntry(false, StringLookup.GetString(-766055114) + ssid + StringLookup.GetString(-766054425), ParameterKind.BoostPressureErrorNonclosedloops );
      }
    }

    // Reached only after all three attempts failed to connect while the network stayed visible.
    return new OptionEntry(false, StringLookup.GetString(-766054715) + ssid + StringLookup.GetString(-766054516) + string.Format(StringLookup.GetString(-766054523), 3) + StringLookup.GetString(-766054496), ParameterKind.TuningLimited );
  }

  /// <summary>
  /// The first open form owns the dialog; when called off that form's UI thread, Invoke blocks
  /// until the dialog closes, and the closure captures the entered text.
  /// </summary>
  private string AskForPassword(string title, string message) {
    var owner = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
    if (owner != null && owner.InvokeRequired) {
      string result = null;
      owner.Invoke(new Action(() => {
        result = DialogHelper.ShowInputDialog(title, message, string.Empty, -1, -1, false, owner);
      })
      );
      return result;
    }

    return DialogHelper.ShowInputDialog(title, message, string.Empty, -1, -1, false, owner);
  }

  private bool IsNetworkAvailable(string ssid) {
    return NativeWifi.EnumerateAvailableNetworks().Any((network) => {
      return network.Ssid.ToString().Equals(ssid, StringComparison.OrdinalIgnoreCase);
    });
  }

  private bool IsNetworkConnected(string ssid) {
    return NativeWifi.EnumerateConnectedNetworkSsids().Any((connected) => {
      return connected.ToString().Equals(ssid, StringComparison.OrdinalIgnoreCase);
    });
  }

  /// <summary>
  /// Tries seven pings (attempts 0 to 6), each with a 100 ms timeout and a 250 ms sleep before
  /// every retry, so a dead host costs about 700 + 1500 = 2200 ms; exceptions are logged and count
  /// as a failed attempt.
  /// </summary>
  private bool PingHost(string host) {
    using (var ping = new Ping()) {
      for (int attempt = 0; attempt <= 6; attempt++) {
        if (attempt != 0) {
          Thread.Sleep(250);
        }

        try {
          if (ping.Send(host, 100).Status == IPStatus.Success) {
            return true;
          }
        } catch (Exception ex) {
          Console.WriteLine(ex.ToString());
        }
      }
    }

    return false;
  }

  private bool CreateProfile(Guid interfaceId, string ssid, string password, AvailableNetworkPack network) {
    try {
      // The SSID (twice) and the password are escaped with SecurityElement.Escape so that
      // characters like < or & cannot break the XML built around them.
      string profileXml = StringLookup.GetString(-766054307) + EscapeXml(ssid) + StringLookup.GetString(-766054208) + EscapeXml(ssid) + StringLookup.GetString(-766054268) + EscapeXml(password) + StringLookup.GetString(-766053814);

      // With overwrite set, any same-named profile is replaced; any exception is reported as
      // false.
      return NativeWifi.SetProfile(interfaceId, ProfileType.PerUser, profileXml, null, true);
    } catch {
      return false;
    }
  }

  private string EscapeXml(string value) {
    return SecurityElement.Escape(value);
  }

  /// <summary>
  /// Errors are ignored, so a failed deletion cannot interrupt the retry loop.
  /// </summary>
  private void RemoveProfile(string ssid) {
    try {
      var profile = NativeWifi.EnumerateProfileRadios().FirstOrDefault((radio) => {
        return radio.Name.Equals(ssid, StringComparison.OrdinalIgnoreCase);
      });
      if (profile != null) {
        NativeWifi.DeleteProfile(profile.InterfaceInfo.Id, ssid);
      }
    } catch {
    }
  }
}
