/*
 * Creates one connector for the given ClientLogin address and keeps exposing that same connector.
 */
namespace FenmeTor.Services
{
    public class GoogleReaderService : IGoogleReaderService
    {
        public GoogleReaderService(string clientLoginUrl)
        {
            Connector = new GoogleReaderConnector(clientLoginUrl);
        }

        public GoogleReaderConnector Connector { get; private set; }
    }
}
