/*
 * Reads game data from System.Xml elements: typed getters return a parsed attribute or a default,
 * and Fill and FillList overloads write into a caller's variable or list, covering bools, ints,
 * floats, enums, colors, points, vectors, angles and rows of ZenmevelDynamicTable, reporting bad
 * input through ZenmevelXML.Log or ZenmevelDebugging. Wrappers are obtained through GetFor, which
 * keeps one per XmlElement in a static cache. While ZenmevelXML.CheckXMLValidity is on, each read
 * records the attribute name and type on the wrapper.
 * CheckForUnrequestedAttributesAndForgetAllElements then compares the cached elements' attributes
 * with those records, writes any unread ones to a file and empties the cache, so it belongs after
 * loading. Copy helpers merge attributes and child elements between wrapped elements, importing
 * nodes across documents.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using UnityEngine;

namespace IxsaTia
{
    public class ZenmevelXMLElement
    {
        /// <summary>
        /// Keyed by the XmlElement object itself, so each node maps to one wrapper and every read
        /// of that node lands in the same AttributesRequested list. Entries stay until
        /// CheckForUnrequestedAttributesAndForgetAllElements clears the dictionary.
        /// </summary>
        private static readonly Dictionary<XmlElement, ZenmevelXMLElement> AllElements = new Dictionary<XmlElement, ZenmevelXMLElement>();
        /// <summary>
        /// Set only by GetFor right after construction; every member below dereferences it, so
        /// wrappers must come from GetFor rather than from the parameterless constructor.
        /// </summary>
        private XmlElement Element;

        /// <summary>
        /// This list, if not null, contains everything that was actually read by some game code.
        /// </summary>
        public List<ZenmevelXMLAttributeRecord> AttributesRequested;
        /// <summary>
        /// When true, CheckForUnrequestedAttributes skips this node entirely. The flag lives on the
        /// cached wrapper, so it is lost when the cache is cleared and GetFor later builds a new
        /// wrapper for the same node.
        /// </summary>
        public bool SuppressUnreqeuestedCheckOnThisNode = false;

        /// <summary>
        /// Returns the cached wrapper for this node, or creates, stores and returns a new one. A
        /// null Attributes collection is only logged as an error; the wrapper is still cached and
        /// returned.
        /// </summary>
        public static ZenmevelXMLElement GetFor(XmlElement Element)
        {
            if (AllElements.ContainsKey(Element))
                return AllElements[Element];
            // The chained assignment stores the new wrapper in the cache before Element is set;
            // nothing reads it in between.
            ZenmevelXMLElement Item = AllElements[Element] = new ZenmevelXMLElement();
            Item.Element = Element;
            if (Item.Element.Attributes == null)
                ZenmevelDebugging.ZenmevelDebugLog("Error: detected null Attributes list on xml node, this usually indicates a parsing error. OuterXML:\n" + Item.Element.OuterXml, Verbosity.ShowAsError);

            return Item;
        }
        public string Name
        {
            get { return this.Element.Name; }
        }
        public bool HasAttribute(string AttributeName)
        {
            return this.Element.HasAttribute(AttributeName);
        }
        public string InnerText
        {
            get { return this.Element.InnerText; }
        }
        public string OuterXml
        {
            get { return this.Element.OuterXml; }
        }
        public string InnerXml
        {
            get { return this.Element.InnerXml; }

        }
        /// <summary>
        /// Only direct child elements whose Name equals Type exactly (ordinal, case-sensitive,
        /// including any prefix) are returned, in document order; text, comment and other
        /// non-element nodes are skipped. Each match goes through GetFor, so it shares the cached
        /// wrapper and its read log. Returns an empty list, never null.
        /// </summary>
        public List<ZenmevelXMLElement> GetChildrenOfType(string Type)
        {
            List<ZenmevelXMLElement> ReturnValue = new List<ZenmevelXMLElement>();
            if (Element.ChildNodes == null)
                return ReturnValue;
            foreach (XmlNode TempNode in Element.ChildNodes)
            {
                if (!(TempNode is XmlElement))
                    continue;
                XmlElement Node = (XmlElement)TempNode;
                if (Node.Name == Type)
                    ReturnValue.Add(GetFor(Node));
            }
            return ReturnValue;
        }
        /// <summary>
        /// Same walk as GetChildrenOfType, without the name filter or the null check on ChildNodes.
        /// </summary>
        public List<ZenmevelXMLElement> GetChildren()
        {
            List<ZenmevelXMLElement> ReturnValue = new List<ZenmevelXMLElement>();
            foreach (XmlNode TempNode in this.Element.ChildNodes)
            {
                if (!(TempNode is XmlElement))
                    continue;
                XmlElement Node = (XmlElement)TempNode;
                ReturnValue.Add(GetFor(Node));
            }
            return ReturnValue;
        }
        public bool GetBool(string AttributeName)
        {
            return this.GetBool(AttributeName, false);
        }

        /// <summary>
        /// Matching is case-insensitive after ToLower: "TRUE" and "t" give true, "False" and "F"
        /// give false. Any other text, for example "1" or "yes", is logged and the default comes
        /// back; a missing attribute returns the default silently. The read is recorded even when
        /// the attribute is absent.
        /// </summary>
        public bool GetBool(string AttributeName, bool DefaultValue)
        {
            LogRequestedAttribute(AttributeName, ZenmevelXMLAttributeType.Bool);
            if (this.Element.HasAttribute(AttributeName))
            {
                string val = this.Element.GetAttribute(AttributeName).ToLower();
                if (val == "false")
                    return false;
                if (val == "true")
                    return true;
                if (val == "f")
                    return false;
                if (val == "t")
                    return true;

                ZenmevelXML.Log("Cannot parse '" + val + "' as bool");
            }

            return DefaultValue;
        }
        /// <summary>
        /// The text is read as a comma-separated int list: three values go to ColorMath.FromRGB,
        /// four to ColorMath.FromARGB in the order written. For "255,128,0" the list is [255,128,0]
        /// and FromRGB(255,128,0) results. "10,20,x" stops at the bad item leaving two ints, so it
        /// is logged and DefaultValue returned. Through GetInt32List the name is also recorded as
        /// an Int32 list read, in addition to the Color read.
        /// </summary>
        public Color GetColor(string AttributeName, Color DefaultValue)
        {
            LogRequestedAttribute(AttributeName, ZenmevelXMLAttributeType.Color);
            if (this.Element.HasAttribute(AttributeName))
            {
                string val = this.Element.GetAttribute(AttributeName);
                // val is only used for the log message below.
                List<int> ints = GetInt32List(AttributeName);
                if (ints.Count == 3)
                    return ColorMath.FromRGB(ints[0], ints[1], ints[2]);
                if (ints.Count == 4)
                    return ColorMath.FromARGB(ints[0], ints[1], ints[2], ints[3]);

                ZenmevelXML.Log("Cannot parse '" + val + "' as Color");
            }

            return DefaultValue;
        }
        public string GetString(string AttributeName)
        {
            return GetString(AttributeName, String.Empty);
        }

        /// <summary>
        /// Returns the raw text without trimming; an attribute present as "" returns "" rather than
        /// DefaultValue.
        /// </summary>
        public string GetString(string AttributeName, string DefaultValue)
        {
            LogRequestedAttribute(AttributeName, ZenmevelXMLAttributeType.String);
            if (this.Element.HasAttribute(AttributeName))
                return this.Element.GetAttribute(AttributeName);

            return DefaultValue;
        }

        /// <summary>
        /// Like GetString with an empty default, but a missing attribute is logged as an error;
        /// present-but-empty text returns "" without complaint.
        /// </summary>
        public string GetStringAndComplainIfMissing(string AttributeName)
        {
            LogRequestedAttribute(AttributeName, ZenmevelXMLAttributeType.String);
            if (this.Element.HasAttribute(AttributeName))
                return this.Element.GetAttribute(AttributeName);
            else
                ZenmevelDebugging.ZenmevelDebugLog("Could not find '" + AttributeName + "'", Verbosity.ShowAsError);
            return string.Empty;
        }
        /// <summary>
        /// Only checks presence; it does not record the name in AttributesRequested, so it does not
        /// count as a read for the unrequested-attribute check.
        /// </summary>
        public void ComplainIfAttributeNotFound(string AttributeName)
        {
            if (this.Element.HasAttribute(AttributeName))
                return;
             ZenmevelDebugging.ZenmevelDebugLog("Could not find '" + AttributeName + "'", Verbosity.ShowAsError);
            return;
        }

        public int GetInt32(string AttributeName)
        {
            return this.GetInt32(AttributeName, 0);
        }
        /// <summary>
        /// Text that int.TryParse rejects, for example "3.5" or a value beyond the Int32 range,
        /// silently gives DefaultValue with no log.
        /// </summary>
        public int GetInt32(string AttributeName, int DefaultValue)
        {
            LogRequestedAttribute(AttributeName, ZenmevelXMLAttributeType.Int32);
            if (this.Element.HasAttribute(AttributeName))
            {
                int RetVal;
                if (int.TryParse(this.Element.GetAttribute(AttributeName), out RetVal))
                    return RetVal;
            }

            return DefaultValue;
        }
        /// <summary>
        /// The whole value is trimmed, split on commas and each item trimmed, so " 1, 2 ,3 " yields
        /// [1,2,3]. Parsing stops at the first bad item and returns what was parsed so far: "4,x,6"
        /// logs index 1 and gives [4]. A missing attribute yields an empty list without a log,
        /// while a present empty value splits to one empty item and logs index 0.
        /// </summary>
        public List<int> GetInt32List(string AttributeName)
        {
            LogRequestedListAttribute(AttributeName, ZenmevelXMLAttributeType.Int32);
            List<int> ReturnValue = new List<int>();
            if (this.Element.HasAttribute(AttributeName))
            {
                string[] Split = this.Element.GetAttribute(AttributeName).Trim().Split(',');
                for (int i = 0; i < Split.Length; i++)
                {
                    int Temp;
                    if (int.TryParse(Split[i].Trim(), out Temp))
                        ReturnValue.Add(Temp);
                    else
                    {
                        ZenmevelXML.Log("malformed int at index " + i + " in int list '" + AttributeName + "'");
                        return ReturnValue;
                    }
                }
            }

            return ReturnValue;
        }

        /// <summary>
        /// Unlike GetInt32, both a missing attribute and unparseable text are logged as errors;
        /// either way the result is 0, which callers cannot tell apart from a real 0.
        /// </summary>
        public int GetInt32AndComplainIfMissing(string AttributeName)
        {
            LogRequestedAttribute(AttributeName, ZenmevelXMLAttributeType.Int32);
            if (this.Element.HasAttribute(AttributeName))
            {
                int RetVal;
                if (int.TryParse(this.Element.GetAttribute(AttributeName), out RetVal))
                    return RetVal;
                ZenmevelDebugging.ZenmevelDebugLog("Could not convert '" + AttributeName + "' to int32.", Verbosity.ShowAsError);
            }
            else
                ZenmevelDebugging.ZenmevelDebugLog("Could not find '" + AttributeName + "'", Verbosity.ShowAsError);

            return 0;
        }
        public float GetFloat(string AttributeName)
        {
            return GetFloat(AttributeName, 0f);
        }

        /// <summary>
        /// float.TryParse is tried first and Mat.StringToFloat only when it fails; if both fail,
        /// DefaultValue is returned without a log.
        /// </summary>
        public float GetFloat(string AttributeName, float DefaultValue)
        {
            LogRequestedAttribute(AttributeName, ZenmevelXMLAttributeType.Float);
            if (this.Element.HasAttribute(AttributeName))
            {
                float RetVal;
                string AsString = this.Element.GetAttribute(AttributeName);
                if (float.TryParse(AsString, out RetVal))
                    return RetVal;

                if (Mat.StringToFloat(AsString, out RetVal))
                    return RetVal;
            }

            return DefaultValue;
        }


        /// <summary>
        /// Same shape as GetInt32List, with the Mat.StringToFloat fallback per item: it stops at
        /// the first item neither parser accepts and returns the values before it.
        /// </summary>
        public List<float> GetFloatList(string AttributeName)
        {
            LogRequestedListAttribute(AttributeName, ZenmevelXMLAttributeType.Float);
            List<float> ReturnValue = new List<float>();
            if (this.Element.HasAttribute(AttributeName))
            {
                string[] Split = this.Element.GetAttribute(AttributeName).Trim().Split(',');
                for (int i = 0; i < Split.Length; i++)
                {
                    float Temp;
                    string TempStr = Split[i].Trim();
                    if (float.TryParse(TempStr, out Temp))
                        ReturnValue.Add(Temp);
                    else if (Mat.StringToFloat(TempStr, out Temp))
                        ReturnValue.Add(Temp);
                    else
                    {
                        ZenmevelXML.Log("malformed float at index " + i + " in float list '" + AttributeName + "'");
                        return ReturnValue;
                    }
                }
            }

            return ReturnValue;
        }
        /// <summary>
        /// Components are filled by position from a comma list; missing ones stay 0, so "1,2" gives
        /// (1,2,0) and a missing attribute gives (0,0,0). Items after the third are parsed but not
        /// stored. On a bad item the partly filled vector is returned. Only float.TryParse is used
        /// here, without the Mat.StringToFloat fallback of GetFloatList.
        /// </summary>
        public Vector3 GetVector3(string AttributeName)
        {
            LogRequestedListAttribute(AttributeName, ZenmevelXMLAttributeType.Float);
            Vector3 ReturnValue = new Vector3();
            if (this.Element.HasAttribute(AttributeName))
            {
                string[] Split = this.Element.GetAttribute(AttributeName).Trim().Split(',');
                for (int i = 0; i < Split.Length; i++)
                {
                    float Temp;
                    if (float.TryParse(Split[i].Trim(), out Temp))
                    {
                        if (i == 0)
                            ReturnValue.x = Temp;
                        else if (i == 1)
                            ReturnValue.y = Temp;
                        else if (i == 2)
                            ReturnValue.z = Temp;
                    }
                    else
                    {
                        ZenmevelXML.Log("malformed float at index " + i + " in float list '" + AttributeName + "'");
                        return ReturnValue;
                    }
                }
            }

            return ReturnValue;
        }
        public FInt GetFInt(string AttributeName)
        {
            return GetFInt(AttributeName, FInt.Zero);
        }
        /// <summary>
        /// Starts from DefaultValue and lets the FInt Fill overload overwrite it with complaints
        /// off; missing or malformed text leaves the default.
        /// </summary>
        public FInt GetFInt(string AttributeName, FInt DefaultValue)
        {
            FInt Value = DefaultValue;
            Fill(AttributeName, ref Value, false);
            return Value;
        }

        /// <summary>
        /// Note: this overload will crash on invalid enum values, so please CHECK YOUR INPUT FILES
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="AttributeName"></param>
        /// <returns></returns>
        public T GetEnum<T>(string AttributeName)
        {
            // hadError is only set when the attribute exists but Enum.Parse fails, so a missing
            // attribute returns default(T) without throwing.
            bool hadError;
            T ToReturn = GetEnum<T>(AttributeName, default(T), out hadError);
            if (hadError)
                throw new Exception("Error: GetEnum<" + typeof(T).Name + "> hit an error reading from attribute " + AttributeName + " of record " + ZenmevelXML.CurrentErrorLog_RowName);
            return ToReturn;
        }

        /// <summary>
        /// Note: this overload does not crash on invalid enum values, but you will have to check yourself for errors.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="AttributeName"></param>
        /// <param name="hadError"></param>
        /// <returns></returns>
        public T GetEnum<T>(string AttributeName, out bool hadError)
        {
            return GetEnum<T>(AttributeName, default(T), out hadError);
        }
        /// <summary>
        /// Enum.Parse is called with ignoreCase true, so "fire" matches a member named Fire.
        /// Enum.Parse also accepts a numeric string such as "7" even when no member has that value.
        /// A failure is logged, sets hadError and returns DefaultValue; a missing attribute returns
        /// DefaultValue with hadError false.
        /// </summary>
        public T GetEnum<T>(string AttributeName, T DefaultValue, out bool hadError)
        {
            LogRequestedAttribute(AttributeName, ZenmevelXMLAttributeType.Enum);
            hadError = false;

            if (this.Element.HasAttribute(AttributeName))
            {
                string val = this.Element.GetAttribute(AttributeName);
                try
                {
                    return (T)Enum.Parse(typeof(T), val, true);
                }
                catch
                {
                    hadError = true;
                    ZenmevelXML.Log("Unknown " + typeof(T) + " '" + AttributeName + "'' (" + val + ")");
                }
            }
            return DefaultValue;
        }

        /// <summary>
        /// Returns null when there is no child of that name; with several, logs and returns the
        /// first in document order.
        /// </summary>
        public ZenmevelXMLElement GetOnlyChild(string Type)
        {
            List<ZenmevelXMLElement> Children = this.GetChildrenOfType(Type);
            if (Children.Count < 1)
                return null;

            if (Children.Count > 1)
            {
                ZenmevelXML.Log("ZenmevelGetOnlyChild found multiple children of type '" + Type + "'");
            }
            return Children[0];
        }
        /// <summary>
        /// Collects attribute names that start with the exact prefix "custom_", compared character
        /// by character and case-sensitively. Returns null rather than an empty list when none
        /// match, so callers must check for null. These names are not recorded in
        /// AttributesRequested.
        /// </summary>
        public List<string> GetCustomAttributeNames()
        {
            List<string> returnValue = null;
            string customPrefix = "custom_";
            int LimitPrefix = customPrefix.Length;
            for (int i = 0; i < this.Element.Attributes.Count; i++)
            {
                XmlAttribute tempAttribute = this.Element.Attributes[i];
                string tempAttributeName = tempAttribute.Name;
                // Names shorter than the prefix cannot match and would index past their end in the
                // loop below.
                if (tempAttributeName.Length < LimitPrefix)
                    continue;

                bool matches = true;
                for (int p = 0; p < LimitPrefix; p++)
                {
                    if (tempAttributeName[p] != customPrefix[p])
                    {
                        matches = false;
                        break;
                    }
                }
                if (!matches)
                    continue;
                if (returnValue == null)
                    returnValue = new List<string>();
                returnValue.Add(tempAttributeName);
            }
            return returnValue;
        }
        /// <summary>
        /// Reads the value of the given attribute name as an enum 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="AttributeName"></param>
        /// <param name="ItemToFill"></param>
        /// <param name="ComplainIfDefault"></param>
        public void FillEnum<T>(string AttributeName, ref T ItemToFill, bool ComplainIfDefault)
        {
            // The current value of ItemToFill serves as the default, so a missing attribute leaves
            // it unchanged.
            bool hadError = false;

            ItemToFill = this.GetEnum<T>(AttributeName, ItemToFill, out hadError);
            // GetEnum has already logged the parse failure; this adds a second message naming the
            // enum type.
            if (hadError)
            {
                ZenmevelXML.Log("has invalid '" + typeof(T).Name + "' in attribute " + AttributeName);
            }
            // Compares with default(T), the zero value for an enum, so an attribute that validly
            // names a zero-valued member also produces this message.
            if (ComplainIfDefault && ItemToFill.Equals(default(T)))
            {
                ZenmevelXML.Log("has missing, invalid, or default '" + typeof(T).Name + "' in attribute " + AttributeName + " HasAttribute: " + this.Element.HasAttribute(AttributeName) + " Node-Text: " + this.Element.OuterXml);
            }
        }

        /// <summary>
        /// XmlElement.GetAttribute returns an empty string for a missing attribute, so missing and
        /// empty are handled alike. Items are split on commas and parsed case-insensitively; a bad
        /// item is logged and skipped while the rest are still added. ClearFirst empties the list
        /// before anything is read, so an empty value with ClearFirst leaves the list empty.
        /// </summary>
        public void FillEnumList<T>(string AttributeName, List<T> ItemToFill, bool ComplainIfEmpty, bool ClearFirst)
        {
            LogRequestedListAttribute(AttributeName, ZenmevelXMLAttributeType.Enum);
            if (ItemToFill != null && ClearFirst)
                ItemToFill.Clear();
            string valueAsString = this.Element.GetAttribute(AttributeName);
            if (valueAsString.Length <= 0)
            {
                if (ComplainIfEmpty)
                    ZenmevelXML.Log("has missing or empty comma-delimited list of '" + typeof(T).Name + "' in attribute " + AttributeName);
                return;
            }
            string[] tempSplit = valueAsString.Split(',');
            for (int i = 0; i < tempSplit.Length; i++)
            {
                try
                {
                    ItemToFill.Add((T)Enum.Parse(typeof(T), tempSplit[i], true));
                }
                catch
                {
                    ZenmevelXML.Log("Unknown " + typeof(T) + " '" + tempSplit[i] + "'");
                }
            }
        }
        /// <summary>
        /// With ComplainIfMissingOrEmpty, a missing attribute is logged, ItemToFill is kept and the
        /// name is not recorded as read. Otherwise GetString uses the current value as its default.
        /// An attribute present as "" overwrites ItemToFill with "" and, with the flag set, is
        /// logged.
        /// </summary>
        public void Fill(string AttributeName, ref string ItemToFill, bool ComplainIfMissingOrEmpty = false)
        {
            if (ComplainIfMissingOrEmpty && !this.Element.HasAttribute(AttributeName))
            {
                ZenmevelXML.Log("is missing string attribute " + AttributeName);
                return;
            }
            ItemToFill = this.GetString(AttributeName, ItemToFill);
            if (ComplainIfMissingOrEmpty && (ItemToFill == null || ItemToFill.Length <= 0))
                ZenmevelXML.Log("has empty string in attribute " + AttributeName);
        }


        /// <summary>
        /// Items are split on commas without trimming, so "a, b" adds "a" and " b", and ",," adds
        /// empty strings.
        /// </summary>
        public void FillList(string AttributeName, List<string> ItemToFill, bool ComplainIfMissingOrEmpty, bool ClearFirst)
        {
            LogRequestedListAttribute(AttributeName, ZenmevelXMLAttributeType.String);
            if (ItemToFill != null && ClearFirst)
                ItemToFill.Clear();
            string valueAsString = this.Element.GetAttribute(AttributeName);
            if (valueAsString == null || valueAsString.Length <= 0)
            {
                if (ComplainIfMissingOrEmpty)
                    ZenmevelXML.Log("has missing or empty comma-delimited list of strings in attribute " + AttributeName);
                return;
            }
            string[] tempSplit = valueAsString.Split(',');
            for (int i = 0; i < tempSplit.Length; i++)
            {
                ItemToFill.Add(tempSplit[i]);
            }
        }
        /// <summary>
        /// With the flag set, a missing attribute returns early with ItemToFill unchanged; a
        /// present value that parses to 0, or that fails to parse while ItemToFill was already 0,
        /// is logged.
        /// </summary>
        public void Fill(string AttributeName, ref int ItemToFill, bool ComplainIfMissingOrZero = false)
        {
            if (ComplainIfMissingOrZero && !this.Element.HasAttribute(AttributeName))
            {
                ZenmevelXML.Log("is missing int attribute " + AttributeName);
                return;
            }
            ItemToFill = this.GetInt32(AttributeName, ItemToFill);
            if (ComplainIfMissingOrZero && ItemToFill == 0)
                ZenmevelXML.Log("has zero int in attribute " + AttributeName);
        }

        /// <summary>
        /// Items are parsed one by one with no early stop: "1,x,3" adds 1 and 3 and logs "x". Items
        /// are not trimmed, but int.TryParse accepts surrounding whitespace in each one.
        /// </summary>
        public void FillList(string AttributeName, List<int> ItemToFill, bool ComplainIfEmpty, bool ClearFirst)
        {
            LogRequestedListAttribute(AttributeName, ZenmevelXMLAttributeType.Int32);
            if (ItemToFill != null && ClearFirst)
                ItemToFill.Clear();
            string valueAsString = this.Element.GetAttribute(AttributeName);
            if (valueAsString.Length <= 0)
            {
                if (ComplainIfEmpty)
                    ZenmevelXML.Log("has missing or empty comma-delimited list of floats in attribute " + AttributeName);
                return;
            }
            string[] tempSplit = valueAsString.Split(',');
            for (int i = 0; i < tempSplit.Length; i++)
            {
                int tempInt;
                if (int.TryParse(tempSplit[i], out tempInt))
                    ItemToFill.Add(tempInt);
                else
                    ZenmevelXML.Log("has invalid float '" + tempSplit[i] + "' in attribute " + AttributeName);
            }
        }
        /// <summary>
        /// Same rules as the int overload, through GetFloat and its Mat.StringToFloat fallback.
        /// </summary>
        public void Fill(string AttributeName, ref float ItemToFill, bool ComplainIfMissingOrZero = false)
        {
            if (ComplainIfMissingOrZero && !this.Element.HasAttribute(AttributeName))
            {
                ZenmevelXML.Log("is missing float attribute " + AttributeName);
                return;
            }
            ItemToFill = this.GetFloat(AttributeName, ItemToFill);
            if (ComplainIfMissingOrZero && ItemToFill == 0)
                ZenmevelXML.Log("has zero float in attribute " + AttributeName);
        }

        public void FillList(string AttributeName, List<float> ItemToFill, bool ComplainIfEmpty, bool ClearFirst)
        {
            LogRequestedListAttribute(AttributeName, ZenmevelXMLAttributeType.Float);
            if (ItemToFill != null && ClearFirst)
                ItemToFill.Clear();
            string valueAsString = this.Element.GetAttribute(AttributeName);
            if (valueAsString.Length <= 0)
            {
                if (ComplainIfEmpty)
                    ZenmevelXML.Log("has missing or empty comma-delimited list of floats in attribute " + AttributeName);
                return;
            }
            string[] tempSplit = valueAsString.Split(',');
            for (int i = 0; i < tempSplit.Length; i++)
            {
                float tempInt;
                if (float.TryParse(tempSplit[i], out tempInt))
                    ItemToFill.Add(tempInt);
                else
                    ZenmevelXML.Log("has invalid float '" + tempSplit[i] + "' in attribute " + AttributeName);
            }
        }

        /// <summary>
        /// Unrecognized text leaves ItemToFill as it was, because GetBool returns the passed-in
        /// default after logging.
        /// </summary>
        public void Fill(string AttributeName, ref bool ItemToFill, bool ComplainIfMissing = false)
        {
            if (ComplainIfMissing && !this.Element.HasAttribute(AttributeName))
            {
                ZenmevelXML.Log("is missing bool attribute " + AttributeName);
                return;
            }
            ItemToFill = this.GetBool(AttributeName, ItemToFill);
        }
        /// <summary>
        /// The value is trimmed before parsing. A missing attribute never changes ItemToFill, and
        /// the zero check applies only when the attribute is present.
        /// </summary>
        public void Fill(string AttributeName, ref FInt ItemToFill, bool ComplainIfMissingOrZero)
        {
            LogRequestedAttribute(AttributeName, ZenmevelXMLAttributeType.FInt);
            if (this.Element.HasAttribute(AttributeName))
            {
                string valueAsString = this.Element.GetAttribute(AttributeName).Trim();
                ItemToFill = InternalGetFInt(AttributeName, ItemToFill, valueAsString);

                if (ComplainIfMissingOrZero && ItemToFill == FInt.Zero)
                    ZenmevelXML.Log("has zero FInt in attribute " + AttributeName);
            }
            else if (ComplainIfMissingOrZero)
                ZenmevelXML.Log("has missing FInt in attribute " + AttributeName);
        }

        /// <summary>
        /// Parses "int" or "int.fraction" with at most three fraction digits, scaling the fraction
        /// to thousandths before FInt.FromParts. "1.5" gives firstPart 1 and secondPart 5 times 100
        /// = 500; "2.25" gives 2 and 250; "7" returns 7. "2.1234" and "1." (empty fraction) are
        /// logged and return Default. Every failure logs and returns Default rather than throwing.
        /// </summary>
        private static FInt InternalGetFInt(string AttributeName, FInt Default, string valueAsString)
        {
            if (valueAsString.Length <= 0)
            {
                ZenmevelXML.Log("has empty FInt attribute " + AttributeName);
                return Default;
            }
            // A string with two dots splits into three parts and is rejected below; a string
            // without a dot gives one part.
            string[] tempSplit = valueAsString.Split('.');
            if (tempSplit.Length == 0 || tempSplit.Length > 2)
            {
                ZenmevelXML.Log("has malformed FInt attribute " + AttributeName);
                return Default;
            }
            int firstPart;
            if (!int.TryParse(tempSplit[0], out firstPart))
            {
                ZenmevelXML.Log("has malformed FInt attribute " + AttributeName);
                return Default;
            }
            // With no fraction, the int result is returned through an implicit conversion to FInt.
            if (tempSplit.Length == 1)
                return firstPart;

            // Checked before parsing, so "1.0005" is rejected instead of being scaled.
            if (tempSplit[1].Length > 3)
            {
                //We can't possibly fit this into the FInt structure the way it currently stands, which is sadly fairly limited
                ZenmevelXML.Log("has FInt attribute with more than three digits in the decimal component " + AttributeName);
                return Default;
            }

            int secondPart;
            if (!int.TryParse(tempSplit[1], out secondPart))
            {
                ZenmevelXML.Log("has malformed FInt attribute " + AttributeName);
                return Default;
            }
            //We need to have exactly three places in here
            if (tempSplit[1].Length == 2) //Two places, so shift over by one
                secondPart *= 10;
            if (tempSplit[1].Length == 1) //Only one place, so shift over by two
                secondPart *= 100;

            // For "-0.5" the integer part parses to 0 and loses the sign, so the fraction 500
            // becomes -500 here. For "-1.5" firstPart is -1 and secondPart stays 500; how the two
            // combine is left to FInt.FromParts.
            if (firstPart == 0)
            {
                //Because we parse these strings as BASE INTS before parsing them at all, we need to do this
                // because we can't get a -0 via parsing
                if (ZenmevelStrings.StartsWith(valueAsString, "-"))
                    secondPart = -secondPart;
            }

            return FInt.FromParts(firstPart, secondPart);
        }
        /// <summary>
        /// Unlike the other FillList overloads, a bad item is not skipped: InternalGetFInt logs it
        /// and FInt.Zero is added, so "1.5,x,2" gives three entries with 0 in the middle, and a
        /// trailing comma adds a zero entry. The list length always equals the number of comma
        /// items.
        /// </summary>
        public void FillList(string AttributeName, List<FInt> ItemToFill, bool ComplainIfEmpty, bool ClearFirst)
        {
            LogRequestedListAttribute(AttributeName, ZenmevelXMLAttributeType.FInt);
            if (ItemToFill != null && ClearFirst)
                ItemToFill.Clear();
            string valueAsString = this.Element.GetAttribute(AttributeName);
            if (valueAsString.Length <= 0)
            {
                if (ComplainIfEmpty)
                    ZenmevelXML.Log("has missing or empty comma-delimited list in attribute " + AttributeName);
                return;
            }
            string[] tempSplit = valueAsString.Split(',');
            for (int i = 0; i < tempSplit.Length; i++)
            {
                FInt fInstance = InternalGetFInt(AttributeName, FInt.Zero, tempSplit[i]);
                ItemToFill.Add(fInstance);
            }
        }
        /// <summary>
        /// The missing-attribute complaint does not stop the read; GetColor then returns ItemToFill
        /// unchanged because it is passed as the default.
        /// </summary>
        public void Fill(string AttributeName, ref Color ItemToFill, bool ComplainIfMissing)
        {
            if (ComplainIfMissing && !this.Element.HasAttribute(AttributeName))
                ZenmevelXML.Log("is missing Color attribute " + AttributeName);
            ItemToFill = this.GetColor(AttributeName, ItemToFill);
        }



        /// <summary>
        /// The value must be exactly "x,y" with two ints. Missing or invalid text leaves ItemToFill
        /// unchanged; InnerTryParseZenmevelPoint logs invalid text whatever ComplainIfMissing is,
        /// and the flag only adds a second message.
        /// </summary>
        public void Fill(string AttributeName, ref ZenmevelPoint ItemToFill, bool ComplainIfMissing)
        {
            LogRequestedAttribute(AttributeName, ZenmevelXMLAttributeType.ZenmevelPoint);
            if (!this.Element.HasAttribute(AttributeName))
            {
                if (ComplainIfMissing)
                    ZenmevelXML.Log("is missing ZenmevelPoint attribute " + AttributeName);
                return;
            }
            int tempX;
            int tempY;
            if (!InnerTryParseZenmevelPoint(this.Element.GetAttribute(AttributeName), AttributeName, out tempX, out tempY))
            {
                if (ComplainIfMissing)
                    ZenmevelXML.Log("has missing or invalid point in attribute " + AttributeName);
                return;
            }
            ItemToFill = ZenmevelPoint.Create(tempX, tempY);
        }
        /// <summary>
        /// Points are separated by semicolons and their coordinates by commas, so "1,2;3,4" adds
        /// (1,2) and (3,4). An invalid point is logged by the parser and skipped; a trailing ";"
        /// gives an empty part that is logged and skipped.
        /// </summary>
        public void FillList(string AttributeName, List<ZenmevelPoint> ItemToFill, bool ComplainIfEmpty, bool ClearFirst)
        {
            LogRequestedListAttribute(AttributeName, ZenmevelXMLAttributeType.ZenmevelPoint);
            if (ItemToFill != null && ClearFirst)
                ItemToFill.Clear();
            string valueAsString = this.Element.GetAttribute(AttributeName);
            if (valueAsString.Length <= 0)
            {
                if (ComplainIfEmpty)
                    ZenmevelXML.Log("has missing or empty comma-delimited list of ZenmevelPoint in attribute " + AttributeName);
                return;
            }
            string[] tempSplit = valueAsString.Split(';');
            for (int i = 0; i < tempSplit.Length; i++)
            {
                string part = tempSplit[i];
                int tempX;
                int tempY;
                if (!InnerTryParseZenmevelPoint(part, AttributeName, out tempX, out tempY))
                {
                    continue;
                }
                ZenmevelPoint tempTuple = ZenmevelPoint.Create(tempX, tempY);
                ItemToFill.Add(tempTuple);
            }
        }

        /// <summary>
        /// Returns false after logging which check failed: "1,2,3" fails the count check and
        /// "1.5,2" fails the x parse. On failure x and y carry whatever TryParse left in them.
        /// </summary>
        private bool InnerTryParseZenmevelPoint(string part, string AttributeName, out int x, out int y)
        {
            x = 0;
            y = 0;
            if (part.Length <= 0)
            {
                ZenmevelXML.Log("has empty point in attribute " + AttributeName);
                return false;
            }
            string[] tempSplit = part.Split(',');
            if (tempSplit.Length != 2)
            {
                ZenmevelXML.Log("had point with != 2 ints in attribute " + AttributeName);
                return false;
            }
            if (!int.TryParse(tempSplit[0], out x))
            {
                ZenmevelXML.Log("had invalid x in point in attribute " + AttributeName);
                return false;
            }
            if (!int.TryParse(tempSplit[1], out y))
            {
                ZenmevelXML.Log("had invalid y in point in attribute " + AttributeName);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Components are parsed as ints, so "1.5,2" is rejected; accepted values such as "3,-4"
        /// are stored as 3f and -4f.
        /// </summary>
        public void Fill(string AttributeName, ref Vector2 ItemToFill, bool ComplainIfMissing)
        {
            LogRequestedAttribute(AttributeName, ZenmevelXMLAttributeType.Vector2);
            if (!this.Element.HasAttribute(AttributeName))
            {
                if (ComplainIfMissing)
                    ZenmevelXML.Log("is missing Vector2 attribute " + AttributeName);
                return;
            }
            int tempX;
            int tempY;
            if (!InnerTryParseVector2(this.Element.GetAttribute(AttributeName), AttributeName, out tempX, out tempY))
            {
                if (ComplainIfMissing)
                    ZenmevelXML.Log("has missing or invalid point in attribute " + AttributeName);
                return;
            }
            ItemToFill.x = tempX;
            ItemToFill.y = tempY;
        }

        /// <summary>
        /// Same semicolon-separated layout as the ZenmevelPoint list; each entry starts from
        /// Mat.V2_Zero with x and y set to the parsed ints.
        /// </summary>
        public void FillList(string AttributeName, List<Vector2> ItemToFill, bool ComplainIfEmpty, bool ClearFirst)
        {
            LogRequestedListAttribute(AttributeName, ZenmevelXMLAttributeType.Vector2);
            if (ItemToFill != null && ClearFirst)
                ItemToFill.Clear();
            string valueAsString = this.Element.GetAttribute(AttributeName);
            if (valueAsString.Length <= 0)
            {
                if (ComplainIfEmpty)
                    ZenmevelXML.Log("has missing or empty comma-delimited list of Vector2 in attribute " + AttributeName);
                return;
            }
            string[] tempSplit = valueAsString.Split(';');
            for (int i = 0; i < tempSplit.Length; i++)
            {
                string part = tempSplit[i];
                int tempX;
                int tempY;
                if (!InnerTryParseVector2(part, AttributeName, out tempX, out tempY))
                {
                    continue;
                }
                Vector2 tempVector = Mat.V2_Zero;
                tempVector.x = tempX;
                tempVector.y = tempY;
                ItemToFill.Add(tempVector);
            }
        }

        /// <summary>
        /// Same checks as InnerTryParseZenmevelPoint; coordinates are ints even though callers
        /// store them in float fields.
        /// </summary>
        private bool InnerTryParseVector2(string part, string AttributeName, out int x, out int y)
        {
            x = 0;
            y = 0;
            if (part.Length <= 0)
            {
                ZenmevelXML.Log("has empty point in attribute " + AttributeName);
                return false;
            }
            string[] tempSplit = part.Split(',');
            if (tempSplit.Length != 2)
            {
                ZenmevelXML.Log("had point with != 2 ints in attribute " + AttributeName);
                return false;
            }
            if (!int.TryParse(tempSplit[0], out x))
            {
                ZenmevelXML.Log("had invalid x in point in attribute " + AttributeName);
                return false;
            }
            if (!int.TryParse(tempSplit[1], out y))
            {
                ZenmevelXML.Log("had invalid y in point in attribute " + AttributeName);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Needs exactly three comma-separated floats; "1,2" is rejected and ItemToFill left
        /// unchanged, unlike GetVector3, which fills missing components with 0.
        /// </summary>
        public void Fill(string AttributeName, ref Vector3 ItemToFill, bool ComplainIfMissing)
        {
            LogRequestedAttribute(AttributeName, ZenmevelXMLAttributeType.Vector3);
            if (!this.Element.HasAttribute(AttributeName))
            {
                if (ComplainIfMissing)
                    ZenmevelXML.Log("is missing Vector3 attribute " + AttributeName);
                return;
            }
            float tempX;
            float tempY;
            float tempZ;
            if (!InnerTryParseVector3(this.Element.GetAttribute(AttributeName), AttributeName, out tempX, out tempY, out tempZ))
            {
                if (ComplainIfMissing)
                    ZenmevelXML.Log("has missing or invalid point in attribute " + AttributeName);
                return;
            }
            ItemToFill.x = tempX;
            ItemToFill.y = tempY;
            ItemToFill.z = tempZ;
        }

        /// <summary>
        /// Entries are separated by semicolons, for example "0,1.5,2;3,4,5"; invalid entries are
        /// logged and skipped.
        /// </summary>
        public void FillList(string AttributeName, List<Vector3> ItemToFill, bool ComplainIfEmpty, bool ClearFirst)
        {
            LogRequestedListAttribute(AttributeName, ZenmevelXMLAttributeType.Vector3);
            if (ItemToFill != null && ClearFirst)
                ItemToFill.Clear();
            string valueAsString = this.Element.GetAttribute(AttributeName);
            if (valueAsString.Length <= 0)
            {
                if (ComplainIfEmpty)
                    ZenmevelXML.Log("has missing or empty comma-delimited list of Vector3 in attribute " + AttributeName);
                return;
            }
            string[] tempSplit = valueAsString.Split(';');
            for (int i = 0; i < tempSplit.Length; i++)
            {
                string part = tempSplit[i];
                float tempX;
                float tempY;
                float tempZ;
                if (!InnerTryParseVector3(part, AttributeName, out tempX, out tempY, out tempZ))
                {
                    continue;
                }
                Vector3 tempVector = new Vector3(tempX, tempY, tempZ);
                ItemToFill.Add(tempVector);
            }
        }

        /// <summary>
        /// Uses float.TryParse only, without the Mat.StringToFloat fallback, and returns false
        /// after logging which check failed.
        /// </summary>
        private bool InnerTryParseVector3(string part, string AttributeName, out float x, out float y, out float z)
        {
            x = 0;
            y = 0;
            z = 0;
            if (part.Length <= 0)
            {
                ZenmevelXML.Log("has empty point in attribute " + AttributeName);
                return false;
            }
            string[] tempSplit = part.Split(',');
            if (tempSplit.Length != 3)
            {
                ZenmevelXML.Log("had point with != 3 ints in attribute " + AttributeName);
                return false;
            }
            if (!float.TryParse(tempSplit[0], out x))
            {
                ZenmevelXML.Log("had invalid x in point in attribute " + AttributeName);
                return false;
            }
            if (!float.TryParse(tempSplit[1], out y))
            {
                ZenmevelXML.Log("had invalid y in point in attribute " + AttributeName);
                return false;
            }
            if (!float.TryParse(tempSplit[2], out z))
            {
                ZenmevelXML.Log("had invalid z in point in attribute " + AttributeName);
                return false;
            }
            return true;
        }
        /// <summary>
        /// A present attribute always replaces ItemToFill, and unparseable text gives an angle
        /// built from 0 because GetInt32 defaults to 0. The zero check looks at the resulting
        /// value, so it fires both for a missing attribute while ItemToFill was already zero and
        /// for an explicit "0".
        /// </summary>
        public void Fill(string AttributeName, ref AngleDegrees ItemToFill, bool ComplainIfMissingOrZero)
        {
            if (this.HasAttribute(AttributeName))
                ItemToFill = AngleDegrees.Create(this.GetInt32(AttributeName, 0));
            if (ComplainIfMissingOrZero && ItemToFill.GetIsZero())
                ZenmevelXML.Log("has missing or zero int in attribute " + AttributeName);
        }
        /// <summary>
        /// Same rules as the AngleDegrees overload, applied to NonSimAngleDegrees.
        /// </summary>
        public void Fill(string AttributeName, ref NonSimAngleDegrees ItemToFill, bool ComplainIfMissingOrZero)
        {
            if (this.HasAttribute(AttributeName))
                ItemToFill = NonSimAngleDegrees.Create(this.GetInt32(AttributeName, 0));
            if (ComplainIfMissingOrZero && ItemToFill.GetIsZero())
                ZenmevelXML.Log("has missing or zero int in attribute " + AttributeName);
        }


        /// <summary>
        /// Will first check to see if the person is trying to set the None row.
        /// Will then access by-name.
        /// Will then, if empty, fall back to the default.
        /// </summary>
        public void Fill<T>(string AttributeName, ZenmevelDynamicTable<T> Table, ref T ItemToFill, bool ComplainIfDefault = false, Expansion ForExpansion = null) where T : ZenmevelDynamicTableRow, new()
        {
            // Delegates with UseDefaultIfBroken false.
            Fill(AttributeName, Table, ref ItemToFill, ComplainIfDefault, ForExpansion, false);
        }

        /// <summary>
        /// Same as before, but UseDefaultIfBroken is passed on to the by-name lookup
        /// </summary>
        public void Fill<T>(string AttributeName, ZenmevelDynamicTable<T> Table, ref T ItemToFill, bool ComplainIfDefault, Expansion ForExpansion, bool UseDefaultIfBroken) where T : ZenmevelDynamicTableRow, new()
        {
            // GetString yields "" when the attribute is missing, which is treated like an empty
            // value. "None" in any case (not trimmed) sets Table.NoneRow when it exists and
            // otherwise keeps ItemToFill. A non-empty name replaces ItemToFill with whatever
            // GetRowByName returns, possibly null. A null result is then logged when
            // ComplainIfDefault is set; otherwise an empty value falls back to Table.DefaultRow
            // when one exists.
            string valueAsString = this.GetString(AttributeName);

            if (valueAsString.Equals("None", StringComparison.OrdinalIgnoreCase))
            {
                if (Table.NoneRow != null)
                    ItemToFill = Table.NoneRow;
            }
            else
            {
                if (valueAsString.Length > 0)
                    ItemToFill = Table.GetRowByName(valueAsString, true, ForExpansion, UseDefaultIfBroken);
                if (ComplainIfDefault && ItemToFill == null)
                    ZenmevelXML.Log("has missing, invalid, or default '" + typeof(T).Name + "' in attribute " + AttributeName);
                else if (valueAsString.Length <= 0 && Table.DefaultRow != null)
                    ItemToFill = Table.DefaultRow;
            }
        }

        /// <summary>
        /// Will access by-name.
        /// </summary>
        public void FillList<T>(string AttributeName, ZenmevelDynamicTable<T> Table, List<T> ItemToFill, bool ComplainIfEmpty, bool ClearFirst, Expansion ForExpansion = null) where T : ZenmevelDynamicTableRow, new()
        {
            // Delegates with UseDefaultIfBroken false.
            FillList(AttributeName, Table, ItemToFill, ComplainIfEmpty, ClearFirst, ForExpansion, false);
        }
        /// <summary>
        /// Items are split on commas. An item equal to "None" after trimming adds Table.NoneRow;
        /// any other item goes to GetRowByName untrimmed. Null results, including a null NoneRow,
        /// are skipped, and an exception from the lookup is logged and the loop moves on to the
        /// next item. The read is recorded under the Enum type.
        /// </summary>
        public void FillList<T>(string AttributeName, ZenmevelDynamicTable<T> Table, List<T> ItemToFill, bool ComplainIfEmpty, bool ClearFirst, Expansion ForExpansion, bool UseDefaultIfBroken) where T : ZenmevelDynamicTableRow, new()
        {
            LogRequestedListAttribute(AttributeName, ZenmevelXMLAttributeType.Enum);
            if (ItemToFill != null && ClearFirst)
                ItemToFill.Clear();
            string valueAsString = this.Element.GetAttribute(AttributeName);
            if (valueAsString.Length <= 0)
            {
                if (ComplainIfEmpty)
                    ZenmevelXML.Log("has missing or empty comma-delimited list of '" + typeof(T).Name + "' in attribute " + AttributeName);
                return;
            }
            string[] tempSplit = valueAsString.Split(',');
            for (int i = 0; i < tempSplit.Length; i++)
            {
                try
                {
                    T tempFill;
                    if (tempSplit[i].Trim().Equals("None", StringComparison.OrdinalIgnoreCase))
                        tempFill = Table.NoneRow;
                    else
                        tempFill = Table.GetRowByName(tempSplit[i], true, ForExpansion, UseDefaultIfBroken);
                    if (tempFill != null)
                        ItemToFill.Add(tempFill);
                }
                catch
                {
                    ZenmevelXML.Log("Unknown " + typeof(T) + " '" + tempSplit[i] + "'");
                }
            }
        }

        /// <summary>
        /// All list reads end here with IsList true and no enum or table name.
        /// </summary>
        private void LogRequestedListAttribute(string Name, ZenmevelXMLAttributeType BaseType)
        {
            LogRequestedAttribute(Name, BaseType, string.Empty, true);
        }

        private void LogRequestedAttribute(string Name, ZenmevelXMLAttributeType BaseType)
        {
            LogRequestedAttribute(Name, BaseType, string.Empty);
        }
        private void LogRequestedAttribute(string Name, ZenmevelXMLAttributeType BaseType, string EnumOrTableName)
        {
            LogRequestedAttribute(Name, BaseType, EnumOrTableName, false);
        }
        /// <summary>
        /// Does nothing unless ZenmevelXML.CheckXMLValidity is on. A record counts as a duplicate
        /// only when both BaseType and Name match, with a case-sensitive name compare, so reading
        /// "speed" as Int32 and then as Float stores two records. For a duplicate, the first
        /// record's IsList and RelatedEnumOrTableName stay as they were.
        /// </summary>
        private void LogRequestedAttribute(string Name, ZenmevelXMLAttributeType BaseType, string EnumOrTableName, bool IsList)
        {
            if (!ZenmevelXML.CheckXMLValidity)
                return;
            if (AttributesRequested == null)
                AttributesRequested = new List<ZenmevelXMLAttributeRecord>();
            for (int i = 0; i < AttributesRequested.Count; i++)
            {
                ZenmevelXMLAttributeRecord tempRecord = AttributesRequested[i];
                if (tempRecord.BaseType != BaseType)
                    continue;
                if (tempRecord.Name != Name)
                    continue;
                //Else, it is already in there, so we can leave
                return;
            }
            //If we made it out of that loop, then this is a new record
            ZenmevelXMLAttributeRecord newRecord = new ZenmevelXMLAttributeRecord();
            newRecord.BaseType = BaseType;
            newRecord.Name = Name;
            newRecord.RelatedEnumOrTableName = EnumOrTableName;
            newRecord.IsList = IsList;
            AttributesRequested.Add(newRecord);
        }
        /// <summary>
        /// Appends one entry to buffer per attribute with no matching record, comparing names
        /// case-insensitively and ignoring the type, so a read of a name under any type counts. A
        /// node with attributes but no recorded reads at all gets a single entry with its whole
        /// OuterXml instead of one per attribute.
        /// </summary>
        private void CheckForUnrequestedAttributes(ZenmevelCharacterBuffer buffer)
        {
            if (SuppressUnreqeuestedCheckOnThisNode)
                return;
            if (!ZenmevelXML.CheckXMLValidity)
            {
                //not checking validity!
                return;
            }
            XmlAttributeCollection attributes = this.Element.Attributes;
            if (attributes == null || attributes.Count == 0) //If no attributes at all, then we are ok
                return;
            if (AttributesRequested == null)
            {
                buffer.Add("\n\n").Add("No attributes requested from:\n(begin OuterXML)\n" + Element.OuterXml + "\n(end OuterXML)");
                return;
            }
            for (int i = 0; i < attributes.Count; i++)
            {
                XmlAttribute attribute = attributes[i];
                ZenmevelXMLAttributeRecord attributeRecord = null;
                for (int p = 0; p < AttributesRequested.Count; p++)
                {
                    ZenmevelXMLAttributeRecord tempRecord = AttributesRequested[p];
                    if (!tempRecord.Name.Equals(attribute.Name, StringComparison.OrdinalIgnoreCase))
                        continue;
                    attributeRecord = tempRecord;
                    break;
                }
                if (attributeRecord == null)
                    buffer.Add("\n\n").Add("found unrequested attribute '" + attribute.Name + "' on node) :\n(begin OuterXML)\n" + this.Element.OuterXml + "\n(end OuterXML)");
            }
        }
        /// <summary>
        /// Checks only wrappers currently in the cache, so it belongs after all reads that should
        /// count. The cache is cleared whether or not checking is on; afterwards GetFor creates new
        /// wrappers with no recorded reads and the suppress flag reset, and wrappers handed out
        /// earlier keep working but are no longer checked.
        /// </summary>
        public static void CheckForUnrequestedAttributesAndForgetAllElements()
        {
            if (ZenmevelXML.CheckXMLValidity)
            {
                ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
                Dictionary<XmlElement, ZenmevelXMLElement>.KeyCollection keys = AllElements.Keys;
                foreach (XmlElement key in keys)
                    AllElements[key].CheckForUnrequestedAttributes(buffer);
                // All findings share one buffer, so one log line and one file write cover every
                // element.
                if (buffer.GetLength() > 0)
                {
                    ZenmevelDebugging.ZenmevelDebugLog("Warning, unrequested attributes found in XML content; writing details (which may be very large) to (game directory)/PlayerData/UnrequestedXMLAttributes.txt", DebugLogDestination.ZenmevelDebugLog, false, Verbosity.ShowAsError);
                    Engine_Universal.WriteToInfoFile("UnrequestedXMLAttributes.txt", buffer.ToString(), false);
                }
            }
            AllElements.Clear();
        }

        /// <summary>
        /// Completely DESTROYS the contents of the given Other element, copying this one entirely.
        /// </summary>
        public void TotallyReplaceContentsOf(ZenmevelXMLElement Other)
        {
            // Removes Other's children and attributes before anything is copied, so nothing of its
            // old content survives.
            Other.Element.RemoveAll(); //Blast everything from it before we copy over anything
            Other.Element.Attributes.RemoveAll();
            // Attributes are copied as name/value pairs, then children are appended in source
            // order through CopyChildrenTo with no exclusions. The AttributesRequested list on
            // Other's wrapper is left as it was.
            for (int i = 0; i < this.Element.Attributes.Count; i++)
            {
                XmlAttribute attribute = this.Element.Attributes[i];
                Other.Element.SetAttribute(attribute.Name, attribute.Value);
            }
            CopyChildrenTo(Other, null, false);
        }
        /// <summary>
        /// Fills only the attributes Other lacks, skipping "is_default" and any name in
        /// childAttributesToNotCopy. Each copied name is appended to copiedAttributeNames, which
        /// must not be null whenever at least one attribute is copied. Existing values on Other
        /// always win, so copying A and then B into Other keeps A's value for names both define.
        /// </summary>
        public void CopyAttributesIntoBlanksOf(ZenmevelXMLElement Other, List<string> childAttributesToNotCopy, List<string> copiedAttributeNames)
        {
            for (int i = 0; i < this.Element.Attributes.Count; i++)
            {
                XmlAttribute attribute = this.Element.Attributes[i];
                if (Other.HasAttribute(attribute.Name)) //Skip if it's already there
                    continue;
                if (attribute.Name.Equals("is_default")) //Skip the marker that only says whether this is a default
                    continue;
                if (childAttributesToNotCopy != null && childAttributesToNotCopy.Count > 0 && ZenmevelStrings.ListContains(childAttributesToNotCopy, attribute.Name))
                    continue;
                Other.Element.SetAttribute(attribute.Name, attribute.Value);
                copiedAttributeNames.Add(attribute.Name);
            }
        }
        /// <summary>
        /// Only element children are copied, except those whose names appear in
        /// childTypesToNotCopy. A deep clone is added each time, so the source tree is never moved.
        /// With InsertInsteadOfAppend each child goes before Other's current first child, which
        /// reverses their order: source children A, B, C end up as C, B, A ahead of Other's
        /// existing children.
        /// </summary>
        public void CopyChildrenTo(ZenmevelXMLElement Other, List<string> childTypesToNotCopy, bool InsertInsteadOfAppend)
        {
            foreach (XmlNode TempNode in Element.ChildNodes)
            {
                if (!(TempNode is XmlElement))
                    continue;
                if (childTypesToNotCopy != null && childTypesToNotCopy.Count > 0 && ZenmevelStrings.ListContains(childTypesToNotCopy, TempNode.Name))
                {
                    continue;
                }
                XmlElement Node = (XmlElement)TempNode;
                // A node from one XmlDocument cannot be inserted into another, so ImportNode first
                // makes a deep copy owned by Other's document.
                if (Other.Element.OwnerDocument != Node.OwnerDocument)
                    Node = (XmlElement)Other.Element.OwnerDocument.ImportNode(Node, true);
                if (InsertInsteadOfAppend)
                {
                    if (Other.Element.FirstChild != null)
                        Other.Element.InsertBefore(Node.Clone(), Other.Element.FirstChild);
                    else
                        Other.Element.AppendChild(Node.Clone());
                }
                else
                    Other.Element.AppendChild(Node.Clone());
            }
        }
    }
}
