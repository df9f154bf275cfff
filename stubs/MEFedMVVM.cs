// Stand-in for MEFedMVVM's ExportServiceAttribute (the library is not served by NuGet): a MEF
// export under the given contract type, so a CompositionContainer composes the service.
using System;
using System.ComponentModel.Composition;

namespace MEFedMVVM.ViewModelLocator
{
    public enum ServiceType
    {
        Runtime,
        DesignTime,
        Both,
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ExportServiceAttribute : ExportAttribute
    {
        public ExportServiceAttribute(ServiceType serviceType, Type contractType)
            : base(contractType)
        {
            ServiceType = serviceType;
        }

        public ServiceType ServiceType { get; private set; }
    }
}
