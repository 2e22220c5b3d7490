using System;
using System.Drawing.Printing;

namespace Library
{
// Printer status for Canvas.Status: StatusError is true when the named printer cannot be used
// (unknown to the print system or not valid).
public class Printer
	{
	public static bool StatusError(string name)
		{
		try
			{
			PrinterSettings settings = new PrinterSettings();
			settings.PrinterName = name;
			return !settings.IsValid;
			}
		catch
			{
			return true;
			}
		}
	}
}
