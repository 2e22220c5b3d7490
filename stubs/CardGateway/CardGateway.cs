/*
 * Stand-in for the card gateway that Library.AuthorizeNet.Capture posts to: takes the
 * authorize-and-capture form post (x_login, x_tran_key, x_amount, x_card_num, x_exp_date,
 * x_card_code, the cardholder fields) over HTTP on 127.0.0.1 and answers one comma-delimited line
 * of 52 fields, each wrapped in the x_encap_char that the post names, at the positions Capture
 * reads (1 response code, 3 reason code, 4 reason text, 5 authorization code, 6 AVS, 7 transaction
 * ID, 10 amount, 11 method, 12 type, 14-22 the cardholder fields echoed, 39 card code response,
 * 51 masked account number, 52 card type).
 * Response code 1 approves, 2 declines, 3 is an error:
 *   error    login or transaction key not the ones given (--login), amount not above 0, card number
 *            failing the Luhn check, card expired
 *   decline  the card number given with --decline (default 4222222222222), or an amount above
 *            --limit (default 10000.00)
 *   approve  anything else; each approval gets the next transaction ID and an authorization code.
 *
 * mono CardGateway.exe [--port 8740] [--login ID=KEY] [--decline NUMBER]... [--limit AMOUNT]
 * Each request and reply is printed on standard output.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace Stubs
{
    public class CardGateway
    {
        int port = 8740;
        string login = null, key = null;
        List<string> declined = new List<string>();
        decimal limit = 10000.00M;
        long last_id = 20000000;

        public static int Main(string[] args)
        {
            CardGateway g = new CardGateway();
            for (int i = 0; i < args.Length; i++)
            {
                string v = (i + 1 < args.Length) ? args[i + 1] : string.Empty;
                switch (args[i])
                {
                    case "--port": g.port = int.Parse(v); i++; break;
                    case "--login": g.login = v.Substring(0, v.IndexOf('=')); g.key = v.Substring(v.IndexOf('=') + 1); i++; break;
                    case "--decline": g.declined.Add(v); i++; break;
                    case "--limit": g.limit = decimal.Parse(v, CultureInfo.InvariantCulture); i++; break;
                    default: Console.Error.WriteLine("Unknown argument \"" + args[i] + "\""); return 2;
                }
            }
            if (g.declined.Count == 0) g.declined.Add("4222222222222");
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + g.port + "/");
            listener.Start();
            Console.WriteLine("CardGateway listening on http://127.0.0.1:" + g.port + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    string body = new StreamReader(context.Request.InputStream, Encoding.ASCII).ReadToEnd();
                    string reply = g.Answer(HttpUtility.ParseQueryString(body));
                    Console.WriteLine(DateTime.Now.ToString("s") + " " + reply);
                    byte[] bytes = Encoding.ASCII.GetBytes(reply);
                    context.Response.ContentType = "text/plain";
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e.Message);
                }
                context.Response.Close();
            }
        }

        /// <summary>The delimited reply to one form post.</summary>
        public string Answer(NameValueCollection f)
        {
            string number = f["x_card_num"] ?? string.Empty;
            decimal amount;
            bool has_amount = decimal.TryParse(f["x_amount"], NumberStyles.Number, CultureInfo.InvariantCulture, out amount);
            DateTime expire;
            bool has_expire = DateTime.TryParseExact(f["x_exp_date"], "MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out expire);

            int code = 1, reason = 1;
            string text = "This transaction has been approved.";
            if (string.IsNullOrEmpty(f["x_login"]) || string.IsNullOrEmpty(f["x_tran_key"])
                || (login != null && (f["x_login"] != login || f["x_tran_key"] != key)))
            { code = 3; reason = 13; text = "The merchant login ID or password is invalid or the account is inactive."; }
            else if (!has_amount || amount <= 0M)
            { code = 3; reason = 5; text = "A valid amount is required."; }
            else if (!Luhn(number))
            { code = 3; reason = 6; text = "The credit card number is invalid."; }
            else if (!has_expire || expire.AddMonths(1) <= DateTime.Today)
            { code = 3; reason = 8; text = "The credit card has expired."; }
            else if (declined.Contains(number) || amount > limit)
            { code = 2; reason = 2; text = "This transaction has been declined."; }

            string[] r = new string[52];
            for (int i = 0; i < r.Length; i++) r[i] = string.Empty;
            r[0] = code.ToString();
            r[1] = "1";
            r[2] = reason.ToString();
            r[3] = text;
            r[6] = (code == 3) ? "0" : (++last_id).ToString();
            r[4] = (code == 1) ? (last_id * 7919 % 0x1000000).ToString("X6") : string.Empty;
            r[5] = (code == 1) ? (string.IsNullOrEmpty(f["x_address"]) ? "P" : "Y") : "P";
            r[9] = f["x_amount"] ?? string.Empty;
            r[10] = f["x_method"] ?? string.Empty;
            r[11] = (f["x_type"] ?? string.Empty).ToLower();
            r[13] = f["x_first_name"] ?? string.Empty;
            r[14] = f["x_last_name"] ?? string.Empty;
            r[16] = f["x_address"] ?? string.Empty;
            r[17] = f["x_city"] ?? string.Empty;
            r[18] = f["x_state"] ?? string.Empty;
            r[19] = f["x_country"] ?? string.Empty;
            r[20] = f["x_zip"] ?? string.Empty;
            r[21] = f["x_phone"] ?? string.Empty;
            r[38] = string.IsNullOrEmpty(f["x_card_code"]) ? "P" : "M";
            r[50] = "XXXX" + ((number.Length >= 4) ? number.Substring(number.Length - 4) : number);
            r[51] = CardType(number);
            string encap = f["x_encap_char"] ?? string.Empty;
            return encap + string.Join(encap + "," + encap, r) + encap;
        }

        static bool Luhn(string number)
        {
            if (number.Length < 13 || number.Length > 19) return false;
            int sum = 0;
            for (int i = 0; i < number.Length; i++)
            {
                char c = number[number.Length - 1 - i];
                if (c < '0' || c > '9') return false;
                int d = c - '0';
                if (i % 2 == 1) { d *= 2; if (d > 9) d -= 9; }
                sum += d;
            }
            return sum % 10 == 0;
        }

        static string CardType(string number)
        {
            if (number.StartsWith("4")) return "Visa";
            if (number.StartsWith("5")) return "MasterCard";
            if (number.StartsWith("34") || number.StartsWith("37")) return "American Express";
            if (number.StartsWith("6011")) return "Discover";
            return "Unknown";
        }
    }
}
