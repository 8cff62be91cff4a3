/*
 * Holds one message of optional vital-sign readings and converts it to and from JSON and XML. The
 * readings fall into eight groups, and each group has a _contains_ flag. A sender calls Init for
 * the endpoints and then the Init_ method of each group it has, which sets that group's flag.
 * GetJSON and GetXml write only the flagged groups, always in the same order from Temperature to
 * Glucose. On the receiving side, InitFromJSON and the GetXML_ readers fill the same fields and
 * set a flag only once every value of that group has parsed.
 */
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

namespace ZalsaNex
{
    [Serializable]
    public class VitalsDataNotif : BaseMessage<VitalsDataNotif>
    {
        /// <summary>
        /// Presence flags, one per group, tested by GetJSON and GetXml to decide what to write.
        /// Only an Init_ method or a complete parse of a group sets one true, and no member here
        /// sets any back to false after the constructor, so a reused instance keeps groups from
        /// earlier calls.
        /// </summary>
        public bool _contains_Temperature;
        public bool _contains_SPO2;
        public bool _contains_BloodPressure;
        public bool _contains_Height;
        public bool _contains_Weight;
        public bool _contains_BMI;
        public bool _contains_Pain;
        public bool _contains_Glucose;
        public bool _contains_ECG;
        /// <summary>
        /// The three temperature scales are stored exactly as passed in or parsed; the class never
        /// converts one scale to another, so they agree only if the source made them agree.
        /// </summary>
        public float _temperature_Kelvin;
        public float _temperature_Fahrenheit;
        public float _temperature_Celcius;
        public int _spo2_HR;
        public int _spo2_Sat;
        public bool _spo2_Enabled;
        public int _bloodpressure_Diastolic;
        public int _bloodpressure_HR;
        public int _bloodpressure_MAP;
        public int _bloodpressure_Systolic;
        /// <summary>
        /// Height is kept twice, as whole millimetres in an int and as inches in a float, both
        /// supplied by the caller rather than derived from each other.
        /// </summary>
        public int _height_Height_MM;
        public float _height_Height_IN;
        public bool _height_Enabled;
        public int _height_HeightDefault;
        public bool _height_ManualHeight;
        public bool _weight_Stabilization;
        public float _weight_Weight_KG;
        public float _weight_Weight_LB;
        public bool _weight_Enabled;
        public bool _weight_ManualWeight;
        public float _weight_WeightDefault;
        /// <summary>
        /// The BMI group carries its own integer height and weight, separate from the Height and
        /// Weight groups, and is written and read independently of them.
        /// </summary>
        public float _bmi_BodyMassIndex;
        public int _bmi_Height;
        public int _bmi_Weight;
        public bool _bmi_Enabled;
        public int _pain_PainIndex;
        public bool _pain_Enabled;
        public float _glucose_Level;
        /// <summary>
        /// Units and Results are free text; GetJSON puts them between quotes and GetXml stores them
        /// as element text.
        /// </summary>
        public string _glucose_Units;
        public string _glucose_Results;
        public bool _glucose_Enabled;

        /// <summary>
        /// Starts with no vital group present, so a freshly built message serializes to "{}" in
        /// JSON and to only the command id and status in XML. The explicit false assignments match
        /// the default value of bool fields.
        /// </summary>
        public VitalsDataNotif()
        {
            CommandId = CapSureRemoteCmd.VitalsDataNotifCmd;
            SourceEndpoint = ApplicationEndpoint.Unknown;
            DestinationEndpoint = ApplicationEndpoint.Unknown;
            _contains_Temperature = false;
            _contains_SPO2 = false;
            _contains_BloodPressure = false;
            _contains_Height = false;
            _contains_Weight = false;
            _contains_BMI = false;
            _contains_Pain = false;
            _contains_Glucose = false;
            _contains_ECG = false;
        }

        /// <summary>
        /// Sets only the status and endpoints and leaves every vital group untouched, so it may be
        /// called before or after the Init_ methods.
        /// </summary>
        public void Init(
            ApplicationEndpoint sourceEndpoint,
            ApplicationEndpoint destinationEndpoint)
        {
            StatusResultId = CapSureRemoteCmdResult.NoStatus;
            SourceEndpoint = sourceEndpoint;
            DestinationEndpoint = destinationEndpoint;
        }

        /// <summary>
        /// Marks temperature present and stores the three values; a second call overwrites the
        /// first, since each group holds a single reading.
        /// </summary>
        public void Init_Temperature(
            float kelvin,
            float fahrenheit,
            float celcius)
        {
            _contains_Temperature = true;
            _temperature_Kelvin = kelvin;
            _temperature_Fahrenheit = fahrenheit;
            _temperature_Celcius = celcius;
        }

