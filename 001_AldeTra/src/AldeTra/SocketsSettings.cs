/*
 * Holds production, dev and local socket addresses, ports and keep-alive values; CoreSettings
 * chooses among them by its Debug flags.
 */
using System;

namespace AldeTra
{
    [Serializable]
    public class SocketsSettings
    {
        public string ServerIp_Prod;
        public string ServerIp_Dev;
        public string ServerIp_Local;
        public int Port_Prod;
        public int Port_Dev;
        public int Port_Local;
        public int KeepAliveTime;
        public int KeepAliveTimeLocal;
        public string KeepAliveMsg = "ping";
        public string GemaCoreNoBroadcastPrefix = "&";

        public void SetData(string key, string value)
        {
            // Sets one field by its exact name and ignores unknown keys. Only five keys are
            // handled, so the Local address and port, KeepAliveTimeLocal and both message fields
            // cannot be set here. Numeric keys go through int.Parse, which throws on empty or
            // non-numeric text.
            switch (key)
            {
                case "ServerIp_Prod":
                    ServerIp_Prod = value;
                    break;
                case "Port_Prod":
                    Port_Prod = int.Parse(value);
                    break;
                case "ServerIp_Dev":
                    ServerIp_Dev = value;
                    break;
                case "Port_Dev":
                    Port_Dev = int.Parse(value);
                    break;
                case "KeepAliveTime":
                    KeepAliveTime = int.Parse(value);
                    break;
                default:
                    break;
            }
        }
    }
}
