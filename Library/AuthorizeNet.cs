/*
 * Charges a card with one authorize-and-capture call to the Authorize.Net gateway and records the
 * result on the payment packet. Capture reads the credentials and the send switches from the shop
 * settings. It reads the amount and card data from the payment, or the amount and currency from
 * its DataExchange packet when that exists. It then builds the form fields, posts them and splits
 * the comma-delimited reply. The reply feeds both a fixed-width text summary and the cleared
 * fields written back, so the payment packet is both input and output; if any earlier step throws,
 * nothing is written back.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Web;
using System.Text;

namespace Library
{
	public class AuthorizeNet
	{
		/// <summary>
		/// signature is stored as ClearedBy; c_code is the currency code and is replaced by
		/// DataExchange's CodeIn when that packet is present.
		/// </summary>
		public static void Capture(
			InitFile init,
			string signature,
			string c_code,
			Packet d_payment
			)
		{
			// Sent as x_delim_char and also used to split the reply, so both uses must stay the
			// same character.
			char field_delim = ',';
			// Sent as x_encap_char: the gateway wraps each reply field in it, so a comma inside a
			// field (a city such as "Washington, D.C.") does not split that field.
			char field_encap = '"';

			InitFile init_auth = init;

			string cfg_id = init_auth.GetString("LoginIdentification");
			string cfg_key = init_auth.GetString("TransactionKey");
			int cfg_window = init_auth.GetInt32("DuplicateWindow");
			bool cfg_name_first = init_auth.GetBoolean("SendNameFirst");
			bool cfg_name_last = init_auth.GetBoolean("SendNameLast");
			bool cfg_address = init_auth.GetBoolean("SendAddress");
			bool cfg_city = init_auth.GetBoolean("SendCity");
			bool cfg_state = init_auth.GetBoolean("SendState");
			bool cfg_country = init_auth.GetBoolean("SendCountry");
			bool cfg_zip = init_auth.GetBoolean("SendZip");
			bool cfg_phone = init_auth.GetBoolean("SendPhone");

			bool cfg_is_test = init_auth.GetBoolean("IsTest");

			bool p_is_test = d_payment.GetBoolean("IsTest");
			string p_card_number = d_payment.GetString("CardNumber");
			DateTime p_card_expire = d_payment.GetDateTime("CardDateExpire");
			string p_card_security = d_payment.GetString("CardSecurity");
			decimal p_amount = d_payment.GetDecimal("Amount");

			// When a DataExchange packet exists, its Amount and CodeIn win over the payment's own
			// Amount and the c_code argument.
			if (d_payment.TestValue("DataExchange"))
			{
				Packet d_exchange = d_payment.GetPacket("DataExchange");
				p_amount = d_exchange.GetDecimal("Amount");
				c_code = d_exchange.GetString("CodeIn");
			}

			Packet d_cardholder = d_payment.GetPacket("DataCardholder");

			string nh_name_first = d_cardholder.GetString("NameFirst");
			string nh_name_last = d_cardholder.GetString("NameLast");
			string nh_address = d_cardholder.GetString("Address");
			string nh_city = d_cardholder.GetString("City");
			string nh_state = d_cardholder.GetString("StateCode");
			string nh_country = d_cardholder.GetString("Country");
			string nh_zip = d_cardholder.GetString("Zip");
			string nh_phone = d_cardholder.GetString("Phone");

			// The comparison ignores case, so "usd" passes; any other currency throws before any
			// network call.
			if (String.Compare(c_code, "USD", true) != 0)
			{
				throw new Exception("Currency must be \"USD\"");
			}

			// Compose the URL

			string url = String.Empty;

			// The shop-level IsTest picks the gateway host, while the payment-level IsTest only
			// adds x_test_request; either can be on without the other.
			if (cfg_is_test)
			{
				url = "https://test.authorize.net/gateway/transact.dll";
			}
			else
			{
				url = "https://secure.authorize.net/gateway/transact.dll";
			}
			// A GatewayURL setting replaces both fixed hosts (a gateway on this machine).
			string cfg_url = init_auth.GetString("GatewayURL").Trim();
			if (cfg_url.Length > 0) url = cfg_url;

			// Compose the fields

			Dictionary<string, string> f = new Dictionary<string, string>();

			f.Add("x_login", cfg_id);
			f.Add("x_tran_key", cfg_key);
			f.Add("x_version", "3.1");
			f.Add("x_type", "AUTH_CAPTURE");
			f.Add("x_method", "CC");
			f.Add("x_amount", TextForm.SetNoFormat(p_amount, 2, System.Globalization.CultureInfo.InvariantCulture.NumberFormat));
			f.Add("x_card_num", CreditCardNumber.Collapse(p_card_number));
			// Expiry is sent as two-digit month, slash, four-digit year.
			f.Add("x_exp_date", p_card_expire.ToString("MM'/'yyyy"));
			f.Add("x_card_code", p_card_security);

			if (p_is_test)
			{
				f.Add("x_test_request", "TRUE");
			}

			f.Add("x_duplicate_window", cfg_window.ToString());

			// Each cardholder field is added only when its Send flag is on, and the same flags
			// later decide which lines appear in the summary.
			if (cfg_name_first) f.Add("x_first_name", UtilString.NormalText(nh_name_first));
			if (cfg_name_last) f.Add("x_last_name", UtilString.NormalText(nh_name_last));
			if (cfg_address)
			{
				// Only the first run of digits in the address is sent
				string v = UtilString.NormalText(nh_address);
				// For "12B Oak St 4" the loop keeps "12" and stops at the B; an address with no
				// digits sends an empty x_address.
				string w = String.Empty;
				bool had = false;
				foreach (char c in v)
				{
					if (Char.IsDigit(c))
					{
						w += c;
						had = true;
					}
					else if (had)
					{
						break;
					}
				}
				f.Add("x_address", w);
			}
			if (cfg_city) f.Add("x_city", UtilString.NormalText(nh_city));
			if (cfg_state) f.Add("x_state", nh_state);
			if (cfg_country) f.Add("x_country", UtilString.NormalText(nh_country));
			if (cfg_zip) f.Add("x_zip", UtilString.NormalText(nh_zip));
			if (cfg_phone) f.Add("x_phone", UtilString.NormalDigit(nh_phone));

			// Asks for a delimited reply instead of a relay page, which is what the Split below
			// depends on.
			f.Add("x_delim_data", "TRUE");
			f.Add("x_delim_char", new String(field_delim, 1));
			f.Add("x_encap_char", new String(field_encap, 1));
			f.Add("x_relay_response", "FALSE");

			// Send POST

			String arguments = String.Empty;
			// Same body as arguments but with the transaction key and card code replaced by ****;
			// only this copy is stored as RawRequest.
			String logged_arguments = String.Empty;
			foreach (KeyValuePair<string, string> pair in f)
			{
				if (arguments.Length > 0) arguments += "&";
				arguments += pair.Key + "=" + HttpUtility.UrlEncode(pair.Value);

				if (logged_arguments.Length > 0) logged_arguments += "&";
				logged_arguments += pair.Key + "=" + (pair.Key == "x_tran_key" || pair.Key == "x_card_code" ? "****" : HttpUtility.UrlEncode(pair.Value));
			}

			HttpWebRequest web_request = (HttpWebRequest)WebRequest.Create(url);
			web_request.Method = "POST";
			// URL-encoded text is plain ASCII, so its character count matches the bytes the writer
			// sends.
			web_request.ContentLength = arguments.Length;
			web_request.ContentType = "application/x-www-form-urlencoded";

			StreamWriter sw = new StreamWriter(web_request.GetRequestStream());
			sw.Write(arguments);
			// Closing the writer finishes the request body before GetResponse waits for the reply.
			sw.Close();

			HttpWebResponse web_response = (HttpWebResponse)web_request.GetResponse();

			StreamReader sr = new StreamReader(web_response.GetResponseStream());
			string raw_response = sr.ReadToEnd();
			sr.Close();

			string content = raw_response;
			// Reply fields are positional and indexes up to 51 are read, so a reply with fewer
			// than 52 fields throws IndexOutOfRangeException and the payment stays unchanged. The
			// first and last characters are the encapsulation of the first and last fields.
			string[] field = content.Substring(1, content.Length - 2).Split(new string[] { new String(new char[] { field_encap, field_delim, field_encap }) }, StringSplitOptions.None);

			StringBuilder sb = new StringBuilder();

			int pad_order = 3;
			int pad_name = 24;

			// Each summary number is the gateway's 1-based position, one more than the array
			// index, so line "  1 Response code ..." shows field[0]; numbers are padded to 3 and
			// names to 24 so the columns line up in a fixed-width font.
			sb.Append((1).ToString().PadLeft(pad_order) + " " + "Response code".PadRight(pad_name) + " " + field[0] + "\r\n");
			sb.Append((2).ToString().PadLeft(pad_order) + " " + "Response subcode".PadRight(pad_name) + " " + field[1] + "\r\n");
			sb.Append((3).ToString().PadLeft(pad_order) + " " + "Response reason code".PadRight(pad_name) + " " + field[2] + "\r\n");
			sb.Append((4).ToString().PadLeft(pad_order) + " " + "Response reason text".PadRight(pad_name) + " " + field[3] + "\r\n");
			sb.Append((5).ToString().PadLeft(pad_order) + " " + "Authorization code".PadRight(pad_name) + " " + field[4] + "\r\n");
			sb.Append((6).ToString().PadLeft(pad_order) + " " + "AVS response".PadRight(pad_name) + " " + field[5] + "\r\n");
			sb.Append((7).ToString().PadLeft(pad_order) + " " + "Transaction ID".PadRight(pad_name) + " " + field[6] + "\r\n");
			// skip 9 = "MD5 Hash"
			sb.Append((10).ToString().PadLeft(pad_order) + " " + "Amount".PadRight(pad_name) + " " + field[9] + "\r\n");
			sb.Append((11).ToString().PadLeft(pad_order) + " " + "Method".PadRight(pad_name) + " " + field[10] + "\r\n");
			sb.Append((12).ToString().PadLeft(pad_order) + " " + "Transaction type".PadRight(pad_name) + " " + field[11] + "\r\n");
			// skip 13 = "Invoice Number"
			if (cfg_name_first) sb.Append((14).ToString().PadLeft(pad_order) + " " + "First name".PadRight(pad_name) + " " + field[13] + "\r\n");
			if (cfg_name_last) sb.Append((15).ToString().PadLeft(pad_order) + " " + "Last name".PadRight(pad_name) + " " + field[14] + "\r\n");
			// skip 16 = "Company"
			if (cfg_address) sb.Append((17).ToString().PadLeft(pad_order) + " " + "Address".PadRight(pad_name) + " " + field[16] + "\r\n");
			if (cfg_city) sb.Append((18).ToString().PadLeft(pad_order) + " " + "City".PadRight(pad_name) + " " + field[17] + "\r\n");
			if (cfg_state) sb.Append((19).ToString().PadLeft(pad_order) + " " + "State".PadRight(pad_name) + " " + field[18] + "\r\n");
			if (cfg_country) sb.Append((20).ToString().PadLeft(pad_order) + " " + "Country".PadRight(pad_name) + " " + field[19] + "\r\n");
			if (cfg_zip) sb.Append((21).ToString().PadLeft(pad_order) + " " + "Zip".PadRight(pad_name) + " " + field[20] + "\r\n");
			if (cfg_phone) sb.Append((22).ToString().PadLeft(pad_order) + " " + "Phone".PadRight(pad_name) + " " + field[21] + "\r\n");
			// skip 23 = "Fax"
			// skip 24 = "Email"
			// skip 25 = "Shipping First Name"
			// skip 26 = "Shipping Last Name"
			// skip 27 = "Shipping Company"
			// skip 28 = "Shipping Address"
			// skip 29 = "Shipping City"
			// skip 30 = "Shipping State"
			// skip 31 = "Shipping Zip"
			// skip 32 = "Shipping Country"
			// skip 33 = "Tax Amount"
			// skip 34 = "Duty Amount"
			// skip 35 = "Freight Amount"
			// skip 36 = "Tax Exempt Flag"
			// skip 37 = "PO Number"
			sb.Append((39).ToString().PadLeft(pad_order) + " " + "Card code response".PadRight(pad_name) + " " + field[38] + "\r\n");
			sb.Append((51).ToString().PadLeft(pad_order) + " " + "Account number".PadRight(pad_name) + " " + field[50] + "\r\n");
			sb.Append((52).ToString().PadLeft(pad_order) + " " + "Card type".PadRight(pad_name) + " " + field[51] + "\r\n");

			// A response code of 1 gives cleared state 2 and any other value gives 3, which the
			// code below treats as the error case.
			Int64 cleared_state = MyConvert.ToInt32(field[0]) == 1 ? 2 : 3;
			DateTime cleared_date = DateTime.Now;
			string cleared_by = signature;
			// Field 7, the transaction ID, is stored whatever the outcome.
			string cleared_number = field[6];
			string cleared_reason = String.Empty;
			if (cleared_state == 3) // if error
			{
				cleared_reason = field[3];
			}

			// Store

			d_payment["ClearedState"] = cleared_state;
			d_payment["DateCleared"] = cleared_date;
			d_payment["ClearedBy"] = cleared_by;
			d_payment["ClearedNumber"] = cleared_number;

			// On success ClearedReason is not written, so any reason already on the payment stays.
			if (cleared_state == 3)
			{
				d_payment["ClearedReason"] = cleared_reason;
			}

			// RawResponse keeps the whole reply as received, and ClearedCapture holds the text
			// summary built above.
			d_payment["RawRequest"] = logged_arguments;
			d_payment["RawResponse"] = raw_response;
			d_payment["ClearedCapture"] = sb.ToString();
		}
	}
}
