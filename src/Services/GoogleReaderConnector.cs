using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace FenmeTor.Services
{
    /// <summary>
    /// Signs in through the ClientLogin service at the configured address.
    /// </summary>
    public class GoogleReaderConnector
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly string _clientLoginUrl;

        public GoogleReaderConnector(string clientLoginUrl)
        {
            _clientLoginUrl = clientLoginUrl;
        }

        /// <summary>
        /// The Auth value of the last successful sign-in.
        /// </summary>
        public string AuthToken { get; private set; }

        /// <summary>
        /// Throws when the service refuses the account or its answer holds no Auth line.
        /// </summary>
        public async Task Connect(string userName, string password)
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
                                                 {
                                                     { "Email", userName },
                                                     { "Passwd", password },
                                                     { "service", "reader" },
                                                     { "accountType", "GOOGLE" },
                                                     { "source", "FenmeTor" }
                                                 });
            using (HttpResponseMessage response = await Client.PostAsync(_clientLoginUrl, form))
            {
                response.EnsureSuccessStatusCode();
                string answer = await response.Content.ReadAsStringAsync();
                AuthToken = answer.Split('\n').Select(l => l.Trim())
                                  .First(l => l.StartsWith("Auth=")).Substring("Auth=".Length);
            }
        }
    }
}
