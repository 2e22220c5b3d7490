/*
 * Checks Packet, the keyed value store, and the text helpers beside it. The tests cover how
 * getters convert stored values and answer for missing keys, and how Import copies one packet into
 * another. They also cover how TextIn and MarkupIn parse input and reject what they cannot read,
 * and how the XML escape, layout and drawing converters round-trip. Each test works on its own
 * fresh objects.
 */
using System;
using System.Drawing;
using Library;
using Xunit;

namespace Suite.Tests
{
    public class PacketTests
    {
        [Fact]
        public void GettersAreLenientAndMissingKeysReadEmpty()
        {
            // Keys match without regard to case and getters convert what was stored, so "45" reads
            // as 45 and 250000 reads as "250000". Unset or out-of-range array entries read as
            // zero, and SizeArray is the highest set index plus one, so setting index 3 gives 4.
            Packet p = new Packet();
            p["Age"] = "45";
            p["Face"] = 250000;
            p["DBA", 3] = "1000.50";

            Assert.Equal(45, p.GetInt32("age"));
            Assert.Equal("250000", p.GetString("Face"));
            Assert.Equal(1000.50m, p.GetDecimal("DBA", 3));
            Assert.Equal(0m, p.GetDecimal("DBA", 2));
            Assert.Equal(0, p.GetInt32("DBA", 40));
            Assert.Equal(4, p.SizeArray("DBA"));
            Assert.Equal("", p.GetString("Missing"));
            Assert.False(p.GetBoolean("Missing"));
            Assert.Equal(DateTime.MinValue, p.GetDateTime("Missing"));
            Assert.Empty(p.GetFile("Missing"));
            Assert.NotNull(p.GetPacket("Missing"));
            Assert.False(p.TestValue("Missing"));

            p.DropArray("DBA");
            Assert.False(p.TestArray("DBA"));
        }

        [Fact]
        public void ImportCopiesDeepAndKeepsExistingOnlyWhenAsked()
        {
            Packet source = new Packet();
            source["Name"] = "Client";
            source["AIR", 0] = new Packet();
            source.GetPacket("AIR", 0)["Amount"] = 10;

            // Import with false keeps the target's existing values; the default form overwrites
            // them with the source's.
            Packet keep = new Packet();
            keep["Name"] = "Agent";
            keep.Import(source, false);
            Assert.Equal("Agent", keep.GetString("Name"));

            Packet take = new Packet();
            take["Name"] = "Agent";
            take.Import(source);
            Assert.Equal("Client", take.GetString("Name"));

            // The copy is deep: changing the source's nested packet or adding an array entry after
            // Import leaves the target at Amount 10 and one element.
            source.GetPacket("AIR", 0)["Amount"] = 99;
            source["AIR", 1] = new Packet();
            Assert.Equal(10, take.GetPacket("AIR", 0).GetInt32("Amount"));
            Assert.Equal(1, take.SizeArray("AIR"));
        }

        [Fact]
        public void TextAndMarkupRejectWhatTheyCannotRead()
        {
            Packet p = new Packet();
            // Each line is split at "=" with both sides trimmed, blank lines are skipped, and both
            // CR LF and LF end a line; a line with no "=" throws.
            p.TextIn("Agent = Jane Doe\r\n\r\nState=TX\n");
            Assert.Equal("Jane Doe", p.GetString("Agent"));
            Assert.Equal("TX", p.GetString("State"));
            Assert.Throws<Exception>(() => p.TextIn("no separator here"));

            // The root element must carry the given name, compared without regard to case; any
            // other root throws.
            Assert.Throws<Exception>(() => p.MarkupIn("<Other><A Data=\"1\" /></Other>", "Packet"));
            // ListValue afterwards gives the names sorted, not in the order they were set.
            p.MarkupIn("<Packet><Blob>QUJD</Blob><A Data=\"x\" /></Packet>", "packet");
            Assert.Equal("ABC", System.Text.Encoding.ASCII.GetString(p.GetFile("Blob")));
            // Read over what the packet held: the markup's names join the others.
            Assert.Equal(new[] { "A", "Agent", "Blob", "State" }, p.ListValue());

            // Values that are the markup's own signs are read back as values.
            Packet signs = new Packet();
            signs["Slash"] = "/";
            signs["Equal"] = "=";
            signs["Close"] = ">";
            Packet back = new Packet();
            back.MarkupIn("<Packet>" + signs.MarkupOut(false) + "</Packet>", "Packet");
            Assert.Equal(new[] { "/", "=", ">" }, new[] { back.GetString("Slash"), back.GetString("Equal"), back.GetString("Close") });
        }

        [Fact]
        public void EscapeAndLayoutHelpersRoundTrip()
        {
            string text = "a<b>&\"c\"'d'\r\n\te";
            // The round trip covers the five markup characters plus CR, LF and tab. In also
            // decodes &amp; and numeric references such as &#65;, and leaves an unknown entity
            // like &x; as written.
            Assert.Equal(text, MyXMLEscape.In(MyXMLEscape.Out(text)));
            Assert.Equal("AT&T &x; A", MyXMLEscape.In("AT&amp;T &x; &#65;"));

            string xml = "<Data>\r\n\t<Gate Data=\"SSL\" />\r\n\t<Parameter>\r\n\t</Parameter>\r\n</Data>\r\n";
            // Collapse drops the line breaks and tabs between tags. Expand puts each element on
            // its own line, indented one tab per level with CR LF endings, and keeps text content
            // inside its tags.
            Assert.Equal("<Data><Gate Data=\"SSL\" /><Parameter></Parameter></Data>", MyXMLText.Collapse(xml));
            Assert.Equal("<Data>\r\n\t<Gate Data=\"SSL\" />\r\n\t<Parameter>x</Parameter>\r\n</Data>\r\n",
                MyXMLText.Expand("<Data><Gate Data=\"SSL\" /><Parameter>x</Parameter></Data>"));
        }

        [Fact]
        public void DrawingTextRoundTripsAndBadTextGivesEmpty()
        {
            Rectangle r = new Rectangle(10, -20, 300, 400);
            // Negative coordinates survive the trip. Colors are compared by ToArgb because Color
            // equality also weighs how a color was made, not only its channels. The alpha of 128
            // is kept, a known color name is read, and a size text with three parts gives an empty
            // Size.
            Assert.Equal(r, MyDrawing.ToRectangle(MyDrawing.ToString(r)));
            Color c = Color.FromArgb(128, 1, 2, 3);
            Assert.Equal(c.ToArgb(), MyDrawing.ToColor(MyDrawing.ToString(c)).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), MyDrawing.ToColor("Red").ToArgb());
            Assert.Equal(new Size(), MyDrawing.ToSize("1,2,3"));
        }
    }
}
