/// <summary>
/// Holds one numeric value with its name, unit, label, id, channel index and display resolution,
/// and turns it into display text.
/// </summary>
public sealed class ScaledValue {
   string name;
   string unit;
   string label;
   int id;
   double rawValue;
   int channelIndex;
   double resolution = 1.0;

   /// <summary>
   /// Arguments map by position, not by name: minString becomes the unit, maxString the label,
   /// temperatureType the channel index and sigfigs the resolution. The value starts at zero.
   /// </summary>
   public ScaledValue(int identifier, int temperatureType, string name, string minString, string maxString, double sigfigs) {
      SetChannelIndex(temperatureType);
      id = identifier;
      SetName(name);
      SetUnit(minString);
      SetLabel(maxString);
      resolution = sigfigs;
      rawValue = 0.0;
   }

   public string GetLabel() => label;

   public void SetLabel(string maxString) => label = maxString;

   public int GetChannelIndex() => channelIndex;

   public void SetChannelIndex(int temperatureType) => channelIndex = temperatureType;

   public double GetRawValue() => rawValue;

   public void SetRawValue(double min) => rawValue = min;

   /// <summary>
   /// Truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
   /// </summary>
   public int GetIntValue() => (int)rawValue;

   public void SetIntValue(int min) => rawValue = min;

   public string GetUnit() => unit;

   public void SetUnit(string minString) => unit = minString;

   public string GetName() => name;

   public void SetName(string name) => this.name = name;

   public int GetId() => id;

   /// <summary>
   /// Resolutions from 0.1 to 0.0001 pick one to four decimals by exact comparison, e.g. 3.14159 at
   /// 0.01 gives "3.14". Any other resolution uses a looked-up format string.
   /// </summary>
   public string FormatValue() {
      string str;
      if (resolution == 0.1)
         str = string.Format("{0:0.0}", GetRawValue()); else if (resolution == 0.01)
         str = string.Format("{0:0.00}", GetRawValue()); else if (resolution == 0.001)
         str = string.Format("{0:0.000}", GetRawValue()); else if (resolution == 0.0001)
         str = string.Format("{0:0.0000}", GetRawValue()); else
         str = string.Format(StringLookup.GetString(-766099337), GetRawValue());
      // Commas become dots, so a culture with comma decimals still yields "3.14". A non-empty
      // label is then appended after " ~".
      str = str.Replace(',', '.');
      if (GetLabel() != null && GetLabel() != string.Empty)
         str = str + " ~" + GetLabel();
      return str;
   }

   /// <summary>
   /// Yields "[unit] value", e.g. "[V] 3.14".
   /// </summary>
   public override string ToString() => string.Format("[{0}] {1}", GetUnit(), FormatValue());
}
