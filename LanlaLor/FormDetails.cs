namespace LanlaLor {
   /// <summary>
   /// The details of a failure: the Library's error-details dialog under the name FormCritical uses.
   /// </summary>
   public class FormDetails : Library.FormUpdateErrDetails {
      public FormDetails(string the_details) : base(the_details) {
      }
   }
}
