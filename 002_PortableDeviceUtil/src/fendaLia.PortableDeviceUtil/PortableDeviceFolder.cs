using System.Collections.Generic;

namespace fendaLia.PortableDeviceUtil
{
    class PortableDeviceFolder : PortableDeviceObject
    {
        public PortableDeviceFolder(string id, string name)
            : base(id, name)
        {
            this.Files = new List<PortableDeviceObject>();
        }

        public IList<PortableDeviceObject> Files { get; private set; }
    }
}
