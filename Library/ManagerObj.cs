/*
 * One caller's access to the web service: ManagerSoap with the machine's and the user's proxy
 * settings, a small window that shows Status while a call runs, and a retry question when a call
 * fails. Service returns the reply text as the service gave it; the caller reads any Error in it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Library
{
  public class ManagerObj
  {
    public Form       Parent;      // 親フォーム
    public XmlElement LangElement; // 言語要素
    public string     Url;         // サービス URL
    public int        Timeout;     // タイムアウト (ミリ秒)
    public string     Status;      // 接続中に表示する文字列

    private ProxySetup proxy_setup;

    public ManagerObj( ProxySetup proxy_setup )
    {
      this.proxy_setup = proxy_setup;

      Parent      = null;
      LangElement = null;
      Url         = string.Empty;
      Timeout     = 60000;
      Status      = string.Empty;
    }

    /// <summary>
    /// Posts Data and Key until a reply comes or the user declines to retry; then the last error is
    /// thrown.
    /// </summary>
    public string Service( string Data, string Key )
    {
      ManagerSoap soap = new ManagerSoap();
      soap.Url     = Url;
      soap.Timeout = Timeout;

      ProxyParamMachine machine = new ProxyParamMachine();
      machine.Read();
      machine.Setup( soap );
      proxy_setup.ParamUser.Setup( soap );

      Form status = ShowStatus();

      try
      {
        while ( true )
        {
          try
          {
            return soap.Service( Data, Key );
          }
          catch ( Exception e )
          {
            string text = "Cannot access web services.\r\n\r\n" + e.Message + "\r\n\r\nRetry?";

            if ( MessageBox.Show( Parent, text, "Unexpected Problem", MessageBoxButtons.RetryCancel, MessageBoxIcon.Warning ) != DialogResult.Retry )
            {
              throw;
            }
          }
        }
      }
      finally
      {
        if ( status != null )
        {
          status.Close();
        }
      }
    }

    // A borderless window over Parent with the status text; none when there is no text.
    private Form ShowStatus()
    {
      if ( Status == null || Status.Length == 0 )
      {
        return null;
      }

      Form form = new Form();
      form.FormBorderStyle = FormBorderStyle.FixedSingle;
      form.ControlBox      = false;
      form.ShowInTaskbar   = false;
      form.StartPosition   = FormStartPosition.CenterScreen;
      form.ClientSize      = new Size( 264, 48 );
      form.Text            = "Connecting to the Web";

      Label label = new Label();
      label.Dock      = DockStyle.Fill;
      label.TextAlign = ContentAlignment.MiddleCenter;
      label.Text      = Status;
      form.Controls.Add( label );

      form.Show( Parent );
      Application.DoEvents();

      return form;
    }
  }
}
