using System;
using System.IO;
using Microsoft.Win32;

namespace Library
  {
  /// <summary>
  /// Work registry key class
  /// Provides access to the key
  /// </summary>
  public class WorkRegKey
    {
    /// <summary>
    /// Constructor
    /// </summary>
    public WorkRegKey()
      {
      // Without arguments the key opens under the current user and never writes or creates
      // sub-keys.
      my_type = WorkRegType.User;
      my_mode = WorkRegMode.ReadOnly;
      list_key = new System.Collections.ArrayList();
      }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="the_type">Work registry type</param>
    /// <param name="the_mode">Work registry mode</param>
    public WorkRegKey(WorkRegType the_type, WorkRegMode the_mode)
      {
      my_type = the_type;
      my_mode = the_mode;
      list_key = new System.Collections.ArrayList();
      }

    /// <summary>
    /// Destructor
    /// </summary>
    ~WorkRegKey()
      {
      // The finalizer closes keys without deletion, so an empty key created by StepIn is left in
      // place unless Close(true) or StepOut(true) ran first.
      Close();
      }

    /// <summary>
    /// Get registry type
    /// </summary>
    public WorkRegType MyType
      {
      get
        {
        return my_type;
        }
      }
    
    /// <summary>
    /// Get registry mode
    /// </summary>
    public WorkRegMode MyMode
      {
      get
        {
        return my_mode;
        }
      }

    /// <summary>
    /// Get latest key state
    /// State changes after each call to the Open(), StepIn() methods
    /// </summary>
    /// <returns>Work registry state</returns>
    public WorkRegState State
      {
      get
        {
        // The list holds the hive at index 0 and "SOFTWARE" at index 1, so a count of 1 or 2 is
        // Open and only a count above 2 means a sub-key was stepped into.
        WorkRegState w_state = WorkRegState.Close;
        int w_last = list_key.Count;
        if (w_last > 0)
          {
          w_state = WorkRegState.Open;
          if (w_last > 2)
            {
            w_state = WorkRegState.OpenToPath;
            }
          }
        return w_state;
        }
      }

    /// <summary>
    /// Get latest key path
    /// Path consists of '\' delimited keys
    /// </summary>
    public string Path
      {
      get
        {
        // The hive and "SOFTWARE" entries are skipped, so the path starts at the first stepped-in
        // key; with only those two open it is empty.
        string pos_path = string.Empty;
        int last = list_key.Count;
        if (last > 2)
          {
          for (int i = 2; i < last; i++)
            {
            if (pos_path.Length > 0)
              {
              pos_path += @"\";
              }
            pos_path += ((RegistryKey)list_key[i]).Name.Substring(((RegistryKey)list_key[i - 1]).Name.Length + 1);
            }
          }
        return pos_path;
        }
      }

    /// <summary>
    /// Get latest key
    /// </summary>
    public RegistryKey Key
      {
      get
        {
        // Null before Open() succeeds or after Close(); otherwise the deepest key, which may be
        // the hive or "SOFTWARE" itself.
        RegistryKey w_key = null;
        int w_last = list_key.Count;
        if (w_last > 0)
          {
          w_key = (RegistryKey)list_key[w_last - 1];
          }
        return w_key;
        }
      }

    /// <summary>
    /// Open work registry key
    /// Initializes key and path
    /// </summary>
    /// <returns>If the key were opened successfully, return true; otherwise false</returns>
    public bool Open()
      {
      // success/failure flag
      bool w_flag = false;
      // close current keys
      Close();
      // main process
      try
        {
        RegistryKey pos_key = null;
        // Any type other than User or Machine leaves pos_key null and the open fails.
        switch (my_type)
          {
          case WorkRegType.User:
            pos_key = Registry.CurrentUser;
            break;
          case WorkRegType.Machine:
            pos_key = Registry.LocalMachine;
            break;
          }
        if (pos_key == null)
          {
          throw new System.Exception(@"Cannot open ""HKEY_"" key");
          }
        // The hive is added before "SOFTWARE" is tried, so the Close() in the catch can release it
        // if the next step fails.
        list_key.Add(pos_key);
        // In ReadOnly mode the key is opened without write access, so writes through Key or its
        // sub-keys will fail.
        RegistryKey pos_pkey = pos_key.OpenSubKey("SOFTWARE", can_write);
        if (pos_pkey == null)
          {
          throw new System.Exception("Cannot open " + @"""SOFTWARE""" + " key");
          }
        list_key.Add(pos_pkey);
        w_flag = true;
        }
      catch
        {
        // On failure the list is emptied again, so State reports Close rather than a half-open
        // key.
        Close();
        }
      // return success/failure flag
      return w_flag;
      }

    /// <summary>
    /// Step into work registry sub-key
    /// </summary>
    /// <param name="the_name">Work registry sub-key name</param>
    /// <returns>If the key were stepped into successfully, return true; otherwise false</returns>
    public bool StepIn(string the_name)
      {
      // success/failure flag
      bool w_flag = false;
      // check the open flag
      int w_last = list_key.Count;
      // Nothing happens and false is returned if Open() has not succeeded.
      if (w_last > 0)
        {
        // main process
        RegistryKey w_pkey = (RegistryKey)list_key[w_last - 1];
        try
          {
          // A name containing '\' opens a nested path as one list entry, so a later StepOut
          // removes all of it as one step.
          RegistryKey pos_skey = w_pkey.OpenSubKey(the_name, can_write);
          if (pos_skey == null)
            {
            // A missing sub-key is created only in WriteCreate mode; in Write mode it is an error
            // like in ReadOnly mode.
            if (can_create)
              {
              try
                {
                pos_skey = w_pkey.CreateSubKey(the_name);
                }
              catch (System.Exception e)
                {
                throw new System.Exception("Cannot create " + @"""" + the_name + @"""" + " key {" + e.Message + "}");
                }
              }
            else
              {
              throw new System.Exception("Cannot open " + @"""" + the_name + @"""" + " key");
              }
            }
          // The key is pushed only on success, so a failed StepIn leaves Key and Path as they
          // were.
          list_key.Add(pos_skey);
          w_flag = true;
          }
        catch
          {
          }
        }
      // return success/failure flag
      return w_flag;
      }

    /// <summary>
    /// Step out of work registry sub-key
    /// Don't delete sub-keys
    /// </summary>
    public void StepOut()
      {
      // close last key in path without deletion
      StepOut(false);
      }

    /// <summary>
    /// Step out of work registry sub-key
    /// </summary>
    /// <param name="delete">If deletion is desired, true; otherwise false</param>
    public void StepOut(bool delete)
      {
      // check if there is a sub-key
      int w_last = list_key.Count;
      // The hive and "SOFTWARE" keys at indexes 0 and 1 are never removed here; only Close()
      // releases them.
      if (w_last > 2)
        {
        // close and remove sub-key from list
        RegistryKey w_skey = (RegistryKey)list_key[w_last - 1];
        // remember name !!
        string w_name = w_skey.Name.Substring(((RegistryKey)list_key[w_last - 2]).Name.Length + 1);
        // remember if key is empty !!
        int w_score = w_skey.SubKeyCount + w_skey.ValueCount;
        // close sub-key !!
        w_skey.Close();
        // remove sub-key from list !!
        list_key.RemoveAt(w_last - 1);
        // After removal, index w_last - 1 refers to the parent, which must still be open to delete
        // the child.
        w_last--;
        // do deletion if desired, for can, and key is empty
        if ((delete) && (can_write) &&
            (w_score == 0))
          {
          // main deletion process
          RegistryKey w_pkey = (RegistryKey)list_key[w_last - 1];
          // Deletion failures are swallowed, so StepOut(true) never throws for a key that other
          // processes still hold.
          try
            {
            w_pkey.DeleteSubKey(w_name);
            }
          catch
            {
            }
          }
        }
      }

    /// <summary>
    /// Close all work registry keys
    /// </summary>
    public void Close()
      {
      // close all keys, not deleting works !!
      Close(false);
      }

    /// <summary>
    /// Close all work registry keys
    /// </summary>
    /// <param name="delete">If deletion is desired, true; otherwise false</param>
    public void Close(bool delete)
      {
      // check registry key is open
      int w_last = list_key.Count;
      // The counter is maintained by hand to match list_key.Count, since StepOut shrinks the list
      // by exactly one per call.
      if (w_last > 0)
        {
        // close all sub-keys
        for (; w_last > 2; w_last--)
          {
          // close and remove last key from path
          StepOut(delete);
          }
        // remove "SOFTWARE" sub-key from list
        if (w_last == 2)
          {
          // "SOFTWARE" is closed without deletion even when delete is true.
          RegistryKey w_skey = (RegistryKey)list_key[w_last - 1];
          // close it
          w_skey.Close();
          // remove from list
          list_key.RemoveAt(w_last - 1);
          w_last--;
          }
        // remove "HKEY_" sub-key from list
        if (w_last == 1)
          {
          // The hive key is closed last because every deeper key was opened through it.
          RegistryKey w_skey = (RegistryKey)list_key[w_last - 1];
          // close it
          w_skey.Close();
          // remove from list
          list_key.RemoveAt(w_last - 1);
          w_last--;
          }
        }
      }

    /// <summary>
    /// Check if work registry can be written
    /// </summary>
    private bool can_write
      {
      // Write and WriteCreate both allow writing; ReadOnly and any other mode do not.
      get
        {
        // set success flag
        bool w_flag = false;
        // check write mode
        switch (my_mode)
          {
          case WorkRegMode.Write:
          case WorkRegMode.WriteCreate:
            w_flag = true;
            break;
          }
        // return success/failure flag
        return w_flag;
        }
      }

    /// <summary>
    /// Check if work registry can be created
    /// </summary>
    private bool can_create
      {
      // Only WriteCreate lets StepIn create missing sub-keys.
      get
        {
        // set success flag
        bool w_flag = false;
        // check mode
        WorkRegMode w_mode = my_mode;
        if (w_mode == WorkRegMode.WriteCreate)
          {
          w_flag = true;
          }
        // return success/failure flag
        return w_flag;
        }
      }

    // registry type
    private WorkRegType my_type;
    // registry mode
    private WorkRegMode my_mode;
    // list of registry keys created when calling Open() and StepIn()
    // closed by deconstructors and StepOut() calls
    private System.Collections.ArrayList list_key = null;
    }



  /// <summary>
  /// Work registry operations
  /// </summary>
  public class WorkReg
    {
    /// <summary>
    /// Construct work registry key along a specified path
    /// </summary>
    /// <param name="key">Work registry key being constructed, but might have failed</param>
    /// <param name="the_path">Work registry path, which is '\' delimited and need not start with '\'</param>
    /// <returns>If the key were constructed successfully, return true; otherwise false</returns>
    public static bool KeyPath
      (WorkRegKey key, string the_path)
      {
      // success/failure flag
      bool w_flag = false;
      // main process
      if (key.Open())
        {
        // Any StepIn failure closes the whole key, so on false the caller gets a closed key with
        // no partial path.
        try
          {
          // An empty path leaves the key at "SOFTWARE" and still succeeds.
          if (the_path.Length > 0)
            {
            // break path to sub-keys
            string[] sub_key = the_path.Split(new Char[] { '\\' });
            // Empty segments from a leading, trailing or doubled '\' are passed to StepIn
            // unchanged.
            int sub_length = sub_key.Length;
            for (int i = 0; i < sub_length; i++)
              {
              // step into each sub-key
              if (!key.StepIn(sub_key[i]))
                {
                throw new System.Exception(@"Cannot step into " + @"""" + sub_key[i] + @"""");
                }
              }
            }
          // set success flag
          w_flag = true;
          }
        catch
          {
          // The key's Close() releases every level opened so far, including the hive.
          key.Close();
          }
        }
      // return success/failure flag
      return w_flag;
      }

    /// <summary>
    /// Construct work registry key as root
    /// This use the root to build up future stepper-ins
    /// </summary>
    /// <param name="key">Work registry key being constructed, but might have failed</param>
    /// <returns>If the key were constructed successfully, return true; otherwise false</returns>
    public static bool KeyRoot(WorkRegKey key)
      {
      // get initial path to software key
      string pos_path = WorkReg.PathToRoot();
      // call ws for well-known function
      return WorkReg.KeyPath(key, pos_path);
      }
    
    /// <summary>
    /// Construct work registry key as root
    /// This use the root to build up future stepper-ins
    /// </summary>
    /// <param name="key">Work registry key being constructed, but might have failed</param>
    /// <param name="the_gate">Work registry gateway key, enables sharing applications</param>
    /// <param name="the_build">Work registry build key, build thoroughly from gateway key</param>
    /// <returns>If the key were constructed successfully, return true; otherwise false</returns>
    public static bool KeyBuild(WorkRegKey key, string the_gate, string the_build)
      {
      // get initial path to build key
      string pos_path = WorkReg.PathToBuild(the_gate, the_build);
      // call ws for well-known function
      return WorkReg.KeyPath(key, pos_path);
      }
    
    /// <summary>
    /// Get path to root key in registry
    /// </summary>
    /// <returns>Root key path</returns>
    public static string PathToRoot()
      {
      // get initial path to main key
      return @"TelnoVio";
      }

    /// <summary>
    /// Get path to build key in registry
    /// </summary>
    /// <param name="the_gate">Work registry gateway key, enables sharing applications</param>
    /// <param name="the_build">Work registry build key, build thoroughly from gateway key</param>
    /// <returns>Build key path</returns>
    public static string PathToBuild(string the_gate, string the_build)
      {
      // get initial path to build key
      return WorkReg.PathToRoot() + @"\" + the_gate + @"\" + the_build;
      }

    }

  /// <summary>
  /// Registry key utilities
  /// </summary>
  public class RegKeyUtil
    {
    /// <summary>
    /// Get local name Name only (without parents)
    /// </summary>
    /// <param name="k">Registry key object</param>
    /// <returns>Last name in Name property</returns>
    public static string LocalName(RegistryKey k)
      {
      // For the name "HKEY_CURRENT_USER\SOFTWARE\A\B" this gives "B"; a name without '\' is
      // returned whole.
      return k.Name.Substring(k.Name.LastIndexOf('\\') + 1);
      }

    /// <summary>
    /// Remove all values
    /// </summary>
    /// <param name="k">Registry key object</param>
    public static void ValueClear(RegistryKey k)
      {
      // The names are taken before deletion starts, so deleting does not disturb the loop.
      string[] names = k.GetValueNames();
      foreach(string name in names)
        {
        k.DeleteValue(name);
        }
      }

    /// <summary>
    /// Copy all values from one registry key into another registry key
    /// </summary>
    /// <param name="k_from">Registry key object to copy from</param>
    /// <param name="k_to">Registry key object to copy to</param>
    /// <param name="overwrite">If overwrite desired, true; otherwise false</param>
    public static void ValueCopy(RegistryKey k_from, RegistryKey k_to, bool overwrite)
      {
      string[] names = k_from.GetValueNames();
      foreach(string name in names)
        {
        // Without overwrite a value is copied only if the target has no value of that name; value
        // kinds are kept as in the source key.
        if ((overwrite)||(k_to.GetValue(name) == null))
          {
          k_to.SetValue(name, k_from.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames), k_from.GetValueKind(name));
          }
        }
      }

    }
  }
