/*
 * Shows the Library's message box (FormMessageBox) over a form, scaled by the caller's grow rate
 * and with its button texts taken from the caller's language document.
 */
using System.Windows.Forms;
using System.Xml;

namespace Library
{
    public class MyMessageBox
    {
        public static DialogResult Show(Form owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, float grow_rate, XmlElement lang)
        {
            using (FormMessageBox f = new FormMessageBox(text, caption, buttons, icon, grow_rate, lang))
            {
                return f.ShowDialog(owner);
            }
        }

        /// <summary>
        /// The same box over a WPF window (the form active then stands for it); the WPF and
        /// WinForms button, image and result values are the same numbers.
        /// </summary>
        public static System.Windows.MessageBoxResult Show(System.Windows.Window owner, string text, string caption, System.Windows.MessageBoxButton buttons, System.Windows.MessageBoxImage icon, float fontscale, XmlElement lang)
        {
            return (System.Windows.MessageBoxResult)Show(UIThunk.WindowToForm(owner), text, caption, (MessageBoxButtons)buttons, (MessageBoxIcon)icon, fontscale, lang);
        }
    }
}