        /// <summary>
        /// Marks SpO2 present. The Enabled value is kept and serialized alongside the readings, and
        /// nothing in this class changes its behaviour based on it.
        /// </summary>
        public void Init_SPO2(
            int hr,
            int sat,
            bool enabled)
        {
            _contains_SPO2 = true;
            _spo2_HR = hr;
            _spo2_Sat = sat;
            _spo2_Enabled = enabled;
        }

        /// <summary>
        /// Marks blood pressure present. The map value is stored as given, not computed from
        /// systolic and diastolic.
        /// </summary>
        public void Init_BloodPressure(
            int diastolic,
            int hr,
            int map,
            int systolic)
        {
            _contains_BloodPressure = true;
            _bloodpressure_Diastolic = diastolic;
            _bloodpressure_HR = hr;
            _bloodpressure_MAP = map;
            _bloodpressure_Systolic = systolic;
        }

        /// <summary>
        /// Marks height present with both unit forms, the default value and the manual flag, all as
        /// given by the caller.
        /// </summary>
        public void Init_Height(
            int height_mm,
            float height_in,
            bool enabled,
            int heightDefault,
            bool manualHeight)
        {
            _contains_Height = true;
            _height_Height_MM = height_mm;
            _height_Height_IN = height_in;
            _height_Enabled = enabled;
            _height_HeightDefault = heightDefault;
            _height_ManualHeight = manualHeight;
        }

        /// <summary>
        /// Marks weight present. Unlike height, the default here is a float and is written in the
        /// invariant culture in both JSON and XML.
        /// </summary>
        public void Init_Weight(
            bool stabilization,
            float weight_kg,
            float weight_lb,
            bool enabled,
            float weightDefault,
            bool manualWeight)
        {
            _contains_Weight = true;
            _weight_Stabilization = stabilization;
            _weight_Weight_KG = weight_kg;
            _weight_Weight_LB = weight_lb;
            _weight_Enabled = enabled;
            _weight_WeightDefault = weightDefault;
            _weight_ManualWeight = manualWeight;
        }

        /// <summary>
        /// Marks BMI present. The index is stored as given, and the integer height and weight
        /// beside it are not used to compute it.
        /// </summary>
        public void Init_BMI(
            float bmi,
            int height,
            int weight,
            bool enabled)
        {
            _contains_BMI = true;
            _bmi_BodyMassIndex = bmi;
            _bmi_Height = height;
            _bmi_Weight = weight;
            _bmi_Enabled = enabled;
        }

        /// <summary>
        /// Marks pain present with its index and enabled flag.
        /// </summary>
        public void Init_Pain(
            int painIndex,
            bool enabled)
        {
            _contains_Pain = true;
            _pain_PainIndex = painIndex;
            _pain_Enabled = enabled;
        }

        /// <summary>
        /// Marks glucose present. GetJSON calls ToString on both strings, so they are expected to
        /// be set whenever this group is present.
        /// </summary>
        public void Init_Glucose(
            float glucoseLevel,
            string units,
            string results,
            bool enabled)
        {
            _contains_Glucose = true;
            _glucose_Level = glucoseLevel;
            _glucose_Units = units;
            _glucose_Results = results;
            _glucose_Enabled = enabled;
        }

        /// <summary>
        /// Hands this instance to the base class's GetByteStream; the _contains_ flags are not
        /// consulted here as they are in GetJSON and GetXml.
        /// </summary>
        public override Byte[] GetTransportByteStream()
        {
            return (GetByteStream(this));
        }

