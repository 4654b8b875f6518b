using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace GalraNex.FtpServer.Tests
{
    /// <summary>
    /// A bare FTP client for the tests: sends command lines and reads whole replies, and moves data
    /// over passive connections.
    /// </summary>
    public class FtpTestClient : IDisposable
    {
        readonly TcpClient tcp;
        StreamReader reader;
        Stream stream;
        public string Greeting { get; }

        public FtpTestClient(int port)
        {
            tcp = new TcpClient("127.0.0.1", port);
            tcp.ReceiveTimeout = 20000;
            UseStream(tcp.GetStream());
            Greeting = ReadReply();
        }

        public void UseStream(Stream s)
        {
            stream = s;
            reader = new StreamReader(s, Encoding.UTF8);
        }

        public Stream Stream => stream;

        /// <summary>
        /// One reply; a multi-line one comes back with its lines joined by "\n"; null once closed.
        /// </summary>
        public string ReadReply()
        {
            string line = reader.ReadLine();
            if (line == null || line.Length < 4 || line[3] != '-') return line;
            StringBuilder all = new StringBuilder(line);
            do
            {
                line = reader.ReadLine();
                all.Append('\n').Append(line);
            } while (line != null && !line.StartsWith(all.ToString(0, 3) + " "));
            return all.ToString();
        }

        public string Send(string command)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(command + "\r\n");
            stream.Write(bytes, 0, bytes.Length);
            return ReadReply();
        }

        public string Login(string user, string password)
        {
            Send("USER " + user);
            return Send("PASS " + password);
        }

        /// <summary>
        /// Runs a command over a passive data connection, uploading the text when one is given;
        /// returns the text received, and the final reply (or the refusal) in reply.
        /// </summary>
        public string Transfer(string command, string upload, out string reply, Func<Stream, Stream> wrap = null)
        {
            string text = null;
            Match m = Regex.Match(Send("PASV"), @"\((\d+),(\d+),(\d+),(\d+),(\d+),(\d+)\)");
            using (TcpClient data = new TcpClient("127.0.0.1", int.Parse(m.Groups[5].Value) * 256 + int.Parse(m.Groups[6].Value)))
            {
                reply = Send(command);
                if (!reply.StartsWith("150")) return null;
                Stream s = wrap == null ? data.GetStream() : wrap(data.GetStream());
                if (upload != null)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(upload);
                    s.Write(bytes, 0, bytes.Length);
                }
                else text = new StreamReader(s).ReadToEnd();
                s.Close();
            }
            reply = ReadReply();
            return text;
        }

        public string Transfer(string command, string upload = null)
        {
            string reply;
            string text = Transfer(command, upload, out reply);
            return text ?? reply;
        }

        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose()
        {
            tcp.Close();
        }
    }
}
