using System;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Collections;

namespace Library {
  /// <summary>
  /// Holds the currently selected state and the default state.
  /// </summary>
  public class MyState {
    /// <summary>
    /// the state abbr
    /// </summary>
    public string StateCode;     // state code
    /// <summary>
    /// the full state name
    /// </summary>
    public string StateName;     // full state name
    /// <summary>
    /// default state; used to initialize combo box
    /// </summary>
    public string Default;

    /// <summary>
    /// Initializes a new instance of the <see cref="MyState" /> class.
    /// </summary>
    public MyState() {
      StateCode = string.Empty;
      StateName = string.Empty;
      Default = string.Empty;
    }    // constructor

    /// <summary>
    /// Takes over the specified state if its code differs from the current one.
    /// </summary>
    /// <param name="the_state">the state.</param>
    /// <returns>True if the state changed, otherwise false.</returns>
    public bool Changed(StateItem the_state) {
      bool b_ret = false;
      // Codes are compared ignoring case, so "ca" after "CA" is not a change and leaves StateName
      // as it is. A null the_state throws here.
      if (string.Compare(StateCode, the_state.StateCode, true)!=0) {
        StateCode = the_state.StateCode;
        StateName = the_state.StateName;
        b_ret = true;
      }
      return b_ret;
    }    // Changed

    // The WinForms overloads stand before the WPF ones: Mono matches a call against the overloads
    // in order, and reading a WPF signature fails where WPF is missing.
    /// <summary>
    /// Gets the state's index.
    /// </summary>
    /// <param name="drop">The drop.</param>
    /// <param name="s_code">the state code.</param> 
    /// <returns>The index of the state, or -1.</returns>
    public int GetStateIndex(System.Windows.Forms.ComboBox drop, string s_code) {
      int n_ret = -1;
      for (int n_item = drop.Items.Count, j = 0; j < n_item; j++) {
        // Every item in the drop must be a StateItem, or this cast throws. The first match wins,
        // so with duplicate codes only the earlier index is found.
        if (((StateItem)drop.Items[j]).IsEqual(s_code)) {
          n_ret = j;
          break;
        }
      }
      return n_ret;
    }    // GetStateIndex

    /// <summary>
    /// Gets the state's index.
    /// </summary>
    /// <param name="drop">The drop.</param>
    /// <param name="s_code">the state code.</param>
    /// <returns>The index of the state, or -1.</returns>
    public int GetStateIndex(System.Windows.Controls.ComboBox drop, string s_code) {
      int n_ret = -1;
      for (int n_item = drop.Items.Count, j = 0; j < n_item; j++) {
        // Every item in the drop must be a StateItem, or this cast throws. The first match wins,
        // so with duplicate codes only the earlier index is found.
        if (((StateItem)drop.Items[j]).IsEqual(s_code)) {
          n_ret = j;
          break;
        }
      }
      return n_ret;
    }    // GetStateIndex

    /// <summary>
    /// Gets the state item.
    /// </summary>
    /// <param name="drop">The drop.</param>
    /// <param name="s_code">the state's code.</param>
    /// <returns>The state item.</returns>
    public StateItem GetStateItem(System.Windows.Forms.ComboBox drop, string s_code) {
      int n_item = GetStateIndex(drop, s_code);
      if (n_item==-1) {
        n_item = GetStateIndex(drop, Default);
        if (n_item==-1) {
          n_item = 0;
        }
      }
      // Fallback order: the requested code first, then Default, then the first item. If the drop
      // is empty, index 0 is out of range and this throws.
      return (StateItem)drop.Items[n_item];
    }    // GetStateItem

    /// <summary>
    /// Gets the state item.
    /// </summary>
    /// <param name="drop">The drop.</param>
    /// <param name="s_code">the state's code.</param>
    /// <returns>The state item.</returns>
    public StateItem GetStateItem(System.Windows.Controls.ComboBox drop, string s_code) {
      int n_item = GetStateIndex(drop, s_code);
      if (n_item==-1) {
        // Default starts as an empty string, and it only matches an item whose code is also empty.
        n_item = GetStateIndex(drop, Default);
        if (n_item==-1) {
          n_item = 0;
        }
      }
      // Fallback order: the requested code first, then Default, then the first item. If the drop
      // is empty, index 0 is out of range and this throws.
      return (StateItem)drop.Items[n_item];
    }    // GetStateItem

  }    // MyState