        /// <summary>
        /// Builds a JSON object by string concatenation. Each present group adds a fragment of the
        /// form "Name":{...} followed by a comma, and the last comma is trimmed before the braces
        /// are added. For example, with only Pain set to index 3 and enabled, the text grows to
        /// "Pain":{"Index":3,"Enabled":true}, then loses its final comma and becomes
        /// {"Pain":{"Index":3,"Enabled":true}}. The key names written here are the ones
        /// InitFromJSON reads back.
        /// </summary>
        public string GetJSON()
        {
            string json = "";

            if (_contains_Temperature)
            {
                // Floats use the invariant culture so the decimal separator is always a dot, as
                // JSON requires; under a culture with a comma separator, 36.6 would otherwise come
                // out as 36,6 and break the object.
                json += "\"Temperature\":" +
                    "{" +
                    "\"Kelvin\":" + _temperature_Kelvin.ToString(CultureInfo.InvariantCulture) + "," +
                    "\"Fahrenheit\":" + _temperature_Fahrenheit.ToString(CultureInfo.InvariantCulture) + "," +
                    "\"Celcius\":" + _temperature_Celcius.ToString(CultureInfo.InvariantCulture) +
                    "}" + ",";
            }
            if (_contains_SPO2)
            {
                json += "\"SPO2\":" +
                    "{" +
                    "\"HR\":" + _spo2_HR.ToString() + "," +
                    "\"Sat\":" + _spo2_Sat.ToString() + "," +
                    "\"Enabled\":" + _spo2_Enabled.ToString().ToLower() +
                    "}" + ",";
            }
            if (_contains_BloodPressure)
            {
                json += "\"BloodPressure\":" +
                    "{" +
                    "\"Diastolic\":" + _bloodpressure_Diastolic.ToString() + "," +
                    "\"HR\":" + _bloodpressure_HR.ToString() + "," +
                    "\"Map\":" + _bloodpressure_MAP.ToString() + "," +
                    "\"Systolic\":" + _bloodpressure_Systolic.ToString() +
                    "}" + ",";
            }
            if (_contains_Height)
            {
                json += "\"Height\":" +
                    "{" +
                    "\"Millimeters\":" + _height_Height_MM.ToString() + "," +
                    "\"Inches\":" + _height_Height_IN.ToString(CultureInfo.InvariantCulture) + "," +
                    "\"Enabled\":" + _height_Enabled.ToString().ToLower() + "," +
                    "\"Default\":" + _height_HeightDefault.ToString() + "," +
                    "\"Manual\":" + _height_ManualHeight.ToString().ToLower() +
                    "}" + ",";
            }
            if (_contains_Weight)
            {
                json += "\"Weight\":" +
                    "{" +
                    "\"Stabilization\":" + _weight_Stabilization.ToString().ToLower() + "," +
                    "\"Kilograms\":" + _weight_Weight_KG.ToString(CultureInfo.InvariantCulture) + "," +
                    "\"Pounds\":" + _weight_Weight_LB.ToString(CultureInfo.InvariantCulture) + "," +
                    "\"Enabled\":" + _weight_Enabled.ToString().ToLower() + "," +
                    "\"Default\":" + _weight_WeightDefault.ToString(CultureInfo.InvariantCulture) + "," +
                    "\"Manual\":" + _weight_ManualWeight.ToString().ToLower() +
                    "}" + ",";
            }
            if (_contains_BMI)
            {
                json += "\"BMI\":" +
                    "{" +
                    "\"Index\":" + _bmi_BodyMassIndex.ToString(CultureInfo.InvariantCulture) + "," +
                    "\"Height\":" + _bmi_Height.ToString() + "," +
                    "\"Weight\":" + _bmi_Weight.ToString() + "," +
                    "\"Enabled\":" + _bmi_Enabled.ToString().ToLower() +
                    "}" + ",";
            }
            if (_contains_Pain)
            {
                json += "\"Pain\":" +
                    "{" +
                    "\"Index\":" + _pain_PainIndex.ToString() + "," +
                    "\"Enabled\":" + _pain_Enabled.ToString().ToLower() +
                    "}" + ",";
            }
            if (_contains_Glucose)
            {
                json += "\"Glucose\":" +
                    "{" +
                    "\"Level\":" + _glucose_Level.ToString(CultureInfo.InvariantCulture) + "," +
                    "\"Units\":" + "\"" + _glucose_Units.ToString() + "\"" + "," +
                    "\"Results\":" + "\"" + _glucose_Results.ToString() + "\"" + "," +
                    "\"Enabled\":" + _glucose_Enabled.ToString().ToLower() +
                    "}" + ",";
            }

            // Every fragment ends in a comma, so removing the last character drops only the
            // trailing one. When no group is present the string is empty and the removal is
            // skipped, which yields "{}".
            if (!string.IsNullOrEmpty(json))
            {
                json = json.Remove(json.Length - 1);
            }
            json = "{" + json + "}";

            return (json);
        }

