/*
 * Checks the resource archives and the Packet markup used at launch. Members are named as archive
 * path, '|' and member name, and an archive stored inside another is reached by chaining more '|'
 * parts. One test reads the launch settings out of the packed program archive, another writes and
 * re-reads a Packet of mixed value types through its markup, and the last builds archives,
 * replaces a member and round-trips data through compression.
 */
using System;
using System.IO;
using Library;
using Xunit;

namespace Suite.Tests
{
    public class LauncherTests
    {
        [Fact]
        public void LaunchInitIsReadFromThePackedArchive()
        {
            string archive = ProgramFolder.Path + "LanlaLor.NETRes";
            ResLoad res = new ResLoad();
            InitFile init = new InitFile();
            init.FileText(res.LoadString(archive + "|Launch.Init"));

            // TokenAssert is used for the two form entries, while the service entries are read by
            // name directly.
            Assert.Equal("LibProdWindow", init.GetString(init.TokenAssert("FormType")));
            Assert.Equal("ULWindow", init.GetString(init.TokenAssert("FormName")));
            Assert.StartsWith("http://127.0.0.1:", init.GetString("ServiceURL"));
            Assert.Equal(30000, init.GetInt32("ServiceTimeout"));
            Assert.True(res.Exists(archive + "|Splash.bmp"));
            // Exists reports an absent member as false rather than throwing.
            Assert.False(res.Exists(archive + "|Missing.bmp"));
        }

        [Fact]
        public void InfoPacketSurvivesTheMarkupTheLauncherWraps()
        {
            Packet info = new Packet();
            // Ampersand, quotes, angle brackets and a line break must all survive being written
            // into markup and read back.
            info["NameCompany"] = "Smith & \"Sons\" <Life>\r\nline two";
            info["ServiceTimeout"] = 30000;
            // A text that looks like a number must come back as a string.
            info["UpdateBuild"] = "12.5";
            info["About"] = new byte[] { 0, 1, 254, 255 };
            info["Issued"] = new DateTime(2024, 2, 29, 13, 45, 10, 250);
            info["Rate"] = 0.0425m;
            // A null value is still recorded as present, and setting only indexes 2 and 0 gives an
            // array of size 3 whose index 1 reads null.
            info["Nothing"] = null;
            info["Profiles", 2] = "UL_2";
            info["Profiles", 0] = "UL_0";
            Packet inner = new Packet();
            inner["Limit"] = 65;
            inner["AIR", 1] = new Packet();
            info["Product"] = inner;

            Packet read = new Packet();
            // MarkupOut gives the packet's inner elements only, so a root element is wrapped
            // around them before reading.
            read.MarkupIn("<Packet>" + info.MarkupOut(false) + "</Packet>", "Packet");

            Assert.Equal(info.GetString("NameCompany"), read.GetString("NameCompany"));
            Assert.Equal(30000, read["ServiceTimeout"]);
            Assert.Equal("12.5", read["UpdateBuild"]);
            Assert.Equal(new byte[] { 0, 1, 254, 255 }, read.GetFile("About"));
            Assert.Equal(info.GetDateTime("Issued"), read.GetDateTime("Issued"));
            Assert.Equal(0.0425m, read.GetDecimal("Rate"));
            Assert.True(read.TestValue("Nothing"));
            Assert.Null(read["Nothing"]);
            Assert.Equal(3, read.SizeArray("Profiles"));
            Assert.Equal("UL_2", read["Profiles", 2]);
            Assert.Null(read["Profiles", 1]);
            Assert.Equal(65, read.GetPacket("Product").GetInt32("Limit"));
            Assert.IsType<Packet>(read.GetPacket("Product")["AIR", 1]);

            Packet compact = new Packet();
            compact.MarkupIn("<Packet>" + info.MarkupOut(true) + "</Packet>", "Packet");
            // The compact form must read back to the same list of values as the full form.
            Assert.Equal(read.ListValue(), compact.ListValue());
        }

        [Fact]
        public void ArchiveRoundTripStoresReplacesAndNests()
        {
            string dir = ProgramFolder.TempDir();
            string text = new string('x', 5000) + "end";
            File.WriteAllText(Path.Combine(dir, "A.Init"), text);
            File.WriteAllBytes(Path.Combine(dir, "B.bin"), new byte[] { 1, 2, 3 });
            string inner = Path.Combine(dir, "Inner.NETRes");
            string outer = Path.Combine(dir, "Outer.NETRes");

            // Insert is given bare file names, which are found relative to the current directory.
            Environment.CurrentDirectory = dir;
            ResFile res = new ResFile();
            res.Make(inner);
            res.Insert(inner, new string[] { "A.Init", "B.bin" }, ResCompress.Auto);
            res.Make(outer);
            // The outer archive stores the inner one uncompressed, and its members are still
            // reached through the chained path.
            res.Insert(outer, new string[] { "Inner.NETRes" }, ResCompress.None);

            ResLoad load = new ResLoad();
            Assert.Equal(text, load.LoadString(inner + "|A.Init"));
            Assert.Equal(text, load.LoadString(outer + "|Inner.NETRes|A.Init"));
            Assert.Equal(new byte[] { 1, 2, 3 }, load.LoadByte(outer + "|Inner.NETRes|B.bin"));

            File.WriteAllBytes(Path.Combine(dir, "B.bin"), new byte[] { 9 });
            // Inserting an existing name replaces that member and leaves the others intact, as the
            // next two reads check.
            res.Insert(inner, new string[] { "B.bin" }, ResCompress.Auto);
            Assert.Equal(new byte[] { 9 }, load.LoadByte(inner + "|B.bin"));
            Assert.Equal(text, load.LoadString(inner + "|A.Init"));
            // Loading a member the archive does not hold throws.
            Assert.Throws<Exception>(() => load.LoadByte(inner + "|C.bin"));

            // This text compresses to codes whose end code follows a widening of the code size.
            byte[] words = new byte[18935];
            long x = 1;
            for (int i = 0; i < words.Length; i++)
            {
                // A linear congruential step with a fixed seed, so every run produces the same
                // bytes; x stays below 2^31, so the product fits in a long, and bits 16 and 17
                // pick one of four letters.
                x = (x * 1103515245 + 12345) & 0x7fffffff;
                words[i] = (byte)"abcd"[(int)((x >> 16) & 3)];
            }
            File.WriteAllBytes(Path.Combine(dir, "W.bin"), words);
            res.Insert(inner, new string[] { "W.bin" }, ResCompress.Auto);
            // The decompressed bytes must equal the input exactly.
            Assert.Equal(words, load.LoadByte(inner + "|W.bin"));
        }
    }
}
