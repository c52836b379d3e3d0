// Stand-in for the incident server that GliderTell uploads its report to. Reached as a proxy, it
// opens the CONNECT tunnel itself and speaks TLS in it with incident.pfx (beside the exe; made by
// certificate.sh). It takes a POST to /Incident.aspx over TLS only, stores the body as
// <folder>/<ID>.txt and answers 200 with the new ID as the whole body. Anything else gets 404.
// Usage: mono IncidentServer.exe PORT FOLDER
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace GliderTell.Stubs
{
    static class IncidentServer
    {
        static void Main(string[] Args)
        {
            string Folder = Args[1];
            Directory.CreateDirectory(Folder);
            TcpListener Listener = new TcpListener(IPAddress.Loopback, int.Parse(Args[0]));
            Listener.Start();
            X509Certificate2 Certificate = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "incident.pfx"), "");

            while (true)
            {
                using (TcpClient Client = Listener.AcceptTcpClient())
                {
                    try
                    {
                        Serve(Client.GetStream(), Folder, Certificate);
                    }
                    catch (Exception Error)
                    {
                        // A client that drops the connection or refuses the certificate ends only
                        // its own request.
                        Console.Error.WriteLine(Error.Message);
                    }
                }
            }
        }

        private static void Serve(Stream Stream, string Folder, X509Certificate2 Certificate)
        {
            string[] RequestLine = ReadLine(Stream).Split(' ');
            // Through a proxy, an https client asks for a tunnel first and then speaks TLS in it.
            bool Secure = RequestLine[0] == "CONNECT";
            if (Secure)
            {
                while (ReadLine(Stream) != "") { }
                byte[] Established = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
                Stream.Write(Established, 0, Established.Length);
                SslStream Tls = new SslStream(Stream);
                Tls.AuthenticateAsServer(Certificate);
                Stream = Tls;
                RequestLine = ReadLine(Stream).Split(' ');
            }
            int Length = 0;
            string Header;
            while ((Header = ReadLine(Stream)) != "")
            {
                int Colon = Header.IndexOf(':');
                if (Colon > 0 && String.Compare(Header.Substring(0, Colon).Trim(), "Content-Length", true) == 0)
                {
                    Length = int.Parse(Header.Substring(Colon + 1).Trim());
                }
            }

            byte[] Body = new byte[Length];
            int Read = 0;
            while (Read < Length)
            {
                int Count = Stream.Read(Body, Read, Length - Read);
                if (Count == 0) { break; }
                Read += Count;
            }

            // A proxy's request line holds the full URL, a server's only the path.
            string Target = RequestLine.Length > 1 ? new Uri(new Uri("http://localhost"), RequestLine[1]).AbsolutePath : "";
            // The incident server takes reports over https only.
            if (!Secure || RequestLine[0] != "POST" || Target != "/Incident.aspx")
            {
                Answer(Stream, "404 Not Found", "");
                return;
            }

            // A new ID every time: the first number not yet stored.
            int ID = 1;
            while (File.Exists(Path.Combine(Folder, ID + ".txt"))) { ID++; }
            File.WriteAllBytes(Path.Combine(Folder, ID + ".txt"), Body);
            Answer(Stream, "200 OK", ID.ToString());
        }

        private static string ReadLine(Stream Stream)
        {
            StringBuilder Line = new StringBuilder();
            int Byte;
            while ((Byte = Stream.ReadByte()) != -1 && Byte != '\n')
            {
                if (Byte != '\r') { Line.Append((char)Byte); }
            }
            return Line.ToString();
        }

        private static void Answer(Stream Stream, string Status, string Body)
        {
            byte[] Bytes = Encoding.ASCII.GetBytes("HTTP/1.1 " + Status + "\r\nContent-Length: " + Body.Length + "\r\nConnection: close\r\n\r\n" + Body);
            Stream.Write(Bytes, 0, Bytes.Length);
        }
    }
}
