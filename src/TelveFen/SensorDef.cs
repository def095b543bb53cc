/*
 * Loads one sensor definition from an XML file into private fields that are exposed through
 * read-only properties. LoadFromXMLFile walks every element, matches known names without regard to
 * case, and parses each element's text into its field; unknown elements are ignored. Both
 * calibration lists go through ReadListFromString, which fixes them at 18 values each. For
 * resistance sensors, the InputList property turns each stored ohm value into a voltage with
 * ECUStatic every time it is read. Until a load runs, the properties return the field defaults.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using TelveFen;

namespace TelveFen
{
     class SensorDef
     {
          // private

          string _SensorClass     = "";
          /// <summary>
          /// The fields keep their previous values across loads, because only the two lists are
          /// cleared at the start of LoadFromXMLFile; an element missing from a later file leaves
          /// the earlier value in place.
          /// </summary>
          int    _SensorIndex     = 0;
          int    _SensorConverter = 0;

          List<double> _InputList  = new List<double>();
          List<double> _OutputList = new List<double>();
          bool         _ResistanceSensor = false;
          /// <summary>
          /// Shown until a UnitName element is read; the loader cuts this to 12 characters.
          /// </summary>
          string       _UnitName = "na";
          string       _SensorName = "Undef";
          bool         _FailDetectCapable = false;
          /// <summary>
          /// Thresholds hold resistance or volts, depending on the sensor, as the XML comments say;
          /// they stay at 0.0 unless the file supplies them.
          /// </summary>
          double       _LowFailValue  = 0.0f;
          double       _HighFailValue = 0.0f;
          string       _ShortName = "";
      

          // public
          public int       SensorConverter
          {
               get { return _SensorConverter; }
          }         
          public string ShortName
          {
               get { return _ShortName; }
          }
          public List<double> InputList
          {
               get
               {
                    // A resistance sensor gets a new converted list on each read, so changing it
                    // leaves the stored ohm values alone. Otherwise the stored list itself is
                    // returned, and a caller's edits change it.
                    if (_ResistanceSensor)
                    {
                         List<double> resistanceOhmList = new List<double>();

                         foreach (double resistanceOhm in _InputList)
                         {
                              resistanceOhmList.Add(ECUStatic.ResistanceToVoltage(resistanceOhm));
                         }
                         return resistanceOhmList;
                    }
                    else
                    {
                         return _InputList;
                    }
               }
          }
          public List<double> OutputList
          {
               get { return _OutputList; }
          }
          public bool IsResistanceSensor
          {
               get { return _ResistanceSensor; }
          }
          public string UnitName
          {
               get { return _UnitName; }
          }
          public string SensorClass
          {
               get { return _SensorClass; }
          }
          public string SensorName
          {
               get { return _SensorName; }
          }
          public bool IsFailDetectCapable
          {
               get { return _FailDetectCapable; }
          }
          public double LowFailValue
          {
               get { return _LowFailValue; }
          }
          public double HighFailValue
          {
               get { return _HighFailValue; }
          }
          public int SensorIndex
          {
               get { return _SensorIndex; }
          }


          private string LimitStringLength(string inStr, int maxLen)
          {
               // Math.Min lets shorter strings through unchanged; for example, "Temperature
               // sensor" with maxLen 12 becomes "Temperature ".
               return inStr.Substring(0, Math.Min(maxLen, inStr.Length));
          }
          private void ReadListFromString(string inStr, ref List<double> valList)
          {
               // Tokens may be split by spaces, commas, tabs or line breaks; RemoveEmptyEntries
               // drops the blanks left by runs such as ", ".
               string[] words = inStr.Split(new string[] { " ", ",", "\t", "\n", "\r\n" },
                                            StringSplitOptions.RemoveEmptyEntries);

               // Any numbers after the eighteenth are ignored.
               int valuesToCopy = Math.Min(words.Length, 18);

               int i;

               for (i = 0; i < valuesToCopy; i++)
               {
                    // InvariantCulture makes "1.5" parse with a period in every locale; a token
                    // that is not a number throws FormatException, and that exception leaves
                    // LoadFromXMLFile.
                    valList.Add(double.Parse(words[i], System.Globalization.CultureInfo.InvariantCulture));
               }

               // Pads to 18 with the last parsed value, so "0 1 2" becomes 0, 1, 2 and then
               // fifteen more 2s. At least one number is needed: with none, valuesToCopy is 0 and
               // valList[-1] throws.
               for (; i < 18; i++)
                    valList.Add(valList[valuesToCopy - 1]);
          }

          public bool LoadFromXMLFile(string filePath)
          {

               bool docStarted = false;

               // Only the lists are reset here. A second InputList or OutputList element in the
               // same file appends another 18 values, giving 36.
               _InputList.Clear();
               _OutputList.Clear();

               XmlTextReader reader = new XmlTextReader(filePath);
               // With no resolver, DTDs and external entities named in the file are not fetched.
               reader.XmlResolver = null;

               try
               {
               // Each matching element's text is taken with ReadString, so the read moves past
               // that text before the next Read call.
               while (reader.Read())
               {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                         // Names are compared with OrdinalIgnoreCase, so "inputlist" and
                         // "InputList" select the same branch.
                         if (reader.Name.Equals("ECUSensorDefinition", System.StringComparison.OrdinalIgnoreCase))
                         {
                              // Document start
                              //
                              int version = Convert.ToInt32(reader.GetAttribute("version"));
                              // The return value only reports that the root element was seen; it
                              // does not show that any other element was present or parsed.
                              docStarted = true;
                         }

                         else if (reader.Name.Equals("InputList", System.StringComparison.OrdinalIgnoreCase))
                         {
                              // Input list
                              //

                              ReadListFromString(reader.ReadString(),
                                                  ref _InputList);
                         }

                         else if (reader.Name.Equals("OutputList", System.StringComparison.OrdinalIgnoreCase))
                         {
                              // Output list
                              //
                              ReadListFromString(reader.ReadString(),
                                                  ref _OutputList);
                         }

                         else if (reader.Name.Equals("ResistanceSensor", System.StringComparison.OrdinalIgnoreCase))
                         {
                              // Set resistance sensor mode
                              //
                              _ResistanceSensor = reader.ReadString().Equals("true", System.StringComparison.OrdinalIgnoreCase);
                         }

                         else if (reader.Name.Equals("SensorClass", System.StringComparison.OrdinalIgnoreCase))
                         {
                              // Name of sensor class (12 chars)
                              _SensorClass = LimitStringLength(reader.ReadString(), 12);
                         }

                         else if (reader.Name.Equals("UnitName", System.StringComparison.OrdinalIgnoreCase))
                         {
                              // Unit name (12 chars)
                              _UnitName = LimitStringLength(reader.ReadString(), 12);
                         }

                         else if (reader.Name.Equals("SensorName", System.StringComparison.OrdinalIgnoreCase))
                         {
                              // Name of sensor
                              _SensorName = LimitStringLength(reader.ReadString(), 128);
                         }

                         else if (reader.Name.Equals("FailDetectCapable", System.StringComparison.OrdinalIgnoreCase))
                         {
                              // Detects open/shortcircuit wire
                              _FailDetectCapable = reader.ReadString().Equals("true", System.StringComparison.OrdinalIgnoreCase);
                         }

                         else if (reader.Name.Equals("FailLowThreshold", System.StringComparison.OrdinalIgnoreCase))
                         {
                              // Lower failure threshold (resistance or volt)
                              _LowFailValue = double.Parse(reader.ReadString(), System.Globalization.CultureInfo.InvariantCulture);
                         }

                         else if (reader.Name.Equals("FailHighThreshold", System.StringComparison.OrdinalIgnoreCase))
                         {
                              // Higher failure threshold (resistance or volt)
                              _HighFailValue = double.Parse(reader.ReadString(), System.Globalization.CultureInfo.InvariantCulture);
                         }


                         else if (reader.Name.Equals("SensorIndex", System.StringComparison.OrdinalIgnoreCase))
                         {
                              // Sensor index
                              _SensorIndex = int.Parse(reader.ReadString());
                         }


                         else if (reader.Name.Equals("SensorConverter", System.StringComparison.OrdinalIgnoreCase))
                         {
                              // Sensor convert
                              _SensorConverter = int.Parse(reader.ReadString());
                         }

                         else if (reader.Name.Equals("ShortName", System.StringComparison.OrdinalIgnoreCase))
                         {
                              // Short name (24 chars)
                              _ShortName = LimitStringLength(reader.ReadString(),24);
                         }

                    }

               }
               
               }
               finally
               {
                    // The reader is closed even when a parse throws, and the exception still
                    // reaches the caller.
                    reader.Close();
               }
               return docStarted;
          }
     };

}
