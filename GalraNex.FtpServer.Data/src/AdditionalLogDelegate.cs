/*
 * Defines a callback signature receiving a sender and a text message.
 */
namespace GalraNex.FtpServer.Data
{
    public delegate void AdditionalLogDelegate(object sender, string msg);
}
