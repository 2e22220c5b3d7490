namespace LanlaLor {
   /// <summary>
   /// Shown when the launcher cannot start at all: the critical-error dialog with the contact and
   /// error details only, its report and update panels off (no service settings are known yet).
   /// </summary>
   public class FormFatal : FormCritical {
      public FormFatal(string c_name, string c_phone, string c_mail, string the_program, string the_details)
         : base(c_name, c_phone, c_mail, the_program, the_details, string.Empty, string.Empty, 0, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 0, string.Empty, string.Empty, string.Empty, string.Empty) {
      }
   }
}
