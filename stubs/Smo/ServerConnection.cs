// Stands in for SMO's Microsoft.SqlServer.Management.Common.ServerConnection (the real SMO's
// Microsoft.Data.SqlClient needs a native network library that doesn't exist for Mono on Linux).
using System.Configuration;
using System.Data.SqlClient;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        /// <summary>
        /// A connection to serverInstance as login. Here the only server is the one in the program's
        /// connectionString app setting, so that is where the name is reached; the login and
        /// password replace the setting's own when given.
        /// </summary>
        public ServerConnection(string serverInstance, string login, string password)
        {
            ServerInstance = serverInstance;
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(ConfigurationManager.AppSettings["connectionString"] ?? "Data Source=" + serverInstance);
            if (!string.IsNullOrEmpty(login))
            {
                builder.UserID = login;
                builder.Password = password ?? "";
            }
            ConnectionString = builder.ConnectionString;
        }

        public string ServerInstance { get; }

        public string ConnectionString { get; }
    }
}
