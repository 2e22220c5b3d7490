/*
 * Holds one save conflict of a TableBasic record: the table, the record's GUID and the CRCs of the
 * data as this side read it and as the row now holds it (the base Crash data), nothing more.
 * MarkupIn reads what MarkupOut writes.
 */
namespace Library
{
	using System;
	using System.Xml;

	public class CrashBasic : Crash
	{
		public CrashBasic()
		{
		}

		public CrashBasic(string table_name, object key_data, long this_crc, long that_crc)
			: base(table_name, key_data, this_crc, that_crc)
		{
		}

		public override string MarkupOut()
		{
			return @"<" + Crash.MarkupRoot + @">" + "\r\n" + BaseMarkup() + @"</" + Crash.MarkupRoot + @">" + "\r\n";
		}

		/// <summary>
		/// A Resolve of 1 keeps the other side, 0 this side; an unknown element is an error.
		/// </summary>
		public override void MarkupIn(string t)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(t);
			XmlElement root = doc.DocumentElement;
			if (string.Compare(root.Name, Crash.MarkupRoot, true) != 0)
				throw new Exception(@"Library.CrashBasic - Markup error {Invalid root """ + root.Name + @""" (expected """ + Crash.MarkupRoot + @""")}");
			foreach (XmlNode n in root.ChildNodes)
			{
				XmlElement e = n as XmlElement;
				if (e == null) continue;
				switch (e.Name)
				{
					case @"Table": table_name = e.GetAttribute(@"Name"); break;
					case @"Key": key_data = e.HasAttribute(@"Data") ? e.GetAttribute(@"Data") : null; break;
					case @"ThisCRC": this_crc = MyConvert.ToInt64(e.GetAttribute(@"Data")); break;
					case @"ThatCRC": that_crc = MyConvert.ToInt64(e.GetAttribute(@"Data")); break;
					case @"Resolve":
						mode_resolve = (MyConvert.ToInt32(e.GetAttribute(@"Data")) == 1) ? CrashModeResolve.KeepOther : CrashModeResolve.KeepMy;
						break;
					default:
						throw new Exception(@"Library.CrashBasic - Markup error {Unknown element """ + e.Name + @"""}");
				}
			}
		}
	}
}