        /// <summary>
        /// Reads each group from a dynamic object, so members are looked up by name when the code
        /// runs. Each group has its own try block: a missing group, a missing member or a value
        /// that will not cast throws into that group's empty catch, and the other groups are still
        /// read. Values assigned before the failure keep their new values, but the group's flag is
        /// not set. Once past the base call the method returns true, because every group catches
        /// its own exceptions.
        /// </summary>
        public override bool InitFromJSON(object json_o)
        {
            base.InitFromJSON(json_o);

            bool result = false;

            try
            {
                dynamic json = json_o;

                // Temperature {
                try
                {
                    // A missing Temperature member or a missing child value throws here or on the
                    // next lines and skips the whole group.
                    dynamic t = json.Temperature;
                    _temperature_Kelvin = (float)t.Kelvin;
                    _temperature_Fahrenheit = (float)t.Fahrenheit;
                    _temperature_Celcius = (float)t.Celcius;
                    // The flag is set last, so it becomes true only after all three casts have
                    // succeeded.
                    _contains_Temperature = true;
                }
                catch
                {
                }
                // }

                // SPO2 {
                try
                {
                    dynamic t = json.SPO2;
                    _spo2_HR = (int)t.HR;
                    _spo2_Sat = (int)t.Sat;
                    // Enabled must convert to bool; a JSON string such as "true" instead of a
                    // literal can fail the cast and drop the group.
                    _spo2_Enabled = (bool)t.Enabled;
                    _contains_SPO2 = true;
                }
                catch
                {
                }
                // }

                // Blood Pressure {
                try
                {
                    dynamic t = json.BloodPressure;
                    _bloodpressure_Diastolic = (int)t.Diastolic;
                    _bloodpressure_HR = (int)t.HR;
                    // Map is read with the casing GetJSON writes, so the two stay compatible only
                    // while both spellings match.
                    _bloodpressure_MAP = (int)t.Map;
                    _bloodpressure_Systolic = (int)t.Systolic;
                    _contains_BloodPressure = true;
                }
                catch
                {
                }
                // }

                // Height {
                try
                {
                    dynamic t = json.Height;
                    _height_Height_MM = (int)t.Millimeters;
                    _height_Height_IN = (float)t.Inches;
                    _height_Enabled = (bool)t.Enabled;
                    // The height default is read as an int here, while the weight default below is
                    // read as a float, matching the field types.
                    _height_HeightDefault = (int)t.Default;
                    _height_ManualHeight = (bool)t.Manual;
                    _contains_Height = true;
                }
                catch
                {
                }
                // }

                // Weight {
                try
                {
                    dynamic t = json.Weight;
                    _weight_Stabilization = (bool)t.Stabilization;
                    _weight_Weight_KG = (float)t.Kilograms;
                    _weight_Weight_LB = (float)t.Pounds;
                    _weight_Enabled = (bool)t.Enabled;
                    _weight_WeightDefault = (float)t.Default;
                    _weight_ManualWeight = (bool)t.Manual;
                    // Weight is flagged only when all six values convert, including both booleans.
                    _contains_Weight = true;
                }
                catch
                {
                }
                // }

                // BMI {
                try
                {
                    dynamic t = json.BMI;
                    _bmi_BodyMassIndex = (float)t.Index;
                    _bmi_Height = (int)t.Height;
                    _bmi_Weight = (int)t.Weight;
                    _bmi_Enabled = (bool)t.Enabled;
                    // The BMI group is read on its own, so it can be present while the Height or
                    // Weight group is absent, or the other way round.
                    _contains_BMI = true;
                }
                catch
                {
                }
                // }

                // Pain {
                try
                {
                    dynamic t = json.Pain;
                    _pain_PainIndex = (int)t.Index;
                    _pain_Enabled = (bool)t.Enabled;
                    // A pain group that has Index but no Enabled member is dropped whole.
                    _contains_Pain = true;
                }
                catch
                {
                }
                // }

                // Glucose {
                try
                {
                    dynamic t = json.Glucose;
                    _glucose_Level = (float)t.Level;
                    // Units and Results are cast to string; the flag on the last line of the block
                    // depends on every cast in it.
                    _glucose_Units = (string)t.Units;
                    _glucose_Results = (string)t.Results;
                    _glucose_Enabled = (bool)t.Enabled;
                    _contains_Glucose = true;
                }
                catch
                {
                }
                // }

                result = true;
            }
            catch (System.Exception)
            {
            }

            // Always true at this point; the parse result of each group shows only in its
            // _contains_ flag.
            return (result);
        }

        #region XML Message
        /// <summary>
        /// Temperature values are written and read back in the invariant culture, so both sides
        /// agree on the number format whatever their own cultures.
        /// </summary>
        private void AddXML_Temperature(
            ref XmlDocument doc,
            ref XmlNode commandNode)
        {
            // The group element is attached to the command node first and filled afterwards, which
            // works because s refers to the same node that now sits in the document.
            XmlNode s = doc.CreateElement(X_TEMPERATURE);
            commandNode.AppendChild(s);

            XmlNode kelvin = doc.CreateElement(X_KELVIN);
            kelvin.AppendChild(doc.CreateTextNode(_temperature_Kelvin.ToString(CultureInfo.InvariantCulture)));
            s.AppendChild(kelvin);

            XmlNode fahrenheit = doc.CreateElement(X_FAHRENHEIT);
            fahrenheit.AppendChild(doc.CreateTextNode(_temperature_Fahrenheit.ToString(CultureInfo.InvariantCulture)));
            s.AppendChild(fahrenheit);

            XmlNode celcius = doc.CreateElement(X_CELCIUS);
            celcius.AppendChild(doc.CreateTextNode(_temperature_Celcius.ToString(CultureInfo.InvariantCulture)));
            s.AppendChild(celcius);
        }

