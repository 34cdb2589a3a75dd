using PortableDeviceApiLib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace fendaLia.PortableDeviceUtil
{
    public class PortableDeviceUtil
    {
        private readonly string errNone = "";
        private readonly string sepDir = "/";

        private readonly List<PortableDevice> devices = new List<PortableDevice>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public PortableDeviceUtil()
        {
            ErrorMessage = "";
        }

        /// <summary>
        /// Initialization, get all available devices.
        /// </summary>
        /// <returns>The number of available devices.</returns>
        public int Init()
        {
            ErrorMessage = this.ErrorNone;

            this.InitializeDeviceList(devices);

            return devices.Count;
        }

        /// <summary>
        /// Accessor for internal error string in case of no errors.
        /// </summary>
        public string ErrorNone
        {
            get
            {
                return errNone;
            }
        }

        /// <summary>
        /// An error message.
        /// </summary>
        public string ErrorMessage
        {
            get;
            set;
        }

        /// <summary>
        /// The number of MTP devices.
        /// </summary>
        public int DeviceCount
        {
            get
            {
                return devices.Count;
            }
        }

        /// <summary>
        /// Get the device name by index.
        /// </summary>
        /// <param name="index">The device list index.</param>
        /// <returns>The device name.</returns>
        public string this[int index]
        {
            get
            {
                return devices[index].DeviceName;
            }
        }

        /// <summary>
        /// Accessor for internal directory name symbol for file lists in case of no errors.
        /// </summary>
        public string DirectoryMarker
        {
            get
            {
                return this.sepDir;
            }
        }

        /// <summary>
        /// Read a list of file paths and related ids. id->file path
        /// </summary>
        /// <param name="deviceIdx">Device list index.</param>
        /// <param name="startObjectId">Start folder id. use empty string fo root folder.</param>
        /// <param name="depthMax">The maximum depth of search.</param>
        /// <param name="widthMax">The maximum number of files per directory.</param>
        /// <param name="pathFragment">Filter files or directories. Don't use start and end markers ('/').</param>
        /// <returns>An id based list of file names returned.</returns>
        public IDictionary<string, string> ReadFileList(int deviceIdx = 0, string startObjectId = "", int depthMax = int.MaxValue, int widthMax = int.MaxValue, string pathFragment = "")
        {
            if (this.ErrorMessage != this.ErrorNone)
            {
                return new Dictionary<string, string>();
            }

            if ((deviceIdx < 0) || (deviceIdx >= devices.Count))
            {
                return new Dictionary<string, string>();
            }

            return ReadFileList(devices[deviceIdx], startObjectId, depthMax, widthMax, pathFragment);
        }

        /// <summary>
        /// Creates a new folder and returns the related folder id.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to add the new folder to.</param>
        /// <param name="newFolderName">The new folder name.</param>
        /// <param name="deviceIdx">Device list index.</param>
        /// <returns></returns>
        public string CreateFolder(string parentFolderId, string newFolderName, int deviceIdx = 0)
        {
            if (this.ErrorMessage != this.ErrorNone)
            {
                return "";
            }

            if ((deviceIdx < 0) || (deviceIdx >= devices.Count))
            {
                return "";
            }

            return CreateFolder(parentFolderId, newFolderName, devices[deviceIdx]);
        }

        /// <summary>
        /// Downloads a file from the device.
        /// </summary>
        /// <param name="fileId">The device file id.</param>
        /// <param name="saveToPath">The path to save the file to.</param>
        /// <param name="deviceIdx">Device list index.</param>
        public void DownloadFile(string fileId, string saveToPath, int deviceIdx = 0)
        {
            if (this.ErrorMessage != this.ErrorNone)
            {
                return;
            }


            if ((deviceIdx < 0) || (deviceIdx >= devices.Count))
            {
                return;
            }


            DownloadFile(fileId, saveToPath, devices[deviceIdx]);
        }

        /// <summary>
        /// Uploads a file to the device.
        /// </summary>
        /// <param name="parentFolderId">The device folder id to upload the file to.</param>
        /// <param name="loadFromPath">The file to upload.</param>
        public void UploadFile(string parentFolderId, string loadFromPath, int deviceIdx = 0)
        {
            if (this.ErrorMessage != this.ErrorNone)
            {
                return;
            }

            if ((deviceIdx < 0) || (deviceIdx >= devices.Count))
            {
                return;
            }

            UploadFile(parentFolderId, loadFromPath, devices[deviceIdx]);
        }

        /// <summary>
        /// Get all available PMTP devices.
        /// </summary>
        /// <param name="devices">The reteived devices.</param>
        private void InitializeDeviceList(IList<PortableDevice> devices)
        {
            devices.Clear();

            try
            {
                PortableDeviceManagerClass lowLevelDeviceManager = new PortableDeviceManagerClass();

                lowLevelDeviceManager.RefreshDeviceList();

                uint lowLevelDeviceListCount = 0;

                lowLevelDeviceManager.GetDevices(null, ref lowLevelDeviceListCount);

                string[] lowLevelDeviceIdList = new string[lowLevelDeviceListCount];

                lowLevelDeviceManager.GetDevices(lowLevelDeviceIdList, ref lowLevelDeviceListCount);

                foreach (string lowLevelDeviceId in lowLevelDeviceIdList)
                {
                    PortableDevice device = new PortableDevice(lowLevelDeviceId);
                    device.DeviceInit();

                    if (device.DeviceProtocol.StartsWith("MTP", StringComparison.OrdinalIgnoreCase))
                    {
                        devices.Add(device);
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
        }

        /// <summary>
        /// Read a list of file paths and related ids.
        /// </summary>
        /// <param name="device">The Android device.</param>
        /// <param name="startObjectId">Start folder id. use empty string for root folder.</param>
        /// <param name="depthMax">The maximum depth of search.</param>
        /// <param name="widthMax">The maximum number of files per directory.</param>
        /// <param name="pathFragment">Filter files or directories. Don't use start and end markers ('/')</param>
        /// <returns>A dictionary of id and file name path.</returns>
        private IDictionary<string, string> ReadFileList(PortableDevice device, string startObjectId, int depthMax, int widthMax, string pathFragment)
        {
            Dictionary<string, string> fileList = new Dictionary<string, string>();

            try
            {
                string[] pathSequence = null;

                if (!String.IsNullOrWhiteSpace(pathFragment))
                {
                    pathSequence = pathFragment.Split(new string[] { this.sepDir }, StringSplitOptions.RemoveEmptyEntries);
                }

                device.Connect();

                PortableDeviceFolder rootFolder = device.GetContents(startObjectId, depthMax, widthMax, pathSequence);

                string currPath = rootFolder.Name + this.sepDir;

                AddFiles(rootFolder, currPath, fileList, pathFragment);
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
            finally
            {
                device.Disconnect();
            }

            return fileList;
        }

        /// <summary>
        /// Create a list of file paths and related ids.
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="currPath"></param>
        /// <param name="fileList"></param>
        /// <param name="pathFragment"></param>
        private void AddFiles(PortableDeviceFolder folder, string currPath, IDictionary<string, string> fileList, string pathFragment)
        {
            foreach (PortableDeviceObject deviceObject in folder.Files)
            {
                string objectPath = currPath + deviceObject.Name;
                string objectId = deviceObject.Id;

                if (deviceObject is PortableDeviceFolder)
                {
                    objectPath += this.sepDir;
                    fileList.Add(objectId, objectPath);
                    AddFiles((PortableDeviceFolder)deviceObject, objectPath, fileList, pathFragment);
                }

                if (deviceObject is PortableDeviceFile)
                {
                    if (String.IsNullOrWhiteSpace(pathFragment))
                    {
                        fileList.Add(objectId, objectPath);
                    }
                    else
                    {
                        if (currPath.Contains(pathFragment))
                        {
                            fileList.Add(objectId, objectPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new folder and returns the related folder id.
        /// </summary>
        /// <param name="parentFolderId">The parent folder to add the new folder to.</param>
        /// <param name="newFolderName">The new folder name.</param>
        /// <param name="device">The device.</param>
        /// <returns></returns>
        private string CreateFolder(string parentFolderId, string newFolderName, PortableDevice device)
        {
            string newFolderId = "";

            try
            {
                device.Connect();

                newFolderId = device.CreateFolder(parentFolderId, newFolderName);
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
            finally
            {
                device.Disconnect();
            }

            return newFolderId;
        }

        /// <summary>
        /// Downloads a file from the device.
        /// </summary>
        /// <param name="fileId">The device file id.</param>
        /// <param name="saveToPath">The path to save the file to.</param>
        /// <param name="device">The device.</param>
        private void DownloadFile(string fileId, string saveToPath, PortableDevice device)
        {
            int status = 0;

            try
            {
                device.Connect();

                status = device.DownloadFromDevice(fileId, saveToPath);
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
            finally
            {
                device.Disconnect();
            }

            if (status < 0)
            {
                ErrorMessage = "DownloadFromDeviceException";
            }
        }

        /// <summary>
        /// Uploads a file to the device.
        /// </summary>
        /// <param name="parentFolderId">The device folder id to upload the file to.</param>
        /// <param name="loadFromPath">The file to upload.</param>
        /// <param name="device">The device.</param>
        private void UploadFile(string parentFolderId, string loadFromPath, PortableDevice device)
        {
            int status = 0;

            try
            {
                device.Connect();

                status = device.UploadToDevice(parentFolderId, loadFromPath);
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
            finally
            {
                device.Disconnect();
            }

            if (status < 0)
            {
                ErrorMessage = "UploadToDeviceException";
            }
        }
    }
}
