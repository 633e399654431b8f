// Stands in for SMO's Microsoft.SqlServer.Management.Smo Server and Backup: the backup is sent as
// T-SQL (BACKUP DATABASE ... TO DISK) through System.Data.SqlClient.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Smo
{
    public enum BackupActionType { Database, Files, Log }

    public enum DeviceType { LogicalDevice, Tape, File, Pipe, VirtualDevice, Url }

    public enum BackupTruncateLogType { TruncateOnly, NoTruncate, Truncate }

    public class Server
    {
        public Server(ServerConnection serverConnection)
        {
            ConnectionContext = serverConnection;
        }

        public ServerConnection ConnectionContext { get; }
    }

    public class BackupDeviceList : List<string>
    {
        public void AddDevice(string name, DeviceType deviceType)
        {
            // This stub accepts only file devices. SMO's BackupDeviceList also takes logical,
            // tape, pipe, virtual and URL devices, but here those throw NotSupportedException.
            if (deviceType != DeviceType.File) throw new NotSupportedException("Only file devices are supported here.");
            Add(name);
        }
    }

    public class Backup
    {
        public BackupActionType Action { get; set; }
        public string Database { get; set; }
        public BackupDeviceList Devices { get; } = new BackupDeviceList();
        public string BackupSetName { get; set; }
        public string BackupSetDescription { get; set; }
        public bool Initialize { get; set; }
        public bool ContinueAfterError { get; set; }
        public bool Incremental { get; set; }
        public BackupTruncateLogType LogTruncation { get; set; }
        public bool FormatMedia { get; set; }

        /// <summary>
        /// Runs the backup on the server, as SMO does, and throws the server's error if it fails.
        /// </summary>
        public void SqlBackup(Server srv)
        {
            // SMO also runs log and file backups, but here they throw. Only a Database action
            // becomes a BACKUP DATABASE statement.
            if (Action != BackupActionType.Database) throw new NotSupportedException("Only database backups are supported here.");
            using (SqlConnection connection = new SqlConnection(srv.ConnectionContext.ConnectionString))
            using (SqlCommand command = new SqlCommand("", connection))
            {
                List<string> disks = new List<string>();
                for (int i = 0; i < Devices.Count; i++)
                {
                    disks.Add("DISK = @Device" + i);
                    command.Parameters.AddWithValue("@Device" + i, Devices[i]);
                }
                List<string> options = new List<string> { Initialize ? "INIT" : "NOINIT" };
                if (FormatMedia) options.Add("FORMAT");
                if (ContinueAfterError) options.Add("CONTINUE_AFTER_ERROR");
                if (Incremental) options.Add("DIFFERENTIAL");
                if (BackupSetName != null)
                {
                    options.Add("NAME = @Name");
                    command.Parameters.AddWithValue("@Name", BackupSetName);
                }
                if (BackupSetDescription != null)
                {
                    options.Add("DESCRIPTION = @Description");
                    command.Parameters.AddWithValue("@Description", BackupSetDescription);
                }
                command.CommandText = "BACKUP DATABASE [" + Database.Replace("]", "]]") + "] TO " +
                    string.Join(", ", disks) + " WITH " + string.Join(", ", options);
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }
}
