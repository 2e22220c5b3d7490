/*
 * Holds a birth date and its ages at last and nearest birthday as of today; each Changed overload
 * recomputes all three via PersonAge and returns true only if any differed.
 */
using System;

namespace Library {

	public class MyAge {
		public DateTime DOB;
		public int AgeLast;
		public int AgeNearest;
		
		public MyAge() {
			DOB = DateTime.Today;
			AgeLast = 0;
			AgeNearest = 0;
		}

		public bool Changed(DateTime d) {
			bool changed = false;
			DateTime today = DateTime.Today;
			DateTime dob = d.Date;
			int lastage = PersonAge.CalcAgeLast(dob, today);
			int nearestage = PersonAge.CalcAgeNearest(dob, today);
			if (DOB != dob || AgeLast != lastage || AgeNearest != nearestage) {
				DOB = dob;
				AgeLast = lastage;
				AgeNearest = nearestage;
				changed = true;
			}
			return changed;
		}
		
		public bool Changed(int age) {
			bool changed = false;
			DateTime today = DateTime.Today;
			DateTime dob = PersonAge.CalcDateOfBirth(age, today);
			// A bare age sets both ages to it, and the birth date becomes today minus that many
			// years.
			if (DOB != dob || AgeLast != age || AgeNearest != age) {
				DOB = dob;
				AgeLast = age;
				AgeNearest = age;
				changed = true;
			}
			return changed;
		}
	}
}
