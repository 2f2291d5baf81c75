/*
 * Exposes the connector through which a sign-in is made.
 */
namespace FenmeTor.Services
{
    public interface IGoogleReaderService
    {
        GoogleReaderConnector Connector { get; }
    }
}