        /// <summary>
        /// Integers are written with plain ToString, and booleans come out as "True" or "False",
        /// which bool.Parse in GetXML_SPO2 accepts regardless of case.
        /// </summary>
        private void AddXML_SPO2(
            ref XmlDocument doc,
            ref XmlNode commandNode)
        {
            XmlNode s = doc.CreateElement(X_SPO2);
            commandNode.AppendChild(s);

            XmlNode hr = doc.CreateElement(X_HR);
            hr.AppendChild(doc.CreateTextNode(_spo2_HR.ToString()));
            s.AppendChild(hr);

            XmlNode sat = doc.CreateElement(X_SAT);
            sat.AppendChild(doc.CreateTextNode(_spo2_Sat.ToString()));
            s.AppendChild(sat);

            XmlNode enabled = doc.CreateElement(X_ENABLED);
            enabled.AppendChild(doc.CreateTextNode(_spo2_Enabled.ToString()));
            s.AppendChild(enabled);
        }

        /// <summary>
        /// X_HR is also a child name in the SpO2 group; each reader looks it up under its own group
        /// element, so the two do not clash.
        /// </summary>
        private void AddXML_BloodPressure(
            ref XmlDocument doc,
            ref XmlNode commandNode)
        {
            XmlNode s = doc.CreateElement(X_BLOODPRESSURE);
            commandNode.AppendChild(s);

            XmlNode diastolic = doc.CreateElement(X_DIASTOLIC);
            diastolic.AppendChild(doc.CreateTextNode(_bloodpressure_Diastolic.ToString()));
            s.AppendChild(diastolic);

            XmlNode hr = doc.CreateElement(X_HR);
            hr.AppendChild(doc.CreateTextNode(_bloodpressure_HR.ToString()));
            s.AppendChild(hr);

            XmlNode map = doc.CreateElement(X_MAP);
            map.AppendChild(doc.CreateTextNode(_bloodpressure_MAP.ToString()));
            s.AppendChild(map);

            XmlNode systolic = doc.CreateElement(X_SYSTOLIC);
            systolic.AppendChild(doc.CreateTextNode(_bloodpressure_Systolic.ToString()));
            s.AppendChild(systolic);
        }

        /// <summary>
        /// X_DEFAULT and X_MANUAL are shared with the Weight group, but they sit under different
        /// parent elements.
        /// </summary>
        private void AddXML_Height(
            ref XmlDocument doc,
            ref XmlNode commandNode)
        {
            XmlNode s = doc.CreateElement(X_HEIGHT);
            commandNode.AppendChild(s);

            XmlNode mm = doc.CreateElement(X_MILLIMETERS);
            mm.AppendChild(doc.CreateTextNode(_height_Height_MM.ToString()));
            s.AppendChild(mm);

            XmlNode inches = doc.CreateElement(X_INCHES);
            inches.AppendChild(doc.CreateTextNode(_height_Height_IN.ToString(CultureInfo.InvariantCulture)));
            s.AppendChild(inches);

            XmlNode enabled = doc.CreateElement(X_ENABLED);
            enabled.AppendChild(doc.CreateTextNode(_height_Enabled.ToString()));
            s.AppendChild(enabled);

            XmlNode d = doc.CreateElement(X_DEFAULT);
            d.AppendChild(doc.CreateTextNode(_height_HeightDefault.ToString()));
            s.AppendChild(d);

            XmlNode m = doc.CreateElement(X_MANUAL);
            m.AppendChild(doc.CreateTextNode(_height_ManualHeight.ToString()));
            s.AppendChild(m);
        }

        /// <summary>
        /// The weight values and default are floats, so all three use the invariant culture,
        /// matching the float.Parse calls in GetXML_Weight.
        /// </summary>
        private void AddXML_Weight(
            ref XmlDocument doc,
            ref XmlNode commandNode)
        {
            XmlNode s = doc.CreateElement(X_WEIGHT);
            commandNode.AppendChild(s);

            XmlNode stab = doc.CreateElement(X_STABILIZATION);
            stab.AppendChild(doc.CreateTextNode(_weight_Stabilization.ToString()));
            s.AppendChild(stab);

            XmlNode kg = doc.CreateElement(X_KILOGRAMS);
            kg.AppendChild(doc.CreateTextNode(_weight_Weight_KG.ToString(CultureInfo.InvariantCulture)));
            s.AppendChild(kg);

            XmlNode pounds = doc.CreateElement(X_POUNDS);
            pounds.AppendChild(doc.CreateTextNode(_weight_Weight_LB.ToString(CultureInfo.InvariantCulture)));
            s.AppendChild(pounds);

            XmlNode enabled = doc.CreateElement(X_ENABLED);
            enabled.AppendChild(doc.CreateTextNode(_weight_Enabled.ToString()));
            s.AppendChild(enabled);

            XmlNode d = doc.CreateElement(X_DEFAULT);
            d.AppendChild(doc.CreateTextNode(_weight_WeightDefault.ToString(CultureInfo.InvariantCulture)));
            s.AppendChild(d);

            XmlNode m = doc.CreateElement(X_MANUAL);
            m.AppendChild(doc.CreateTextNode(_weight_ManualWeight.ToString()));
            s.AppendChild(m);
        }

