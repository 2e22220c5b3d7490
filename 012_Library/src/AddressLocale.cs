using System;

namespace Library {
  /// <summary>
  /// The locale line of an address (city, state and zip).
  /// </summary>
  public class AddressLocale {
    /// <summary>
    /// "City, ST 12345" in the United States form; empty parts are left out with their separators,
    /// so all parts empty give an empty string.
    /// </summary>
    public static string UnitedStates(string city, string state_code, string zip) {
      city = city.Trim();
      string rest = (state_code.Trim() + " " + zip.Trim()).Trim();
      if (city.Length > 0 && rest.Length > 0) return city + ", " + rest;
      return city + rest;
    }
  }
}
