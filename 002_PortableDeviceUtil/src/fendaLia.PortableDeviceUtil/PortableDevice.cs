using PortableDeviceApiLib;
using System;
using System.IO;
using System.Runtime.InteropServices;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace fendaLia.PortableDeviceUtil
{
    /// <summary>
    /// One portable device, reached through the Windows Portable Devices (WPD) API.
    /// </summary>
    class PortableDevice
    {
        private const string deviceObjectId = "DEVICE";
        private const uint streamRead = 0;

        private static readonly Guid objectProperties = new Guid("EF6B490D-5CD8-437A-AFFC-DA8B60EE4A3C");
        private static readonly Guid deviceProperties = new Guid("26D4979A-E643-4626-9E2B-736DC0C92FDC");
        private static _tagpropertykey keyParentId = new _tagpropertykey { fmtid = objectProperties, pid = 3 };
        private static _tagpropertykey keyName = new _tagpropertykey { fmtid = objectProperties, pid = 4 };
        private static _tagpropertykey keyContentType = new _tagpropertykey { fmtid = objectProperties, pid = 7 };
        private static _tagpropertykey keyOriginalFileName = new _tagpropertykey { fmtid = objectProperties, pid = 12 };
        private static _tagpropertykey keyProtocol = new _tagpropertykey { fmtid = deviceProperties, pid = 6 };
        private static _tagpropertykey keyFriendlyName = new _tagpropertykey { fmtid = deviceProperties, pid = 12 };
        private static _tagpropertykey keyResourceDefault = new _tagpropertykey { fmtid = new Guid("E81E79BE-34F0-41BF-B53F-F1A06AE87842"), pid = 0 };
        private static Guid contentTypeFolder = new Guid("27E2E392-A111-48E0-AB0C-E17705A05F85");
        private static Guid contentTypeFunctionalObject = new Guid("99ED0160-17FF-4C44-9D98-1D7A6F941921");

        private readonly string deviceId;
        private readonly PortableDeviceClass device = new PortableDeviceClass();
        private bool isConnected;

        public PortableDevice(string deviceId)
        {
            this.deviceId = deviceId;
            this.DeviceName = "";
            this.DeviceProtocol = "";
        }

        public string DeviceName { get; private set; }

        public string DeviceProtocol { get; private set; }

        /// <summary>
        /// Reads the name and the protocol of the device.
        /// </summary>
        public void DeviceInit()
        {
            this.Connect();
            var values = this.GetValues(deviceObjectId);
            values.GetStringValue(ref keyFriendlyName, out var name);
            values.GetStringValue(ref keyProtocol, out var protocol);
            this.DeviceName = name;
            this.DeviceProtocol = protocol;
            this.Disconnect();
        }

        public void Connect()
        {
            if (this.isConnected)
            {
                return;
            }
            var clientInfo = (IPortableDeviceValues)new PortableDeviceTypesLib.PortableDeviceValuesClass();
            this.device.Open(this.deviceId, clientInfo);
            this.isConnected = true;
        }

        public void Disconnect()
        {
            if (!this.isConnected)
            {
                return;
            }
            this.device.Close();
            this.isConnected = false;
        }

        /// <summary>
        /// Reads the objects below a start object: "" is the device, whose storages are all entered; below them each part
        /// of the path sequence picks the folder to enter; past it depthMax levels of at most widthMax objects are read.
        /// </summary>
        public PortableDeviceFolder GetContents(string startObjectId, int depthMax, int widthMax, string[] pathSequence)
        {
            var isDevice = String.IsNullOrEmpty(startObjectId);
            var startId = isDevice ? deviceObjectId : startObjectId;
            var root = new PortableDeviceFolder(startId, isDevice ? this.DeviceName : this.GetName(startId, true));

            this.GetContent(out var content);
            this.AddChildren(content, root, isDevice, 0, 0, depthMax, widthMax, pathSequence ?? new string[0]);
            return root;
        }

        public string CreateFolder(string parentId, string name)
        {
            var values = (IPortableDeviceValues)new PortableDeviceTypesLib.PortableDeviceValuesClass();
            values.SetStringValue(ref keyParentId, parentId);
            values.SetStringValue(ref keyName, name);
            values.SetGuidValue(ref keyContentType, ref contentTypeFolder);

            this.GetContent(out var content);
            string folderId = null;
            content.CreateObjectWithPropertiesOnly(values, ref folderId);
            return folderId;
        }

        /// <summary>
        /// Copies the data of a device file to a path.
        /// </summary>
        /// <returns>0, or below 0 on failure.</returns>
        public int DownloadFromDevice(string fileId, string path)
        {
            try
            {
                this.GetContent(out var content);
                content.Transfer(out var resources);
                uint bufferSize = 0;
                resources.GetStream(fileId, ref keyResourceDefault, streamRead, ref bufferSize, out var wpdStream);

                var source = (ComTypes.IStream)wpdStream;
                var buffer = new byte[Math.Max(bufferSize, 1024)];
                var readCount = Marshal.AllocHGlobal(sizeof(int));
                try
                {
                    using (var target = File.Create(path))
                    {
                        int read;
                        do
                        {
                            source.Read(buffer, buffer.Length, readCount);
                            read = Marshal.ReadInt32(readCount);
                            target.Write(buffer, 0, read);
                        }
                        while (read > 0);
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(readCount);
                }
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Copies a file into a device folder.
        /// </summary>
        /// <returns>0, or below 0 on failure.</returns>
        public int UploadToDevice(string parentId, string path)
        {
            try
            {
                var name = Path.GetFileName(path);
                var data = File.ReadAllBytes(path);
                var values = (IPortableDeviceValues)new PortableDeviceTypesLib.PortableDeviceValuesClass();
                values.SetStringValue(ref keyParentId, parentId);
                values.SetStringValue(ref keyName, name);
                values.SetStringValue(ref keyOriginalFileName, name);

                this.GetContent(out var content);
                uint bufferSize = 0;
                string cookie = null;
                content.CreateObjectWithPropertiesAndData(values, out var wpdStream, ref bufferSize, ref cookie);

                var target = (ComTypes.IStream)wpdStream;
                target.Write(data, data.Length, IntPtr.Zero);
                target.Commit(0);
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        private void AddChildren(IPortableDeviceContent content, PortableDeviceFolder parent, bool isDevice, int pathIdx, int depth, int depthMax, int widthMax, string[] pathSequence)
        {
            var isPathPart = !isDevice && pathIdx < pathSequence.Length;
            if (!isDevice && !isPathPart && depth >= depthMax)
            {
                return;
            }

            content.EnumObjects(0, parent.Id, null, out var objectIds);
            var count = 0;
            uint fetched = 1;
            while (fetched > 0 && (isDevice || isPathPart || count < widthMax))
            {
                objectIds.Next(1, out var objectId, ref fetched);
                if (fetched == 0)
                {
                    break;
                }

                var values = this.GetValues(objectId);
                values.GetGuidValue(ref keyContentType, out var contentType);
                var isFolder = contentType == contentTypeFolder || contentType == contentTypeFunctionalObject;
                var name = this.GetName(values, isFolder);

                if (isDevice || isPathPart)
                {
                    if (!isFolder || (isPathPart && !String.Equals(name, pathSequence[pathIdx], StringComparison.OrdinalIgnoreCase)))
                    {
                        continue;
                    }
                    var folder = new PortableDeviceFolder(objectId, name);
                    parent.Files.Add(folder);
                    this.AddChildren(content, folder, false, isDevice ? pathIdx : pathIdx + 1, depth, depthMax, widthMax, pathSequence);
                    continue;
                }

                count++;
                if (isFolder)
                {
                    var folder = new PortableDeviceFolder(objectId, name);
                    parent.Files.Add(folder);
                    this.AddChildren(content, folder, false, pathIdx, depth + 1, depthMax, widthMax, pathSequence);
                }
                else
                {
                    parent.Files.Add(new PortableDeviceFile(objectId, name));
                }
            }
        }

        private string GetName(string objectId, bool isFolder)
        {
            return this.GetName(this.GetValues(objectId), isFolder);
        }

        private string GetName(IPortableDeviceValues values, bool isFolder)
        {
            string name;
            if (isFolder)
            {
                values.GetStringValue(ref keyName, out name);
            }
            else
            {
                values.GetStringValue(ref keyOriginalFileName, out name);
            }
            return name;
        }

        private IPortableDeviceValues GetValues(string objectId)
        {
            this.GetContent(out var content);
            content.Properties(out var properties);
            properties.GetValues(objectId, null, out var values);
            return values;
        }

        private void GetContent(out IPortableDeviceContent content)
        {
            this.device.Content(out content);
        }
    }
}
