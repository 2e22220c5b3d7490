using System;

namespace Library {
	// ---------------------------------------------------------------------
	/// <summary>
	/// One attribute of a tag: its name, its text and the type name that AutoType gives the text.
	/// </summary>
	public class MyXMLAtt {
		public string name;
		public string data;
		public string type;

		public MyXMLAtt() {
			name = String.Empty;
			data = String.Empty;
			type = "String";
			return;
			}
		public MyXMLAtt(string name, string data, string type) {
			this.name = name;
			this.data = data;
			this.type = type;
			return;
			}
		public string GetString() {
			return MyConvert.ToString(data);
			}
		public Int32 GetInt32() {
			return MyConvert.ToInt32(data);
			}
		public Int64 GetInt64() {
			return MyConvert.ToInt64(data);
			}
		public decimal GetDecimal() {
			return MyConvert.ToDecimal(data);
			}
		public bool GetBoolean() {
			return MyConvert.ToBoolean(data);
			}
		public DateTime GetDateTime() {
			return MyConvert.ToDateTime(data);
			}
		/// <summary>
		/// The text converted to its type; the type "Null" gives null.
		/// </summary>
		public object GetObject() {
			if (String.Compare(type, "Null", true) == 0) {
				return null;
				}
			return AutoType.Data(data, type);
			}
		}
	}