        /// <summary>
        /// Inside the BMI element the children reuse the X_HEIGHT and X_WEIGHT names. GetXML_Height
        /// and GetXML_Weight look only at direct children of abstracts, so they do not pick these
        /// up.
        /// </summary>
        private void AddXML_BMI(
            ref XmlDocument doc,
            ref XmlNode commandNode)
        {
            XmlNode s = doc.CreateElement(X_BMI);
            commandNode.AppendChild(s);

            XmlNode index = doc.CreateElement(X_INDEX);
            index.AppendChild(doc.CreateTextNode(_bmi_BodyMassIndex.ToString(CultureInfo.InvariantCulture)));
            s.AppendChild(index);

            XmlNode height = doc.CreateElement(X_HEIGHT);
            height.AppendChild(doc.CreateTextNode(_bmi_Height.ToString()));
            s.AppendChild(height);

            XmlNode weight = doc.CreateElement(X_WEIGHT);
            weight.AppendChild(doc.CreateTextNode(_bmi_Weight.ToString()));
            s.AppendChild(weight);

            XmlNode enabled = doc.CreateElement(X_ENABLED);
            enabled.AppendChild(doc.CreateTextNode(_bmi_Enabled.ToString()));
            s.AppendChild(enabled);
        }

        /// <summary>
        /// X_INDEX is also used by the BMI group; each is found under its own parent.
        /// </summary>
        private void AddXML_Pain(
            ref XmlDocument doc,
            ref XmlNode commandNode)
        {
            XmlNode s = doc.CreateElement(X_PAIN);
            commandNode.AppendChild(s);

            XmlNode index = doc.CreateElement(X_INDEX);
            index.AppendChild(doc.CreateTextNode(_pain_PainIndex.ToString()));
            s.AppendChild(index);

            XmlNode enabled = doc.CreateElement(X_ENABLED);
            enabled.AppendChild(doc.CreateTextNode(_pain_Enabled.ToString()));
            s.AppendChild(enabled);
        }
        /// <summary>
        /// The strings go into text nodes, and XmlDocument escapes markup characters such as &lt;
        /// and &amp; in text when it writes the document out.
        /// </summary>
        private void AddXML_Glucose(
            ref XmlDocument doc,
            ref XmlNode commandNode)
        {
            XmlNode s = doc.CreateElement(X_GLUCOSE);
            commandNode.AppendChild(s);

            XmlNode level = doc.CreateElement(X_GLUCOSE_LEVEL);
            level.AppendChild(doc.CreateTextNode(_glucose_Level.ToString(CultureInfo.InvariantCulture)));
            s.AppendChild(level);

            XmlNode units = doc.CreateElement(X_GLUCOSE_UNITS);
            units.AppendChild(doc.CreateTextNode(_glucose_Units));
            s.AppendChild(units);

            XmlNode results = doc.CreateElement(X_GLUCOSE_RESULTS);
            results.AppendChild(doc.CreateTextNode(_glucose_Results));
            s.AppendChild(results);

            XmlNode enabled = doc.CreateElement(X_ENABLED);
            enabled.AppendChild(doc.CreateTextNode(_glucose_Enabled.ToString()));
            s.AppendChild(enabled);
        }

