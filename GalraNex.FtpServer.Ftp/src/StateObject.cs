/*
 * Bundles an SslStream with an Exception field that starts as null.
 */
using System.Net.Security;

namespace GalraNex.FtpServer.Ftp
{
    class StateObject
    {
        public SslStream sslStream = null;
        public System.Exception ex = null;

        public StateObject(SslStream stream)
        {
            sslStream = stream;
        }
    }
}
