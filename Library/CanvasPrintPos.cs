namespace Library
{
// Where Canvas places a page on the paper when printing (see Canvas.PagePrint).
public enum CanvasPrintPos
	{
	UpperLeft,
	UpperCenter,
	UpperRight,
	CenterLeft,
	CenterCenter,
	CenterRight,
	LowerLeft,
	LowerCenter,
	LowerRight
	}
}
