// Build tool: packs a folder of plain files into a .NETRes archive with the project's own ResFile.
// Usage: ResPack <archive.NETRes> <folder>. Entries are stored under their bare file names.
using System;
using System.IO;

namespace ResPack {
	static class ResPack {
		static int Main(string[] args) {
			string archive = Path.GetFullPath(args[0]);
			string[] names = Directory.GetFiles(args[1]);
			for (int i = 0; i < names.Length; i++)
				names[i] = Path.GetFileName(names[i]);
			Array.Sort(names, StringComparer.Ordinal);
			Environment.CurrentDirectory = args[1];
			Library.ResFile res = new Library.ResFile();
			res.Make(archive);
			res.Insert(archive, names, Library.ResCompress.Auto);
			return 0;
		}
	}
}
