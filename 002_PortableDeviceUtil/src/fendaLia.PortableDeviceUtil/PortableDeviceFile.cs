/*
 * Subclasses PortableDeviceObject without adding members, passing the id and name unchanged to the
 * base constructor.
 */
namespace fendaLia.PortableDeviceUtil
{
    class PortableDeviceFile : PortableDeviceObject
    {
        public PortableDeviceFile(string id, string name)
            : base(id, name)
        {
        }
    }
}
