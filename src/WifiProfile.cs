/// <summary>
/// Holds one Wi-Fi network's settings as plain get/set pairs with no validation. The constructor
/// routes every value through its setter and defaults both display name and profile name to the
/// SSID when they are null, so a profile built from only an SSID, password and security kind still
/// has usable names; the identifier stays null unless it is given.
/// </summary>
public sealed class WifiProfile {
  private string ssid;
  private string password;
  private string profileName;
  private string displayName;
  private FieldKind security;
  private string identifier;

  public WifiProfile(string ssid, string password, FieldKind security, string displayName = null, string profileName = null, string identifier = null) {
    SetSsid(ssid);
    SetPassword(password);
    SetSecurity(security);
    SetDisplayName(displayName ?? ssid);
    SetProfileName(profileName ?? ssid);
    SetIdentifier(identifier);
  }

  public string GetSsid() {
    return ssid;
  }

  public void SetSsid(string value) {
    ssid = value;
  }

  public string GetPassword() {
    return password;
  }

  public void SetPassword(string value) {
    password = value;
  }

  public string GetProfileName() {
    return profileName;
  }

  public void SetProfileName(string value) {
    profileName = value;
  }

  public string GetDisplayName() {
    return displayName;
  }

  public void SetDisplayName(string value) {
    displayName = value;
  }

  public FieldKind GetSecurity() {
    return security;
  }

  public void SetSecurity(FieldKind value) {
    security = value;
  }

  public string GetIdentifier() {
    return identifier;
  }

  public void SetIdentifier(string value) {
    identifier = value;
  }
}