        /// <summary>
        /// XElement.Element returns null when no child has the name, so an absent group makes
        /// t.Element throw a NullReferenceException, and the empty catch leaves the group
        /// unflagged. Parsing with the invariant culture mirrors AddXML_Temperature.
        /// </summary>
        private void GetXML_Temperature(
            ref XElement abstracts)
        {
            try
            {
                XElement t = abstracts.Element(X_TEMPERATURE);

                XElement kelvin = t.Element(X_KELVIN);
                XElement fahrenheit = t.Element(X_FAHRENHEIT);
                XElement celcius = t.Element(X_CELCIUS);

                _temperature_Kelvin = float.Parse(kelvin.Value, CultureInfo.InvariantCulture);
                _temperature_Fahrenheit = float.Parse(fahrenheit.Value, CultureInfo.InvariantCulture);
                _temperature_Celcius = float.Parse(celcius.Value, CultureInfo.InvariantCulture);
                _contains_Temperature = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// int.Parse with no culture reads the plain digits that AddXML_SPO2 writes; a value that
        /// fails to parse stops the group before its flag is set, though the fields already parsed
        /// keep their values.
        /// </summary>
        private void GetXML_SPO2(
            ref XElement abstracts)
        {
            try
            {
                XElement t = abstracts.Element(X_SPO2);

                XElement hr = t.Element(X_HR);
                XElement sat = t.Element(X_SAT);
                XElement enabled = t.Element(X_ENABLED);

                _spo2_HR = int.Parse(hr.Value);
                _spo2_Sat = int.Parse(sat.Value);
                _spo2_Enabled = bool.Parse(enabled.Value);
                _contains_SPO2 = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// The four values are read in the same order they are written; the flag is set only if all
        /// four parse.
        /// </summary>
        private void GetXML_BloodPressure(
            ref XElement abstracts)
        {
            try
            {
                XElement t = abstracts.Element(X_BLOODPRESSURE);

                XElement diastolic = t.Element(X_DIASTOLIC);
                XElement hr = t.Element(X_HR);
                XElement map = t.Element(X_MAP);
                XElement systolic = t.Element(X_SYSTOLIC);

                _bloodpressure_Diastolic = int.Parse(diastolic.Value);
                _bloodpressure_HR = int.Parse(hr.Value);
                _bloodpressure_MAP = int.Parse(map.Value);
                _bloodpressure_Systolic = int.Parse(systolic.Value);
                _contains_BloodPressure = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Mixes int, float and bool parsing. The float uses the invariant culture so a dot
        /// separator is read the same in any culture.
        /// </summary>
        private void GetXML_Height(
            ref XElement abstracts)
        {
            try
            {
                XElement t = abstracts.Element(X_HEIGHT);

                XElement mm = t.Element(X_MILLIMETERS);
                XElement inches = t.Element(X_INCHES);
                XElement e = t.Element(X_ENABLED);
                XElement d = t.Element(X_DEFAULT);
                XElement m = t.Element(X_MANUAL);

                _height_Height_MM = int.Parse(mm.Value);
                _height_Height_IN = float.Parse(inches.Value, CultureInfo.InvariantCulture);
                _height_Enabled = bool.Parse(e.Value);
                _height_HeightDefault = int.Parse(d.Value);
                _height_ManualHeight = bool.Parse(m.Value);
                _contains_Height = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// The default parses as a float, matching the float that AddXML_Weight writes in the
        /// invariant culture.
        /// </summary>
        private void GetXML_Weight(
            ref XElement abstracts)
        {
            try
            {
                XElement t = abstracts.Element(X_WEIGHT);

                XElement stab = t.Element(X_STABILIZATION);
                XElement kg = t.Element(X_KILOGRAMS);
                XElement pounds = t.Element(X_POUNDS);
                XElement e = t.Element(X_ENABLED);
                XElement d = t.Element(X_DEFAULT);
                XElement m = t.Element(X_MANUAL);

                _weight_Stabilization = bool.Parse(stab.Value);
                _weight_Weight_KG = float.Parse(kg.Value, CultureInfo.InvariantCulture);
                _weight_Weight_LB = float.Parse(pounds.Value, CultureInfo.InvariantCulture);
                _weight_Enabled = bool.Parse(e.Value);
                _weight_WeightDefault = float.Parse(d.Value, CultureInfo.InvariantCulture);
                _weight_ManualWeight = bool.Parse(m.Value);
                _contains_Weight = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads the Index, Height and Weight children inside the BMI element, not the top-level
        /// Height and Weight groups.
        /// </summary>
        private void GetXML_BMI(
            ref XElement abstracts)
        {
            try
            {
                XElement t = abstracts.Element(X_BMI);

                XElement index = t.Element(X_INDEX);
                XElement height = t.Element(X_HEIGHT);
                XElement weight = t.Element(X_WEIGHT);
                XElement enabled = t.Element(X_ENABLED);

                _bmi_BodyMassIndex = float.Parse(index.Value, CultureInfo.InvariantCulture);
                _bmi_Height = int.Parse(height.Value);
                _bmi_Weight = int.Parse(weight.Value);
                _bmi_Enabled = bool.Parse(enabled.Value);
                _contains_BMI = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Both children must exist and parse for the pain group to be flagged.
        /// </summary>
        private void GetXML_Pain(
            ref XElement abstracts)
        {
            try
            {
                XElement t = abstracts.Element(X_PAIN);

                XElement index = t.Element(X_INDEX);
                XElement enabled = t.Element(X_ENABLED);

                _pain_PainIndex = int.Parse(index.Value);
                _pain_Enabled = bool.Parse(enabled.Value);
                _contains_Pain = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// XElement.Value returns an empty string for an element with no text, so empty Units or
        /// Results still count as present.
        /// </summary>
        private void GetXML_Glucose(
            ref XElement abstracts)
        {
            try
            {
                XElement t = abstracts.Element(X_GLUCOSE);

                XElement level = t.Element(X_GLUCOSE_LEVEL);
                XElement units = t.Element(X_GLUCOSE_UNITS);
                XElement results = t.Element(X_GLUCOSE_RESULTS);
                XElement enabled = t.Element(X_ENABLED);

                _glucose_Level = float.Parse(level.Value, CultureInfo.InvariantCulture);
                // Units and Results are taken as raw text with no parsing, so only Level and
                // Enabled can fail here once the elements exist.
                _glucose_Units = units.Value;
                _glucose_Results = results.Value;
                _glucose_Enabled = bool.Parse(enabled.Value);
                _contains_Glucose = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the message as XML bytes, or null if any step throws, so callers must handle a
        /// null result. doc and commandNode start as null and are passed by reference to
        /// CreateInitialXml; every later call uses the values it leaves in them.
        /// </summary>
        public override byte[] GetXml()
        {
            byte[] retStream = null;
            XmlDocument doc = null;
            XmlNode commandNode = null;

            try
            {
                CreateInitialXml(ref doc, ref commandNode);

                // The command id and status come before the vital groups. InitfromXmlInternal
                // reads the status with GetXmlValueInt.
                AddXmlElementLevel2(ref doc, ref commandNode, X_COMMAND_ID, CommandId2Str());
                AddXmlElementLevel2(ref doc, ref commandNode, X_STATUS, StatusResultId2Str());
                
                // Groups are appended in a fixed order. The readers find them by name, so that
                // order is not needed for reading back.
                if (_contains_Temperature)
                {
                    AddXML_Temperature(ref doc, ref commandNode);
                }
                if (_contains_SPO2)
                {
                    AddXML_SPO2(ref doc, ref commandNode);
                }
                if (_contains_BloodPressure)
                {
                    AddXML_BloodPressure(ref doc, ref commandNode);
                }
                if (_contains_Height)
                {
                    AddXML_Height(ref doc, ref commandNode);
                }
                if (_contains_Weight)
                {
                    AddXML_Weight(ref doc, ref commandNode);
                }
                if (_contains_BMI)
                {
                    AddXML_BMI(ref doc, ref commandNode);
                }
                if (_contains_Pain)
                {
                    AddXML_Pain(ref doc, ref commandNode);
                }
                if (_contains_Glucose)
                {
                    AddXML_Glucose(ref doc, ref commandNode);
                }

                // The document becomes bytes only after every present group has been appended.
                retStream = XmlDocument2ByteArray(doc);
            }
            catch
            {
                retStream = null;
            }

            return retStream;
        }

        /// <summary>
        /// Parses XML only when cmd is VitalsDataNotifCmd. It reads the status and then runs all
        /// eight group readers. Each reader absorbs its own failures, so a bad group leaves just
        /// that group unflagged. An exception from outside the readers, such as one from reading
        /// the status, lands in the outer catch.
        /// </summary>
        protected override void InitfromXmlInternal(
            XElement abstracts, 
            CapSureRemoteCmd cmd)
        {
            try
            {
                // CommandId is assigned from the argument before it is compared, so the check
                // below tests the id this call was given.
                CommandId = cmd;

                if (CommandId == CapSureRemoteCmd.VitalsDataNotifCmd)
                {
                    Int32 status = GetXmlValueInt(abstracts, X_STATUS);
                    // The integer status is cast directly to the result enum.
                    StatusResultId = (CapSureRemoteCmdResult)status;

                    GetXML_Temperature(ref abstracts);
                    GetXML_SPO2(ref abstracts);
                    GetXML_BloodPressure(ref abstracts);
                    GetXML_Height(ref abstracts);
                    GetXML_Weight(ref abstracts);
                    GetXML_BMI(ref abstracts);
                    GetXML_Pain(ref abstracts);
                    GetXML_Glucose(ref abstracts);
                }
                else
                {
                    // Any other command id is not parsed; the instance goes through the
                    // three-argument Init with unknown endpoints and a Fail result.
                    Init(ApplicationEndpoint.Unknown, 
                        ApplicationEndpoint.Unknown, 
                        CapSureRemoteCmdResult.Fail);
                }
            }
            catch
            {
                // Same fallback as the mismatched-command branch, used here when anything outside
                // the group readers throws.
                Init(ApplicationEndpoint.Unknown, 
                    ApplicationEndpoint.Unknown,
                    CapSureRemoteCmdResult.Fail);
            }
        }
        #endregion
    }
}
