/*
 * Holds the host, port, timeouts, log prefix, app version and log switch that the client uses to
 * build its ws URI and gate its console output. Both constructors route through SetData, so each
 * field is assigned in one place.
 */
namespace AldeTra
{
    /// <summary>
    /// Class that holds config data to connect to Moss websockets server
    /// </summary>
    public class MossConfigData
    {
        public string host;
        /// <summary>
        /// -1 marks an unset port; the client's validation rejects a config with this port or an
        /// empty host.
        /// </summary>
        public int port = -1;
        public float socketTimeout = 0f;
        public float socketPongTimeout = 0f;
        public string mossName = "Moss";
        /// <summary>
        /// Sent as text in the version check; an ERROR reply closes the socket.
        /// </summary>
        public long appVersion = 0;
        public bool doLogs = false;

        /// <summary>
        /// Feeds the field defaults back through SetData, leaving host null and port -1, so the
        /// config fails validation until SetData is given real values.
        /// </summary>
        public MossConfigData()
        {
            SetData(host, port, socketTimeout, socketPongTimeout, mossName, appVersion, doLogs);
        }
        public MossConfigData(string host, int port, float socketTimeout = 0f, float socketPongTimeout = 0f, string mossName = "Moss", long appVersion = 0, bool doLogs = false)
        {
            SetData(host, port, socketTimeout, socketPongTimeout, mossName, appVersion, doLogs);
        }

        public void SetData(string host, int port, float socketTimeout = 0f, float socketPongTimeout = 0f, string mossName = "Moss", long appVersion = 0, bool doLogs = false)
        {
            this.host = host;
            this.port = port;
            this.socketTimeout = socketTimeout;
            this.socketPongTimeout = socketPongTimeout;
            this.mossName = mossName;
            this.appVersion = appVersion;
            this.doLogs = doLogs;
        }
        public override string ToString() => "host:" + host + ":" + port + " socketTimeout: " + socketTimeout + " socketPongTimeout:" + socketPongTimeout + " mossName:" + mossName + " app version: " + appVersion+ " doLogs: " + doLogs;
    }
}
