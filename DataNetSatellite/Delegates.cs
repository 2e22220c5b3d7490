/*
 * Declares two callback signatures that take the parent form, its init file, an XML element and
 * failure details, plus enums that tag a failure by store location and action.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using Library;

namespace DataNetSatellite{
	public delegate CrashModeResolve CallbackStoreCrash(System.Windows.Forms.Form parent_form, Library.InitFile parent_init, XmlElement e, string description, Library.CrashBasic crash);
	public delegate bool CallbackStoreRetryFail(System.Windows.Forms.Form parent_form, Library.InitFile parent_init, XmlElement e, DataNetStoreMode the_mode, DataNetStoreAction the_action, Exception err);
	public enum DataNetStoreMode{
		/// <summary>
		/// Explicit values keep casts to and from int fixed.
		/// </summary>
		Local=0,
		Remote=1
	}
	public enum DataNetStoreAction{
		Read=0,
		Write=1
	}
}
