using System;

namespace FenmeTor.Entities
{
    /// <summary>
    /// A share service installed beside the program, found by <see cref="ShareServicesProvider"/>.
    /// </summary>
    public interface IShareServicePackage
    {
        Guid ServiceId { get; }
    }
}
