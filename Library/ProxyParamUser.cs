/*
 * Holds proxy host, port, credential and domain settings, loads and saves them under a "Proxy"
 * subkey reached through WorkReg.KeyRoot, and applies them to a ManagerSoap client. The settings
 * nest by flag, and Read and Write touch each level only when the flag above it is true. Setup
 * uses only the fields, so Read or direct assignment must come first.
 */
using System.Security.Cryptography;

namespace Library
{
  public class ProxyParamUser
  {
    public bool   UseProxy;  // プロキシ機能を有効
    public string ProxyHost; // プロキシホスト名
    public int    ProxyPort; // プロキシポート番号

    public bool   UseCredential; // 認証情報を使用
    public string CredUser;      // ユーザー名
    public string CredPass;      // パスワード

    public bool   UseDomain;     // ドメイン指定
    public string DomainName;    // ドメイン名
    
    public ProxyParamUser()
    {
      Reset(); // 全てリセット
    }
    
    public void Reset()
    {
      UseProxy      = false;
      ProxyHost     = string.Empty;
      ProxyPort     = 0;
      
      UseCredential = false;
      CredUser      = string.Empty;
      CredPass      = string.Empty;

      UseDomain     = false;
      DomainName    = string.Empty;
    }
    
    public void Read()
    {
      Reset();
      
      WorkRegKey work = new WorkRegKey( WorkRegType.User, WorkRegMode.ReadOnly );
      
      if (WorkReg.KeyRoot( work ))
      {
        if ( work.StepIn( @"Proxy" ) ) // カレントキー下降
        {
          UseProxy = MyConvert.ToBoolean( work.Key.GetValue(@"UseProxy") );
          
          if ( UseProxy )
          {
            ProxyHost = MyConvert.ToString( work.Key.GetValue( @"ProxyHost" ) );
            // Port text such as "8080" gives 8080; a null or unreadable value leaves 0.
            ProxyPort = MyConvert.ToInt32(  work.Key.GetValue( @"ProxyPort" ) );
            
            UseCredential = MyConvert.ToBoolean( work.Key.GetValue( @"UseCredential" ) );
            
            if ( UseCredential )
            {
              CredUser = MyConvert.ToString( work.Key.GetValue( @"CredUser" ) );
              // The password is stored encrypted for this user; plain text from an older save is
              // read as it is.
              object pass = work.Key.GetValue( @"CredPass" );
              // The bytes are decrypted with DPAPI under the current Windows user. A value
              // protected by another account makes Unprotect throw a CryptographicException, which
              // propagates out of Read.
              CredPass = pass is byte[] ? System.Text.Encoding.UTF8.GetString( ProtectedData.Unprotect( (byte[]) pass, null, DataProtectionScope.CurrentUser ) ) : MyConvert.ToString( pass );
              
              UseDomain = MyConvert.ToBoolean( work.Key.GetValue( @"UseDomain" ) );
              
              if ( UseDomain )
              {
                DomainName = MyConvert.ToString( work.Key.GetValue( @"DomainName" ) );
              }
            }
          }
        }
        
        work.Close();
      }
    }

    public void Write()
    {
      WorkRegKey work = new WorkRegKey( WorkRegType.User, WorkRegMode.WriteCreate );
      
      if (WorkReg.KeyRoot( work ))
      {
        if ( work.StepIn( @"Proxy" ) ) // カレントキー下降
        {
          RegKeyUtil.ValueClear( work.Key );
          
          // Only the enabled levels are written. Read then skips the disabled levels because of
          // their flags, and Reset's defaults stand for those fields.
          work.Key.SetValue( @"UseProxy", UseProxy );
          
          if (UseProxy)
          {
            work.Key.SetValue( @"ProxyHost", ProxyHost );
            work.Key.SetValue( @"ProxyPort", ProxyPort );
            
            work.Key.SetValue( @"UseCredential", UseCredential );
            
            if (UseCredential)
            {
              work.Key.SetValue( @"CredUser", CredUser );
              // The entropy is null and the scope is CurrentUser here, and Read passes the same
              // two arguments to decrypt. CredPass must not be null, because Encoding.GetBytes
              // throws on a null string.
              work.Key.SetValue( @"CredPass", ProtectedData.Protect( System.Text.Encoding.UTF8.GetBytes( CredPass ), null, DataProtectionScope.CurrentUser ) );
              
              work.Key.SetValue( @"UseDomain", UseDomain );

              if (UseDomain)
              {
                work.Key.SetValue( @"DomainName", DomainName );
              }
            }
          }
        }
        
        work.Close();
      }
    }
    
    public void Setup( ManagerSoap Soap )
    {
      // With UseProxy false, Soap.Proxy is left as it was, not cleared, so a proxy set earlier on
      // the same client stays in place.
      if ( UseProxy )
      {
        System.Net.IWebProxy proxy = new System.Net.WebProxy( ProxyHost, ProxyPort );
        
        if ( UseCredential )
        {
          
          System.Net.ICredentials credential = null;
          
          if ( UseDomain )
          {
            // The three-argument form adds DomainName as the credential's domain, matching Read,
            // which loads DomainName only when UseDomain is set.
            credential = new System.Net.NetworkCredential( CredUser, CredPass, DomainName );
          }
          else
          {
            credential = new System.Net.NetworkCredential( CredUser, CredPass );
          }

          proxy.Credentials = credential;
        }
        
        Soap.Proxy = proxy;
      }
    }
  }
}
