/*
 * Stand-in for the mail server that DataNetWeb.WebEMail sends through: an SMTP sink on 127.0.0.1
 * that takes every message (EHLO/HELO, MAIL FROM, RCPT TO, DATA, RSET, NOOP, QUIT; no
 * authentication, no relaying) and stores each one as it came, headers and body, in a file
 * <n>.eml in its folder. Nothing is forwarded.
 *
 * mono MailSink.exe [--port 8725] [--dir DIR]     (DIR defaults to Mail/ beside this program)
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    public class MailSink
    {
        int port = 8725;
        string dir;
        int count;

        public static int Main(string[] args)
        {
            MailSink s = new MailSink();
            s.dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Mail");
            for (int i = 0; i < args.Length; i++)
            {
                string v = (i + 1 < args.Length) ? args[i + 1] : string.Empty;
                switch (args[i])
                {
                    case "--port": s.port = int.Parse(v); i++; break;
                    case "--dir": s.dir = Path.GetFullPath(v); i++; break;
                    default: Console.Error.WriteLine("Unknown argument \"" + args[i] + "\""); return 2;
                }
            }
            Directory.CreateDirectory(s.dir);
            TcpListener listener = new TcpListener(IPAddress.Loopback, s.port);
            listener.Start();
            Console.WriteLine("MailSink listening on 127.0.0.1:" + s.port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => s.Session(client)) { IsBackground = true }.Start();
            }
        }

        void Session(TcpClient client)
        {
            try
            {
                using (client)
                using (NetworkStream net = client.GetStream())
                {
                    StreamReader r = new StreamReader(net, Encoding.UTF8);
                    StreamWriter w = new StreamWriter(net, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
                    w.WriteLine("220 127.0.0.1 MailSink");
                    string from = string.Empty, to = string.Empty;
                    string line;
                    while ((line = r.ReadLine()) != null)
                    {
                        string verb = (line.Length >= 4 ? line.Substring(0, 4) : line).ToUpperInvariant();
                        switch (verb)
                        {
                            case "EHLO": w.WriteLine("250-127.0.0.1"); w.WriteLine("250 8BITMIME"); break;
                            case "HELO": w.WriteLine("250 127.0.0.1"); break;
                            case "MAIL": from = line.Substring(line.IndexOf(':') + 1).Trim(); w.WriteLine("250 OK"); break;
                            case "RCPT": to += line.Substring(line.IndexOf(':') + 1).Trim() + " "; w.WriteLine("250 OK"); break;
                            case "RSET": from = to = string.Empty; w.WriteLine("250 OK"); break;
                            case "NOOP": w.WriteLine("250 OK"); break;
                            case "QUIT": w.WriteLine("221 Bye"); return;
                            case "DATA":
                                w.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                                StringBuilder text = new StringBuilder();
                                while ((line = r.ReadLine()) != null && line != ".")
                                    text.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                                string file = Path.Combine(dir, Interlocked.Increment(ref count) + ".eml");
                                File.WriteAllText(file + ".part", text.ToString());
                                File.Move(file + ".part", file);
                                Console.WriteLine(DateTime.Now.ToString("s") + " " + from + " -> " + to.Trim() + " " + file);
                                from = to = string.Empty;
                                w.WriteLine("250 OK stored");
                                break;
                            default: w.WriteLine("502 Command not implemented"); break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
            }
        }
    }
}
