/*
 * Constants for the Gaur Tools server's port and firewall exception name.
 */
namespace MinervaLib.Utils
{
    public class Server
    {
        public const int GaurToolsServerPort = 16000;
        public const string GaurToolsServerFirewallExceptionName = "Gaur Tools Server";
    }
}
