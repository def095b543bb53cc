using System.Reflection;
using System.Resources;

/// <summary>
/// The program's translatable texts, looked up by key in the "Strings" resource of this assembly
/// (keys such as "@CANConfigDLGForm_1_10" or "InvalidHexString"). A key the resource does not hold,
/// or a build without the resource, gives the key itself, so a missing text shows where it belongs.
/// </summary>
public static class Strings
{
    private static readonly ResourceManager resources = FindResources();

    private static ResourceManager FindResources()
    {
        Assembly assembly = typeof(Strings).Assembly;
        foreach (string name in assembly.GetManifestResourceNames())
        {
            if (name == "Strings.resources")
            {
                return new ResourceManager("Strings", assembly);
            }
        }
        return null;
    }

    public static string Get(string key)
    {
        string text = resources == null ? null : resources.GetString(key);
        return text ?? key;
    }

    public static string GetString(string key)
    {
        return Get(key);
    }
}
