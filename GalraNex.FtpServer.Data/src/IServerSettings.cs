/*
 * Declares a settings contract of text values, two flags, a start time, a read-only expiry time
 * and a wipe operation.
 */
using System;

namespace GalraNex.FtpServer.Data
{
    public interface IServerSettings
    {
        string ConnectionString { get; set; }
        string ProgramPath { get; set; }
        string LogPath { get; set; }
        string License { get; set; }
        string SqlInstance { get; set; }

        DateTime Started { get; set; }
        DateTime Expires { get; }

        bool SqLite { get; set; }
        bool UsePipes { get; set; }

        void Wipe();
    }
}
