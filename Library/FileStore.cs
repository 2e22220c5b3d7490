using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Library
{
    /// <summary>
    /// A stored case file: a list of tagged packets, kept as Packet markup in
    /// path + name + Extension (root Store, each packet under Packet(i) with its tag under Tag(i)).
    /// </summary>
    public class FileStore
    {
        public const string Extension = ".NETStore";

        /// <summary>
        /// The name without the characters a file name cannot hold.
        /// </summary>
        public static string Filter(string name)
        {
            StringBuilder result = new StringBuilder();
            foreach (char c in name)
            {
                if (c >= ' ' && "\\/:*?\"<>|".IndexOf(c) < 0)
                    result.Append(c);
            }
            return result.ToString();
        }

        public static ArrayList Load(string path, string name)
        {
            Packet store = new Packet();
            store.MarkupIn(File.ReadAllText(path + name + Extension, Encoding.UTF8), "Store");
            ArrayList list = new ArrayList();
            for (int i = 0, n = store.SizeArray("Packet"); i < n; i++)
            {
                Packet p = (Packet)store["Packet", i];
                p.Tag = store["Tag", i];
                list.Add(p);
            }
            return list;
        }

        public static void Save(string path, string name, ArrayList packets)
        {
            Packet store = new Packet();
            for (int i = 0; i < packets.Count; i++)
            {
                Packet p = (Packet)packets[i];
                store["Packet", i] = p;
                store["Tag", i] = (p.Tag is string) ? (string)p.Tag : String.Empty;
            }
            File.WriteAllText(path + name + Extension,
                "<Store>\r\n" + store.MarkupOut(false) + "</Store>\r\n", Encoding.UTF8);
        }
    }
}
