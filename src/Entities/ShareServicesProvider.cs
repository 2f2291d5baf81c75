using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

namespace FenmeTor.Entities
{
    /// <summary>
    /// Finds the share service packages exported (MEF) by the assemblies in the program's folder.
    /// </summary>
    public class ShareServicesProvider : IShareServicesProvider
    {
        public ShareServicesProvider()
        {
            var catalog = new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory);
            new CompositionContainer(catalog).ComposeParts(this);
        }

        [ImportMany]
        public IEnumerable<IShareServicePackage> AvailableServices { get; private set; }
    }
}
