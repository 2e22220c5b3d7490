/*
 * The user's proxy settings for the web service, read once when made: hands out service managers
 * that use them (GetManager) and shows the dialog that edits them (FormUser). The caller writes
 * ParamUser back when the dialog returns OK.
 */
using System.Windows.Forms;
using System.Xml;

namespace Library
{
  public class ProxySetup
  {
    public ProxyParamUser ParamUser; // ユーザーのプロキシ設定

    public ProxySetup()
    {
      ParamUser = new ProxyParamUser();
      ParamUser.Read();
    }

    public ManagerObj GetManager()
    {
      return new ManagerObj( this );
    }

    /// <summary>
    /// Shows FormSetupUser over owner, scaled by grow_rate, with its texts from lang (the element
    /// that holds a FormSetupUser entry, or null). ParamUser takes the edited values only on OK.
    /// </summary>
    public DialogResult FormUser( Form owner, float grow_rate, XmlElement lang )
    {
      FormSetupUser window = new FormSetupUser( grow_rate, ParamUser );

      if ( lang != null )
      {
        LangManager.PullControl( lang, window );
      }

      return window.ShowDialog( owner );
    }
  }
}
