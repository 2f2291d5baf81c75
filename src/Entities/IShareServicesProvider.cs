/*
 * Declares the source of the share service packages the program can offer.
 */
using System.Collections.Generic;

namespace FenmeTor.Entities
{
    public interface IShareServicesProvider
    {
        IEnumerable<IShareServicePackage> AvailableServices { get; }
    }
}
