/*
 * Reads an XML settings file into a two-level dictionary. Each child of the root element is a
 * section, and each child of a section becomes a named value whose type comes from parsing its
 * text. Callers look up a section by name, then a key, and cast the object to the type the parser
 * chose. Load must run before any lookup.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Resources;
using System.Globalization;

namespace Starhunt.BaseCode
{
    public class Settings
    {
        /// <summary>
        /// Null until Load runs, so an indexer call before that throws NullReferenceException.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> mSettings;

        public Dictionary<string, Dictionary<string, object>> SettingsMap
        {
            get { return mSettings; }
        }

        /// <summary>
        /// A section name that is not present throws KeyNotFoundException from the dictionary
        /// lookup.
        /// </summary>
        public Dictionary<string,object> this[string setting]
        {
            get { return mSettings[setting] as Dictionary<string, object>; }
        }

        public void Load(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            XmlNode root = doc.DocumentElement;
            mSettings = ReadSettings(root);
        }

        private Dictionary<string, Dictionary<string, object>> ReadSettings(XmlNode node)
        {
            Dictionary<string, Dictionary<string, object>> returnValue = new Dictionary<string, Dictionary<string,object>>();

            XmlNodeList list = node.ChildNodes;
            if (list.Count > 0)
            {
                Dictionary<string, object> nextObj;
                foreach (XmlNode part in list)
                {
                    nextObj = ReadNode(part);
                    // Each child node is added under its Name, so two sibling sections with the
                    // same name make Add throw ArgumentException.
                    returnValue.Add(part.Name, nextObj);
                }
            }
            return returnValue;
        }


        private Dictionary<string, object> ReadNode(XmlNode node)
        {
            Dictionary<string, object> returnValue = new Dictionary<string, object>();

            XmlNodeList list = node.ChildNodes;
            if (list.Count > 0)
            {
                foreach (XmlNode part in list)
                {
                    // Elements whose text is empty are skipped entirely, so their key is absent
                    // and reading it later throws KeyNotFoundException.
                    if (part.InnerText != "")
                    {
                        int intTemp;
                        float floatTemp;
                        
                        bool boolTemp;
           
                        
                        // Parse order decides the type: "800" becomes int, "1.5" a float (with a
                        // decimal point in any culture), "true" a bool, anything else a string;
                        // callers cast with the matching type.
                        if (Int32.TryParse(part.InnerText, out intTemp))
                        {
                            // Int32.TryParse uses the current culture. A whole number such as
                            // "800" always lands here, so even a setting meant as a float comes
                            // back as an int and needs an int cast.
                            returnValue.Add(part.Name, intTemp);
                        }
                        else if (float.TryParse(part.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out floatTemp))
                        {
                            // NumberStyles.Float also accepts exponents, so "1e3" is stored as the
                            // float 1000 rather than as a string.
                            returnValue.Add(part.Name, floatTemp);
                        }
                        else if (bool.TryParse(part.InnerText, out boolTemp))
                        {
                            // bool.TryParse ignores case and surrounding whitespace, so "True" and
                            // " false " both become bools.
                            returnValue.Add(part.Name, boolTemp);
                        }
                        else
                        {
                            // The fallback keeps the raw text as it stands, including any
                            // surrounding whitespace.
                            returnValue.Add(part.Name, part.InnerText);
                        }
                        
                    }
                }
            }
            return returnValue;
        }



    }
}
