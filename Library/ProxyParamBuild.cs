/*
 * Holds the UsePopup option and loads or saves it as a value under a "Proxy" subkey reached
 * through WorkReg.KeyBuild, using the given gate and build names.
 */
namespace Library
{
  public class ProxyParamBuild
  {
    public bool UsePopup; // 認証情報が必要な際にポップアップ表示
    
    public ProxyParamBuild()
    {
      Reset(); // 全てリセット
    }
    
    public void Reset()
    {
      UsePopup = true;
    }
    
    public void Read( string the_gate, string the_build )
    {
      Reset();
      
      WorkRegKey work = new WorkRegKey( WorkRegType.User, WorkRegMode.ReadOnly );
      
      if (WorkReg.KeyBuild( work, the_gate, the_build ))
      {
        if ( work.StepIn( @"Proxy" ) ) // カレントキー下降
        {
          // Reset's true survives only when KeyBuild or StepIn fails. Once inside the subkey, any
          // value MyConvert.ToBoolean cannot read as true gives false.
          UsePopup = MyConvert.ToBoolean( work.Key.GetValue(@"UsePopup") );
        }
        
        work.Close();
      }
    }

    public void Write( string the_gate, string the_build )
    {
      WorkRegKey work = new WorkRegKey( WorkRegType.User, WorkRegMode.WriteCreate );
      
      if (WorkReg.KeyBuild( work, the_gate, the_build ))
      {
        if ( work.StepIn( @"Proxy" ) ) // カレントキー下降
        {
          RegKeyUtil.ValueClear( work.Key );
          
          work.Key.SetValue( @"UsePopup", UsePopup );
        }
        
        work.Close();
      }
    }
  }
}
