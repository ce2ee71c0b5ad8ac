/*
 * Exercises RXXML's attribute helpers on small in-memory XML documents. Positions, rotations and
 * colours are written as attributes and read back, and single typed attributes are parsed. Bad
 * text raises the parser's own exceptions instead of defaults. Child lookup, by element name or by
 * attribute value, is checked across nested elements.
 */
using System;
using System.Drawing;
using System.Xml;
using RXEngine;
using Xunit;

namespace Tests.Engine
{
    public class XmlTests
    {
        [Fact]
        public void WritesAndReadsPositionsRotationsColoursAndTypedAttributes()
        {
            RXXML.Init();
            XmlDocument doc = new XmlDocument();
            XmlElement node = doc.CreateElement("Object");
            doc.AppendChild(node);

            RXXML.SetPositionAttributes(doc, node, new RXVector3(1.5f, -2.25f, 3));
            Assert.Equal("1.5", node.GetAttribute("X"));
            MathTests.Eq(1.5f, -2.25f, 3, RXXML.Read3DPosition(node));
            Assert.Equal(-2.25f, RXXML.Read2DPosition(node).Y);

            // Degrees are written, radians read back.
            RXXML.SetRotationAttributes(doc, node, new RXVector3(90, 180, -45));
            // Each angle comes back multiplied by π/180: 90 gives π/2, 180 gives π, and −45 gives
            // −π/4.
            MathTests.Eq((float)Math.PI / 2, (float)Math.PI, -(float)Math.PI / 4, RXXML.ReadRotation(node));

            RXXML.SetColorAttributes(doc, node, Color.FromArgb(10, 20, 30));
            Color color = RXXML.ReadColor(node);
            // FromArgb with three values sets alpha to 255, so ReadColor yields an opaque colour;
            // RXColor keeps its bytes in r, g, b, a order.
            Assert.Equal(new int[] { 255, 10, 20, 30 }, new int[] { color.A, color.R, color.G, color.B });
            RXColor rx = RXXML.ReadRXColor(node);
            Assert.Equal(new byte[] { 10, 20, 30, 255 }, new byte[] { rx.r, rx.g, rx.b, rx.a });

            node.SetAttribute("Focus", "2.5");
            node.SetAttribute("Aperture", "0.75");
            node.SetAttribute("Brightness", "1.25");
            node.SetAttribute("Count", "-7");
            node.SetAttribute("On", "TRUE");
            RXVector2 focus = RXXML.ReadFocus(node);
            Assert.Equal(new float[] { 2.5f, 0.75f }, new float[] { focus.X, focus.Y });
            Assert.Equal(1.25f, RXXML.ReadBrightness(node));
            Assert.Equal(0.75f, RXXML.ReadFloat(node, "Aperture"));
            Assert.Equal(-7, RXXML.ReadInt(node, "Count"));
            // Capital "TRUE" still reads as true.
            Assert.True(RXXML.ReadBool(node, "On"));
        }

        [Fact]
        public void BadTextThrows()
        {
            RXXML.Init();
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<P X='1.5' Y='abc' Z='3' R='300' G='0' B='0' On='1' Count='2.5'/>");
            XmlNode node = doc.DocumentElement;
            // Y='abc' fails the whole read instead of giving 0, unlike the engine's
            // space-separated helpers.
            Assert.Throws<FormatException>(() => RXXML.Read3DPosition(node));
            Assert.Throws<FormatException>(() => RXXML.ReadInt(node, "Count"));
            Assert.Throws<FormatException>(() => RXXML.ReadBool(node, "On"));
            // R='300' lies outside 0..255: building a Color from it throws ArgumentException,
            // while the byte conversion in ReadRXColor throws OverflowException.
            Assert.Throws<ArgumentException>(() => RXXML.ReadColor(node));
            Assert.Throws<OverflowException>(() => RXXML.ReadRXColor(node));
        }

        [Fact]
        public void ChildSearchGoesDepthFirstThroughTheWholeTree()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Level><Lights><Light Name='a'/></Lights><Objects><Group><Item Name='b'/></Group><Item Name='c'/></Objects></Level>");
            XmlNode root = doc.DocumentElement;

            // Depth first: the Item nested in Group is met before its later sibling named c, so
            // the first match is b.
            XmlNode item = RXXML.GetChildNode(root, "Item");
            Assert.Equal("b", RXXML.GetXmlAttribute(item, "Name"));
            Assert.Equal("c", RXXML.GetXmlAttribute(RXXML.GetChildNode(root, "Name", "c"), "Name"));
            Assert.Equal("Light", RXXML.GetChildNode(root, "Name", "a").Name);
            Assert.Null(RXXML.GetChildNode(root, "Missing"));
            Assert.Null(RXXML.GetChildNode(root, "Name", "z"));
            // A missing attribute reads as empty text, not null.
            Assert.Equal("", RXXML.GetXmlAttribute(item, "Missing"));
            Assert.Throws<ArgumentNullException>(() => RXXML.GetChildNode(null, "Item"));
        }
    }
}
