namespace Library
{
	// Progress of Template.ToCanvas in whole percent (0 to 100)
	public delegate void TemplateProgress(int percent);
}
