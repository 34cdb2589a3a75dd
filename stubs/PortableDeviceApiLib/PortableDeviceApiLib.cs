// Stand-in for the COM interop of the Windows Portable Devices (WPD) API (PortableDeviceApiLib and
// PortableDeviceTypesLib), which exists on Windows only. It holds just the types and members that
// PortableDeviceUtil calls. It serves folders as devices: each sub-folder of the folder named by the
// environment variable PORTABLE_DEVICE_ROOT is one connected MTP device (the folder name is its
// friendly name); its sub-folders are the storages, their files and folders the device's objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace PortableDeviceApiLib
{
    public struct _tagpropertykey
    {
        public Guid fmtid;
        public uint pid;
    }

    public interface IPortableDeviceValues
    {
        void GetStringValue(ref _tagpropertykey key, out string pValue);
        void GetGuidValue(ref _tagpropertykey key, out Guid pValue);
        void SetStringValue(ref _tagpropertykey key, string Value);
        void SetGuidValue(ref _tagpropertykey key, ref Guid Value);
    }

    public interface IPortableDeviceKeyCollection
    {
    }

    public interface IStream
    {
    }

    public interface IEnumPortableDeviceObjectIDs
    {
        void Next(uint cObjects, out string pObjIDs, ref uint pcFetched);
    }

    public interface IPortableDeviceProperties
    {
        void GetValues(string pszObjectID, IPortableDeviceKeyCollection pKeys, out IPortableDeviceValues ppValues);
    }

    public interface IPortableDeviceResources
    {
        void GetStream(string pszObjectID, ref _tagpropertykey key, uint dwMode, ref uint pdwOptimalBufferSize, out IStream ppStream);
    }

    public interface IPortableDeviceContent
    {
        void EnumObjects(uint dwFlags, string pszParentObjectID, IPortableDeviceValues pFilter, out IEnumPortableDeviceObjectIDs ppEnum);
        void Properties(out IPortableDeviceProperties ppProperties);
        void Transfer(out IPortableDeviceResources ppResources);
        void CreateObjectWithPropertiesOnly(IPortableDeviceValues pValues, ref string ppszObjectID);
        void CreateObjectWithPropertiesAndData(IPortableDeviceValues pValues, out IStream ppData, ref uint pdwOptimalWriteBufferSize, ref string ppszCookie);
    }

    public class PortableDeviceManagerClass
    {
        public void RefreshDeviceList()
        {
        }

        public void GetDevices(string[] pPnPDeviceIDs, ref uint pcPnPDeviceIDs)
        {
            var root = Environment.GetEnvironmentVariable("PORTABLE_DEVICE_ROOT");
            var devices = string.IsNullOrEmpty(root) || !Directory.Exists(root)
                ? new string[0]
                : Directory.GetDirectories(root).OrderBy(d => d, StringComparer.Ordinal).ToArray();
            if (pPnPDeviceIDs != null)
            {
                Array.Copy(devices, pPnPDeviceIDs, Math.Min(devices.Length, (int)pcPnPDeviceIDs));
            }
            pcPnPDeviceIDs = (uint)devices.Length;
        }
    }

    public class PortableDeviceClass
    {
        private DeviceContent content;

        public void Open(string pszPnPDeviceID, IPortableDeviceValues pClientInfo)
        {
            if (!Directory.Exists(pszPnPDeviceID))
            {
                throw new COMException("Device not connected: " + pszPnPDeviceID);
            }
            this.content = new DeviceContent(pszPnPDeviceID);
        }

        public void Close()
        {
            this.content = null;
        }

        public void Content(out IPortableDeviceContent ppContent)
        {
            ppContent = this.content ?? throw new COMException("Device not open.");
        }
    }

    /// <summary>
    /// The objects of one device: "DEVICE" is the device object, every other object id is a flat token for a path.
    /// </summary>
    internal class DeviceContent : IPortableDeviceContent, IPortableDeviceProperties, IPortableDeviceResources
    {
        private static readonly Dictionary<string, string> pathOfId = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> idOfPath = new Dictionary<string, string>();

        private readonly string deviceDir;

        public DeviceContent(string deviceDir)
        {
            this.deviceDir = Path.GetFullPath(deviceDir);
        }

        public void EnumObjects(uint dwFlags, string pszParentObjectID, IPortableDeviceValues pFilter, out IEnumPortableDeviceObjectIDs ppEnum)
        {
            var dir = this.GetPath(pszParentObjectID);
            var children = Directory.Exists(dir)
                ? Directory.GetFileSystemEntries(dir).OrderBy(e => e, StringComparer.Ordinal).Select(GetId)
                : Enumerable.Empty<string>();
            ppEnum = new ObjectIdEnumerator(children);
        }

        public void Properties(out IPortableDeviceProperties ppProperties)
        {
            ppProperties = this;
        }

        public void Transfer(out IPortableDeviceResources ppResources)
        {
            ppResources = this;
        }

        public void GetValues(string pszObjectID, IPortableDeviceKeyCollection pKeys, out IPortableDeviceValues ppValues)
        {
            var path = this.GetPath(pszObjectID);
            var values = new PortableDeviceTypesLib.PortableDeviceValuesClass();
            values.Strings[WpdKeys.ObjectName] = pszObjectID == WpdKeys.DeviceObjectId ? Path.GetFileName(this.deviceDir) : Path.GetFileName(path);
            values.Strings[WpdKeys.ObjectOriginalFileName] = Path.GetFileName(path);
            values.Strings[WpdKeys.DeviceFriendlyName] = Path.GetFileName(this.deviceDir);
            values.Strings[WpdKeys.DeviceProtocol] = "MTP: 1.00";
            var parent = Path.GetDirectoryName(path);
            values.Guids[WpdKeys.ObjectContentType] = File.Exists(path) ? WpdKeys.ContentTypeGenericFile
                : pszObjectID == WpdKeys.DeviceObjectId || string.Equals(parent, this.deviceDir, StringComparison.Ordinal) ? WpdKeys.ContentTypeFunctionalObject
                : WpdKeys.ContentTypeFolder;
            if (!File.Exists(path) && !Directory.Exists(path))
            {
                throw new COMException("Object not found: " + pszObjectID);
            }
            ppValues = values;
        }

        public void GetStream(string pszObjectID, ref _tagpropertykey key, uint dwMode, ref uint pdwOptimalBufferSize, out IStream ppStream)
        {
            ppStream = new DeviceStream(File.OpenRead(this.GetPath(pszObjectID)));
            pdwOptimalBufferSize = 4096;
        }

        public void CreateObjectWithPropertiesOnly(IPortableDeviceValues pValues, ref string ppszObjectID)
        {
            var path = this.GetNewObjectPath(pValues, WpdKeys.ObjectName);
            Directory.CreateDirectory(path);
            ppszObjectID = GetId(path);
        }

        public void CreateObjectWithPropertiesAndData(IPortableDeviceValues pValues, out IStream ppData, ref uint pdwOptimalWriteBufferSize, ref string ppszCookie)
        {
            var path = this.GetNewObjectPath(pValues, WpdKeys.ObjectOriginalFileName);
            ppData = new DeviceStream(File.Create(path));
            pdwOptimalWriteBufferSize = 4096;
            ppszCookie = GetId(path);
        }

        private string GetNewObjectPath(IPortableDeviceValues values, _tagpropertykey nameKey)
        {
            var parentKey = WpdKeys.ObjectParentId;
            values.GetStringValue(ref parentKey, out var parentId);
            values.GetStringValue(ref nameKey, out var name);
            var parentDir = this.GetPath(parentId);
            if (!Directory.Exists(parentDir) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name == "." || name == "..")
            {
                throw new COMException("Object can't be created: " + name);
            }
            return Path.Combine(parentDir, name);
        }

        private string GetPath(string objectId)
        {
            if (objectId == WpdKeys.DeviceObjectId)
            {
                return this.deviceDir;
            }
            lock (pathOfId)
            {
                if (objectId != null && pathOfId.TryGetValue(objectId, out var path)
                    && path.StartsWith(this.deviceDir + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                {
                    return path;
                }
            }
            throw new COMException("Object not found: " + objectId);
        }

        private static string GetId(string path)
        {
            lock (pathOfId)
            {
                if (!idOfPath.TryGetValue(path, out var id))
                {
                    id = "o" + (pathOfId.Count + 1).ToString("X");
                    idOfPath.Add(path, id);
                    pathOfId.Add(id, path);
                }
                return id;
            }
        }
    }

    internal class ObjectIdEnumerator : IEnumPortableDeviceObjectIDs
    {
        private readonly IEnumerator<string> ids;

        public ObjectIdEnumerator(IEnumerable<string> ids)
        {
            this.ids = ids.ToList().GetEnumerator();
        }

        public void Next(uint cObjects, out string pObjIDs, ref uint pcFetched)
        {
            pcFetched = this.ids.MoveNext() ? 1u : 0u;
            pObjIDs = pcFetched > 0 ? this.ids.Current : null;
        }
    }

    /// <summary>
    /// An object's data, read or written as the WPD stream that callers use through ComTypes.IStream.
    /// </summary>
    internal class DeviceStream : IStream, ComTypes.IStream
    {
        private readonly Stream stream;

        public DeviceStream(Stream stream)
        {
            this.stream = stream;
        }

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            var read = this.stream.Read(pv, 0, cb);
            if (read == 0)
            {
                this.stream.Dispose();
            }
            Marshal.WriteInt32(pcbRead, read);
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            this.stream.Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero)
            {
                Marshal.WriteInt32(pcbWritten, cb);
            }
        }

        public void Commit(int grfCommitFlags)
        {
            this.stream.Dispose();
        }

        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) { throw new NotSupportedException(); }
        public void SetSize(long libNewSize) { throw new NotSupportedException(); }
        public void CopyTo(ComTypes.IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotSupportedException(); }
        public void Revert() { throw new NotSupportedException(); }
        public void LockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
        public void UnlockRegion(long libOffset, long cb, int dwLockType) { throw new NotSupportedException(); }
        public void Stat(out ComTypes.STATSTG pstatstg, int grfStatFlag) { throw new NotSupportedException(); }
        public void Clone(out ComTypes.IStream ppstm) { throw new NotSupportedException(); }
    }

    /// <summary>
    /// The WPD property keys and content types that the stand-in answers (values of the Windows SDK's PortableDevice.h).
    /// </summary>
    internal static class WpdKeys
    {
        public const string DeviceObjectId = "DEVICE";
        private static readonly Guid objectProperties = new Guid("EF6B490D-5CD8-437A-AFFC-DA8B60EE4A3C");
        private static readonly Guid deviceProperties = new Guid("26D4979A-E643-4626-9E2B-736DC0C92FDC");
        public static readonly _tagpropertykey ObjectParentId = new _tagpropertykey { fmtid = objectProperties, pid = 3 };
        public static readonly _tagpropertykey ObjectName = new _tagpropertykey { fmtid = objectProperties, pid = 4 };
        public static readonly _tagpropertykey ObjectContentType = new _tagpropertykey { fmtid = objectProperties, pid = 7 };
        public static readonly _tagpropertykey ObjectOriginalFileName = new _tagpropertykey { fmtid = objectProperties, pid = 12 };
        public static readonly _tagpropertykey DeviceProtocol = new _tagpropertykey { fmtid = deviceProperties, pid = 6 };
        public static readonly _tagpropertykey DeviceFriendlyName = new _tagpropertykey { fmtid = deviceProperties, pid = 12 };
        public static readonly Guid ContentTypeFunctionalObject = new Guid("99ED0160-17FF-4C44-9D98-1D7A6F941921");
        public static readonly Guid ContentTypeFolder = new Guid("27E2E392-A111-48E0-AB0C-E17705A05F85");
        public static readonly Guid ContentTypeGenericFile = new Guid("0085E0A6-8D34-45D7-BC5C-447E59C73D48");
    }
}

namespace PortableDeviceTypesLib
{
    using PortableDeviceApiLib;

    public class PortableDeviceValuesClass : IPortableDeviceValues
    {
        internal readonly Dictionary<_tagpropertykey, string> Strings = new Dictionary<_tagpropertykey, string>();
        internal readonly Dictionary<_tagpropertykey, Guid> Guids = new Dictionary<_tagpropertykey, Guid>();

        public void GetStringValue(ref _tagpropertykey key, out string pValue)
        {
            if (!this.Strings.TryGetValue(key, out pValue))
            {
                throw new COMException("Property not found.");
            }
        }

        public void GetGuidValue(ref _tagpropertykey key, out Guid pValue)
        {
            if (!this.Guids.TryGetValue(key, out pValue))
            {
                throw new COMException("Property not found.");
            }
        }

        public void SetStringValue(ref _tagpropertykey key, string Value)
        {
            this.Strings[key] = Value;
        }

        public void SetGuidValue(ref _tagpropertykey key, ref Guid Value)
        {
            this.Guids[key] = Value;
        }
    }
}
