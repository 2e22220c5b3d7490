using System;
using Library;

namespace DataNetModule
{
	/// <summary>
	/// The reconciliation records of money taken in: one Reconcile record a payment, under the
	/// cashier that took it, for the day's count against the bank.
	/// </summary>
	public class ReconcileUtil
	{
		/// <summary>
		/// Adds the record to the utility store (making its table there when missing) and gives its
		/// GUID.
		/// </summary>
		public static string Add(Database store, string currency_code, decimal amount, long method,
			string cashier_table, string cashier_guid, string bank_name, string bank_number,
			string note, string trans_number)
		{
			TableBasic t = new TableBasic("Reconcile");
			t.FieldAdd(new FieldString("CurrencyCode", 8));
			t.FieldAdd(new FieldDecimal("Amount", 18, 2, decimal.MinValue, decimal.MaxValue));
			t.FieldAdd(new FieldInteger("Method", long.MinValue, long.MaxValue));
			t.FieldAdd(new FieldString("BankName", 64));
			t.FieldAdd(new FieldString("BankNumber", 64));
			t.FieldAdd(new FieldString("Note", 255));
			t.FieldAdd(new FieldString("TransNumber", 32));
			t.FieldAdd(new FieldBoolean("IsReconciled"));
			store.Schema(t, true);

			t.ParentTable = cashier_table;
			t.ParentGuid = cashier_guid;
			t["CurrencyCode"].MyData = currency_code;
			t["Amount"].MyData = amount;
			t["Method"].MyData = method;
			t["BankName"].MyData = bank_name;
			t["BankNumber"].MyData = bank_number;
			t["Note"].MyData = note;
			t["TransNumber"].MyData = trans_number;
			t["IsReconciled"].MyData = false;
			store.Insert(t, null);
			return t.MyGuid;
		}
	}
}
