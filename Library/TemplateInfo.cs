using System;

namespace Library
{
	// What Template.FileRead finds in the RTF info group and page setup
	public class TemplateInfo
	{
		public Packet Comments;
		public int PageXSize;
		public int PageYSize;
		public string Title;
		public string Author;
		public string Company;
		public int Revision;
		public int NumPages;
		public int NumWords;
		public int NumChars;
		public TemplateInfo()
		{
			Comments = new Packet();
			// US letter in twips, as Template.Reset
			PageXSize = 12240;
			PageYSize = 15840;
			Title = string.Empty;
			Author = string.Empty;
			Company = string.Empty;
		}
	}
}
