/*
 * Computes age in completed years, or rounded to the nearest birthday, at a given date that
 * defaults to today, and turns an age back into a birth date; a birth date not before that date
 * gives 0.
 */
using System;

namespace Library {
	public class PersonAge {
		public static int CalcAgeLast(DateTime dob) {
			return CalcAgeLast(dob, DateTime.Today);
		}
		
		public static int CalcAgeLast(DateTime dob, DateTime dop) {
			int age = 0;
			if (dob < dop) {
				age	= dop.Year - dob.Year;
				if (dop.Month < dob.Month ||
				   (dop.Month == dob.Month &&
				    dop.Day < dob.Day)) {
					age--;
				}
			}
			return age;
		}

		public static int CalcAgeNearest(DateTime dob) {
			return CalcAgeNearest(dob, DateTime.Today);
		}
		public static int CalcAgeNearest(DateTime dob, DateTime dop) {
			int age = 0;
			if (dob < dop) {
				age = dop.Year - dob.Year;
				if (dop.Month + 6 < dob.Month ||
				   (dop.Month + 6 == dob.Month &&
				    dop.Day < dob.Day)) {
					age--;
				}
				// Born 10 March and measured 10 September five years later, age 5 rounds up to 6
				// because the half-year mark is reached.
				if (dop.Month > dob.Month + 6 ||
				   (dop.Month == dob.Month + 6 &&
				    dop.Day >= dob.Day)) {
					age++;
				}
			}
			return age;
		}

		public static DateTime CalcDateOfBirth(int age) {
			return CalcDateOfBirth(age, DateTime.Today);
		}
		public static DateTime CalcDateOfBirth(int age, DateTime dop) {
			return dop.AddYears(-age);
		}
	}
}
