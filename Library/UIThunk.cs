/*
 * Converts between WinForms and WPF types; images pass through an in-memory BMP copy in both
 * directions.
 */
namespace Library {
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media.Imaging;

public class UIThunk	{

public static Window FormToWindow(Form f)	{

Window w = null;

return w;
}




public static Form WindowToForm(Window w)	{

Form f = null;

// Any non-null window yields the active form; w is otherwise not used.
if (w != (object)null)
	f = Form.ActiveForm;

return f;
}




public static BitmapImage BitmapToImage(Bitmap b)	{

MemoryStream m = new MemoryStream();
BitmapImage i = new BitmapImage();

b.Save(m, System.Drawing.Imaging.ImageFormat.Bmp);
i.BeginInit();
// A fresh stream holds a copy of the BMP bytes, which EndInit decodes.
i.StreamSource = new MemoryStream(m.ToArray());
i.EndInit();

return i;
}




public static Bitmap ImageToBitmap(BitmapImage i)	{

MemoryStream m = new MemoryStream();
System.Windows.Media.Imaging.BmpBitmapEncoder e;

e = new System.Windows.Media.Imaging.BmpBitmapEncoder();
e.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(i));
e.Save(m);

return new Bitmap(m);
}




}
}
