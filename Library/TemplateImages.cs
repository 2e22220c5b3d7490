using System;
using System.Collections;
using System.IO;

namespace Library
{
	// Images of a template pulled in by a ref ($#ref file|tag): each "Image..." comment of that
	// template names an image beside it; it is extracted to a temporary file (listed in temp_list
	// for the caller to delete) and its path substituted for the token "$Image..." in the target.
	public class TemplateImages
	{
		public static void Load(Template target, TemplateInfo info, ArrayList temp_list, string rpath)
		{
			Load(target, info, temp_list, rpath, null);
		}
		public static void Load(Template target, TemplateInfo info, ArrayList temp_list, string rpath, string tpl_path)
		{
			ResLoad res = new ResLoad();
			string[] names = info.Comments.ListValue();
			foreach (string name in names)
			{
				if (!name.StartsWith("Image")) continue;
				string locator = info.Comments.GetString(name);
				string source = tpl_path == null ? rpath + locator : rpath + tpl_path + "|" + locator;
				string temp = Path.GetTempFileName();
				temp_list.Add(temp);
				if (source.IndexOf('|') == -1) File.Copy(source, temp, true);
				else res.Extract(source, temp);
				target.SubToken("$" + name, CanvasEscape.Out(temp).Replace(@"\", @"\\"));
			}
		}
	}
}
