/*
 * Static helpers for reading and writing scene values as XML. They cover recursive node lookup by
 * name or attribute value, attribute reads that turn absence into an empty string, and typed
 * parsers and writers for positions, rotations, colors and scalars. Number text goes through
 * mNumberFormat, which Init sets up. Until then it is null, and parsing falls back to the current
 * culture. ReadRotation turns stored degrees into radians, while SetRotationAttributes writes
 * components unchanged. The Read methods index node.Attributes directly and let parse errors
 * propagate.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Globalization;
using Microsoft.DirectX.Direct3D;

namespace RXEngine
{
    public class RXXML
    {
        /// <summary>
        /// Only the decimal separator is overridden. Group separators and all other settings come
        /// from the installed UI culture.
        /// </summary>
        private static NumberFormatInfo mNumberFormat;

        public static void Init()
        {
            CultureInfo info = CultureInfo.InstalledUICulture;
            // The clone is needed because the installed culture's NumberFormat is read-only, and
            // setting a property on it would throw.
            mNumberFormat = (NumberFormatInfo)info.NumberFormat.Clone();
            mNumberFormat.NumberDecimalSeparator = ".";
        }

        public static XmlNode GetChildNode(XmlNode rootNode, string childName)
        {
            if (rootNode == null)
            {
                throw new ArgumentNullException("rootNode", "Need valid rootNode for GetChildNode.");
            }
            // This is a depth-first search in document order: each child is checked before its
            // descendants, and the first match at any depth wins. For <a><b><c/></b><c/></a>,
            // searching a for c returns the c inside b. rootNode itself is never matched.
            foreach (XmlNode node in rootNode.ChildNodes)
            {
                if (node.Name == childName)
                {
                    return node;
                }
                if ((node.ChildNodes != null) && (node.ChildNodes.Count > 0))
                {
                    XmlNode found = GetChildNode(node, childName);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        public static string GetXmlAttribute(XmlNode node, string attributeName)
        {
            // A null node, a node without attributes or a missing attribute all give "", so
            // callers cannot tell absence from an empty value.
            if ((node != null) && (node.Attributes != null))
            {
                foreach (XmlNode attribute in node.Attributes)
                {
                    if (attribute.Name == attributeName)
                    {
                        return ((attribute.Value == null) ? "" : attribute.Value);
                    }
                }
            }
            return "";
        }

        public static string GetXmlAttribute(XmlReader reader, string attributeName)
        {
            string attribute = reader.GetAttribute(attributeName);
            if (attribute != null)
            {
                return attribute;
            }
            return "";
        }

        public static int GetXmlIntValue(XmlReader reader)
        {
            string attribute = reader.GetAttribute("value");
            // Convert.ToInt32 returns 0 when the value attribute is missing, and it parses with
            // the current culture.
            return Convert.ToInt32(attribute);
        }

        public static float GetXmlFloatValue(XmlReader reader)
        {
            string attribute = reader.GetAttribute("value");
            // Unlike the node-based readers, this uses the invariant format instead of
            // mNumberFormat. A missing value attribute gives 0.
            return Convert.ToSingle(attribute, NumberFormatInfo.InvariantInfo);
        }

        public static XmlNode GetChildNode(XmlNode rootNode, string childAttributeName, string childAttributeValue)
        {
            if (rootNode == null)
            {
                throw new ArgumentNullException("rootNode", "Need valid rootNode for GetChildNode.");
            }
            foreach (XmlNode node in rootNode.ChildNodes)
            {
                // The search order is the same as the name-based overload. Because missing
                // attributes read as "", an empty childAttributeValue matches the first node that
                // lacks the attribute.
                if (GetXmlAttribute(node, childAttributeName) == childAttributeValue)
                {
                    return node;
                }
                if ((node.ChildNodes != null) && (node.ChildNodes.Count > 0))
                {
                    XmlNode found = GetChildNode(node, childAttributeName, childAttributeValue);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }

            return null;
        }

        public static void SetPositionAttributes(XmlDocument document, XmlNode node, RXVector3 Pos)
        {
            XmlAttribute attr = document.CreateAttribute("X");
            // These are written with mNumberFormat so Read3DPosition can parse them back.
            attr.Value = Pos.X.ToString(mNumberFormat);
            node.Attributes.Append(attr);

            XmlAttribute attr2 = document.CreateAttribute("Y");
            attr2.Value = Pos.Y.ToString(mNumberFormat);
            node.Attributes.Append(attr2);

            XmlAttribute attr3 = document.CreateAttribute("Z");
            attr3.Value = Pos.Z.ToString(mNumberFormat);
            node.Attributes.Append(attr3);
        }

        public static void SetColorAttributes(XmlDocument document, XmlNode node, Color color)
        {
            XmlAttribute attr = document.CreateAttribute("R");
            // Alpha is not written. ReadColor and ReadRXColor read these three components back.
            attr.Value = color.R.ToString(mNumberFormat);
            node.Attributes.Append(attr);

            XmlAttribute attr2 = document.CreateAttribute("G");
            attr2.Value = color.G.ToString(mNumberFormat);
            node.Attributes.Append(attr2);

            XmlAttribute attr3 = document.CreateAttribute("B");
            attr3.Value = color.B.ToString(mNumberFormat);
            node.Attributes.Append(attr3);
        }

        public static void SetRotationAttributes(XmlDocument document, XmlNode node, RXVector3 Rot)
        {
            XmlAttribute attr = document.CreateAttribute("Yaw");
            // Components are written as stored, but ReadRotation multiplies by GtR. Values must
            // therefore be degrees to round-trip: writing X=90 reads back as about 1.5708.
            attr.Value = Rot.X.ToString(mNumberFormat);
            node.Attributes.Append(attr);

            XmlAttribute attr2 = document.CreateAttribute("Pitch");
            attr2.Value = Rot.Y.ToString(mNumberFormat);
            node.Attributes.Append(attr2);

            XmlAttribute attr3 = document.CreateAttribute("Roll");
            attr3.Value = Rot.Z.ToString(mNumberFormat);
            node.Attributes.Append(attr3);
        }

        public static RXVector3 Read3DPosition(XmlNode node)
        {
            RXVector3 pos = new RXVector3();
            // When an attribute is missing, the collection indexer returns null, and reading
            // .Value throws NullReferenceException. The same applies to every reader below.
            pos.X = float.Parse(node.Attributes["X"].Value, mNumberFormat);
            pos.Y = float.Parse(node.Attributes["Y"].Value, mNumberFormat);
            pos.Z = float.Parse(node.Attributes["Z"].Value, mNumberFormat);
            return pos;
        }

        public static RXVector2 Read2DPosition(XmlNode node)
        {
            RXVector2 pos = new RXVector2();
            pos.X = float.Parse(node.Attributes["X"].Value, mNumberFormat);
            pos.Y = float.Parse(node.Attributes["Y"].Value, mNumberFormat);            
            return pos;
        }

        public static RXVector3 ReadRotation(XmlNode node)
        {
            RXVector3 rot = new RXVector3();            
            rot.X = float.Parse(node.Attributes["Yaw"].Value, mNumberFormat);
            // Degrees become radians here, so a Yaw of 180 becomes about 3.14159.
            rot.X *= RXMath.GtR;
			rot.Y = float.Parse(node.Attributes["Pitch"].Value, mNumberFormat);
            rot.Y *= RXMath.GtR;
			rot.Z = float.Parse(node.Attributes["Roll"].Value, mNumberFormat);
            rot.Z *= RXMath.GtR;

            return rot;
        }

        public static RXVector2 ReadFocus(XmlNode node)
        {
            RXVector2 focus = new RXVector2();
            // Focus goes into X and Aperture into Y.
            focus.X = float.Parse(node.Attributes["Focus"].Value, mNumberFormat);
            focus.Y = float.Parse(node.Attributes["Aperture"].Value, mNumberFormat);

            return focus;
        }

        public static float ReadBrightness(XmlNode node)
        {            
            return float.Parse(node.Attributes["Brightness"].Value, mNumberFormat);            
        }

        public static Color ReadColor(XmlNode node)
        {
            // The three-argument FromArgb sets alpha to 255 and throws ArgumentException for any
            // component outside 0 to 255.
            Color col = Color.FromArgb(   
                int.Parse(node.Attributes["R"].Value, mNumberFormat),
                int.Parse(node.Attributes["G"].Value, mNumberFormat),
                int.Parse(node.Attributes["B"].Value, mNumberFormat));

            return col;
        }

        public static RXColor ReadRXColor(XmlNode node)
        {
            // byte.Parse throws OverflowException for values outside 0 to 255.
            RXColor col = new RXColor(
                byte.Parse(node.Attributes["R"].Value, mNumberFormat),
                byte.Parse(node.Attributes["G"].Value, mNumberFormat),
                byte.Parse(node.Attributes["B"].Value, mNumberFormat));           

            return col;
        }

        public static float ReadFloat(XmlNode node, string param)
        {
            return float.Parse(node.Attributes[param].Value, mNumberFormat);            
        }

        public static int ReadInt(XmlNode node, string param)
        {
            return int.Parse(node.Attributes[param].Value, mNumberFormat);
        }        

        public static bool ReadBool(XmlNode node, string param)
        {
            // bool.Parse accepts only "True" or "False", in any letter case, and needs no number
            // format.
            return bool.Parse(node.Attributes[param].Value);
        }
    }
}
