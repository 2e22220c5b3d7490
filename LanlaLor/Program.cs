using System;
using System.Windows.Forms;

namespace LanlaLor {
    static class Program {
        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The form is created before the handler is attached so the handler can be bound to
            // this instance.
            FormMain me = new FormMain();

            // Add the event handler for handling thread exceptions to the event. 
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(me.UnhandledThreadException);

            Application.Run(me);
        }
    }
}