  /// <summary>
  /// A state code with its full name.
  /// </summary>
  public class StateItem {
    /// <summary>
    /// Stores the state abbr code.
    /// </summary>
    public string StateCode;
    /// <summary>
    /// the full state name
    /// </summary>
    public string StateName;

    /// <summary>
    /// Initializes a new instance of the <see cref="StateItem" /> class.
    /// </summary>
    public StateItem() {
      StateCode = string.Empty;
      StateName = string.Empty;
    }    // constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="StateItem" /> class.
    /// </summary>
    /// <param name="s_code">the state's code.</param>
    /// <param name="s_name">the state's name.</param>
    public StateItem(string s_code, string s_name) {
      StateCode = s_code;
      StateName = s_name;
    }    // constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="StateItem" /> class.
    /// </summary>
    /// <param name="i">the item to copy.</param>
    public StateItem(StateItem i) {
      StateCode = i.StateCode;
      StateName = i.StateName;
    }    // constructor
    /// <summary>
    /// Determines whether the specified code is equal, ignoring case.
    /// </summary>
    /// <param name="s_code">the state's code.</param>
    /// <returns>The result of the comparison.</returns>
    public bool IsEqual(string s_code) {
      bool b_ret = false;
      // A case-insensitive match, so "ny" equals "NY". Two nulls compare equal, while null against
      // any string does not.
      if (string.Compare(StateCode, s_code, true)==0) {
        b_ret = true;
      }
      return b_ret;
    }    //  IsEqual

    /// <summary>
    /// Returns a <see cref="System.String" /> that represents this instance.
    /// </summary>
    /// <returns>
    /// A <see cref="System.String" /> that represents this instance.
    /// </returns>
    public override string ToString() {
      // The combo box shows the item's ToString, so the drop lists codes, not full names.
      return StateCode;
    }   // ToString

  }    // StateItem

  /// <summary>
  /// The list of states and territories.
  /// </summary>
  public class StateList {
    /// <summary>
    /// Stores the list of states.
    /// </summary>
    public ArrayList States;
    /// <summary>
    /// the default state; used to initialize the pulldown
    /// </summary>
    public string Default;
    /// <summary>
    /// Initializes a new instance of the <see cref="StateList" /> class.
    /// </summary>
    public StateList() {
      // Order here is the order the drop shows. It is alphabetical by full name, so DC, GU, PR and
      // VI sit among the states by name.
      States = new ArrayList();
      States.Add(new StateItem("AL", "Alabama"));
      States.Add(new StateItem("AK", "Alaska"));
      States.Add(new StateItem("AZ", "Arizona"));
      States.Add(new StateItem("AR", "Arkansas"));
      States.Add(new StateItem("CA", "California"));
      States.Add(new StateItem("CO", "Colorado"));
      States.Add(new StateItem("CT", "Connecticut"));
      States.Add(new StateItem("DE", "Delaware"));
      States.Add(new StateItem("DC", "District of Columbia"));
      States.Add(new StateItem("FL", "Florida"));
      States.Add(new StateItem("GA", "Georgia"));
      States.Add(new StateItem("GU", "Guam"));
      States.Add(new StateItem("HI", "Hawaii"));
      States.Add(new StateItem("ID", "Idaho"));
      States.Add(new StateItem("IL", "Illinois"));
      States.Add(new StateItem("IN", "Indiana"));
      States.Add(new StateItem("IA", "Iowa"));
      States.Add(new StateItem("KS", "Kansas"));
      States.Add(new StateItem("KY", "Kentucky"));
      States.Add(new StateItem("LA", "Louisiana"));
      States.Add(new StateItem("ME", "Maine"));
      States.Add(new StateItem("MD", "Maryland"));
      States.Add(new StateItem("MA", "Massachusetts"));
      States.Add(new StateItem("MI", "Michigan"));
      States.Add(new StateItem("MN", "Minnesota"));
      States.Add(new StateItem("MS", "Mississippi"));
      States.Add(new StateItem("MO", "Missouri"));
      States.Add(new StateItem("MT", "Montana"));
      States.Add(new StateItem("NE", "Nebraska"));
      States.Add(new StateItem("NV", "Nevada"));
      States.Add(new StateItem("NH", "New Hampshire"));
      States.Add(new StateItem("NJ", "New Jersey"));
      States.Add(new StateItem("NM", "New Mexico"));
      States.Add(new StateItem("NY", "New York"));
      States.Add(new StateItem("NC", "North Carolina"));
      States.Add(new StateItem("ND", "North Dakota"));
      States.Add(new StateItem("OH", "Ohio"));
      States.Add(new StateItem("OK", "Oklahoma"));
      States.Add(new StateItem("OR", "Oregon"));
      States.Add(new StateItem("PA", "Pennsylvania"));
      States.Add(new StateItem("PR", "Puerto Rico"));
      States.Add(new StateItem("RI", "Rhode Island"));
      States.Add(new StateItem("SC", "South Carolina"));
      States.Add(new StateItem("SD", "South Dakota"));
      States.Add(new StateItem("TN", "Tennessee"));
      States.Add(new StateItem("TX", "Texas"));
      States.Add(new StateItem("UT", "Utah"));
      States.Add(new StateItem("VT", "Vermont"));
      States.Add(new StateItem("VI", "Virgin Islands"));
      States.Add(new StateItem("VA", "Virginia"));
      States.Add(new StateItem("WA", "Washington"));
      States.Add(new StateItem("WV", "West Virginia"));
      States.Add(new StateItem("WI", "Wisconsin"));
      States.Add(new StateItem("WY", "Wyoming"));
      // No default is set here, so GetStateItem falls through to the first entry unless the caller
      // sets one.
      Default = string.Empty;

    }    // constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="StateList" /> class.
    /// </summary>
    /// <param name="list">The list.</param>
    public StateList(StateList list) {
      // Each item is copied, so editing an entry in this copy leaves the source list unchanged.
      States = new ArrayList();
      for (int n_item = list.States.Count, j = 0; j < n_item; j++) {
        States.Add(new StateItem((StateItem)list.States[j]));
      }
      // Default is taken over as is, with no check that it is in the copied list.
      Default = list.Default;

    }    // constructor
    /// <summary>
    /// Replaces the states with the entries of the specified init file.
    /// </summary>
    /// <param name="init">The init.</param>
    public void Override(InitFile init) {
      // The built-in entries are cleared first, so if the file has no entries the list ends up
      // empty and GetStateItem on a drop filled from it throws.
      States.Clear();
      string[] list = init.List();
      for (int n_item = list.Length, j = 0; j < n_item; j++) {
        // Each key in the file becomes a code and its value becomes the name. The file's order is
        // kept, and duplicates are not checked.
        States.Add(new StateItem(list[j], init.GetString(list[j])));
      }
    }    // Override

