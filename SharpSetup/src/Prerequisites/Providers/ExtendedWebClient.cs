using System.Net;

namespace SharpSetup.Prerequisites.Providers
{
    /// <summary>
    /// The web client that file downloads use.
    /// </summary>
    public class ExtendedWebClient : WebClient
    {
    }
}
