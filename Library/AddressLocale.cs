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

    /// <summary>
    /// True for the names the United States goes by ("USA", "U.S.", "United States", "United
    /// States of America", "America"), whatever the case, dots and spaces.
    /// </summary>
    public static bool IsUSA(string country) {
      string c = country.Replace(".", "").Replace(" ", "").ToUpper();
      return c == "US" || c == "USA" || c == "UNITEDSTATES" || c == "UNITEDSTATESOFAMERICA" || c == "AMERICA";
    }

    /// <summary>
    /// The United States form, followed by ", Country" when a country other than the USA is given.
    /// </summary>
    public static string Assemble(string city, string state_code, string country, string zip) {
      string locale = UnitedStates(city, state_code, zip);
      country = country.Trim();
      if (country.Length == 0 || IsUSA(country)) return locale;
      return (locale.Length > 0) ? locale + ", " + country : country;
    }
  }
}
