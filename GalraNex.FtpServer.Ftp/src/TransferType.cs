/*
 * Lists the two FTP data transfer modes: ASCII text and binary.
 */
namespace GalraNex.FtpServer.Ftp
{
    internal enum TransferType
    {
        ASCII,
        Binary
    };
}
