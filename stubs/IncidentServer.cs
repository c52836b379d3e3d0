// Stand-in for the incident server that GliderTell uploads its report to. It takes a POST to
// /Incident.aspx (also when reached as a proxy, with the full URL in the request line), stores the
// body as <folder>/<ID>.txt and answers 200 with the new ID as the whole body. Anything else gets
// 404. Usage: mono IncidentServer.exe PORT FOLDER
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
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

            while (true)
            {
                using (TcpClient Client = Listener.AcceptTcpClient())
                {
                    Serve(Client.GetStream(), Folder);
                }
            }
        }

        private static void Serve(NetworkStream Stream, string Folder)
        {
            string[] RequestLine = ReadLine(Stream).Split(' ');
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
            if (RequestLine[0] != "POST" || Target != "/Incident.aspx")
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

        private static string ReadLine(NetworkStream Stream)
        {
            StringBuilder Line = new StringBuilder();
            int Byte;
            while ((Byte = Stream.ReadByte()) != -1 && Byte != '\n')
            {
                if (Byte != '\r') { Line.Append((char)Byte); }
            }
            return Line.ToString();
        }

        private static void Answer(NetworkStream Stream, string Status, string Body)
        {
            byte[] Bytes = Encoding.ASCII.GetBytes("HTTP/1.1 " + Status + "\r\nContent-Length: " + Body.Length + "\r\nConnection: close\r\n\r\n" + Body);
            Stream.Write(Bytes, 0, Bytes.Length);
        }
    }
}
