// XmlSettingsSaver is the older name of XmlSettings (src/XmlSettings.cs): the program's local
// settings file, each setting under a path of element names. It hands each call on to XmlSettings.
namespace TelveFen
{
    public class XmlSettingsSaver
    {
        private readonly XmlSettings settings;

        public XmlSettingsSaver(string filePath = "")
        {
            settings = new XmlSettings(filePath);
        }

        public T GetSetting<T>(string name, T defaultValue)
        {
            return settings.GetValue(name, defaultValue);
        }

        public void PutSetting<T>(string name, T value)
        {
            settings.SetValue(name, value);
        }
    }
}
