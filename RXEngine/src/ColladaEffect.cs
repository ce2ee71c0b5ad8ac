/*
 * Reads shading properties from XML nodes and keeps them. ColladaEffectProp fills an optional
 * colour, texture string and float from child elements of one node. ColladaEffect holds an ID,
 * nine such properties and a string-to-string dictionary. The namespace manager passed in must
 * define the colladans prefix, or the XPath queries throw.
 */
using System;
using System.Collections.Generic;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.Direct3DX;
using System.Drawing;
using System.Xml;
using System.Globalization;

namespace RXEngine
{
    public class ColladaEffectProp
    {
        public float thefloat;
        public Color color;
        public string texture;

        public ColladaEffectProp()
        {

        }

        /// <summary>
        /// Parses at construction. Fields whose child elements are absent keep their default
        /// values.
        /// </summary>
        public ColladaEffectProp(XmlNode xmlNode, XmlNamespaceManager nsmgr)
        {
            SetValues(xmlNode, nsmgr);
        }

        /// <summary>
        /// Each of the three lookups is independent, so a missing element leaves its field
        /// untouched. Calling this again on the same object therefore merges the new values into
        /// the old ones.
        /// </summary>
        public void SetValues(XmlNode xmlNode, XmlNamespaceManager nsmgr)
        {
            // Colour text must have four space-separated numbers from 0 to 1; fewer throws. Each
            // value is scaled to a byte from 0 to 255.
            XmlNode colorNode;
            colorNode = xmlNode.SelectSingleNode("colladans:color", nsmgr);
            if (colorNode != null)
            {
                string[] rgba = colorNode.InnerText.Split(' ');
                // The en-US culture makes '.' the decimal separator whatever the machine culture
                // is. Example: '1 0.5 0 1' gives r 255, g 127 (127.5 truncated by the cast), b 0
                // and a 255.
                byte r = (byte)(float.Parse(rgba[0], new CultureInfo("en-US")) * 255);
                byte g = (byte)(float.Parse(rgba[1], new CultureInfo("en-US")) * 255);
                byte b = (byte)(float.Parse(rgba[2], new CultureInfo("en-US")) * 255);
                byte a = (byte)(float.Parse(rgba[3], new CultureInfo("en-US")) * 255);
                // FromArgb takes alpha first.
                color = System.Drawing.Color.FromArgb(a, r, g, b);
            }

            XmlNode textureNode;
            textureNode = xmlNode.SelectSingleNode("colladans:texture", nsmgr);
            if (textureNode != null)
            {
                texture = textureNode.Attributes["texture"].Value;
            }

            XmlNode floatNode = xmlNode.SelectSingleNode("colladans:float", nsmgr);
            if (floatNode != null)
            {
                thefloat = float.Parse(floatNode.InnerText, new CultureInfo("en-US"));
            }
        }
    }

    public class ColladaEffect : HaveID
    {
        public ColladaEffectProp emission;
        public ColladaEffectProp ambiant;
        public ColladaEffectProp diffuse;
        public ColladaEffectProp specular;
        public ColladaEffectProp shininess;
        public ColladaEffectProp reflectivity;
        public ColladaEffectProp reflective;
        public ColladaEffectProp transparent;
        public ColladaEffectProp transparency;

        /// <summary>
        /// This field is not created here, so it stays null until a caller assigns it.
        /// </summary>
        public Dictionary<string, string> sampler;
    }
}