    /// <summary>
    /// Fills the drop with the states.
    /// </summary>
    /// <param name="drop">The drop.</param>
    public void DropFill(System.Windows.Forms.ComboBox drop) {
      for (int n_item = States.Count, j = 0; j < n_item; j++) {
        // Items are appended after whatever the drop already holds, so calling this twice lists
        // every state twice. The drop holds these same objects, not copies.
        drop.Items.Add(States[j]);
      }
    }    // DropFill

    /// <summary>
    /// Fills the drop with the states.
    /// </summary>
    /// <param name="drop">The drop.</param>
    public void DropFill(System.Windows.Controls.ComboBox drop) {
      for (int n_item = States.Count, j = 0; j < n_item; j++) {
        // Items are appended after whatever the drop already holds, so calling this twice lists
        // every state twice. The drop holds these same objects, not copies.
        drop.Items.Add(States[j]);
      }
    }    // DropFill

    /// <summary>
    /// Gets the index of the state.
    /// </summary>
    /// <param name="s_code">the state's code.</param>
    /// <returns>The index of the state.</returns>
    public int IndexOf(string s_code) {
      int n_ret = -1;
      for (int n_item = States.Count, j = 0; j < n_item; j++) {
        StateItem s = (StateItem) States[j];
        if (s.IsEqual(s_code)) {
          n_ret = j;
          break;
        }
      }
      // Returns -1 when no code matches; otherwise the first match, ignoring case.
      return n_ret;
    }    // IndexOf

    /// <summary>
    /// Code to name.
    /// </summary>
    /// <param name="s_code">the state's code.</param>
    /// <returns>The name of the state.</returns>
    public string Code2Name(string s_code) {
      string s_ret = string.Empty;
      for (int n_item = States.Count, j = 0; j < n_item; j++) {
        StateItem s = (StateItem) States[j];
        if (s.IsEqual(s_code)) {
          s_ret = s.StateName;
          break;
        }
      }
      // An unknown code returns an empty string rather than null, so a caller cannot tell it apart
      // from an entry whose name is empty.
      return s_ret;
    }    // Code2Name
  }    // StateList

}    // Library
