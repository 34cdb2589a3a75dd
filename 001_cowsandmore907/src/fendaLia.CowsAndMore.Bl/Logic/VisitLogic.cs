/*
 * Moves visit data between the first connected portable device, a data-store server and the local
 * visit directory, and loads, deletes, exports and documents those visits. CreateOrUpdateAllVisits
 * rebuilds the shared known-visits list from the subfolders of the visit directory. GetModelOfId,
 * both exports and ImportPicturesFromTablet read only that list, so it has to be filled first.
 * Each device method creates and initialises its own PortableDeviceUtil and works with device 0.
 * Target paths built from device or server names pass IsInsideDirectory before anything is
 * written.
 */
#nullable enable

using fendaLia.CowsAndMore.Bl.BlUtils;
using fendaLia.CowsAndMore.Bl.BlUtils.ExportImport;
using fendaLia.CowsAndMore.Bl.DataAnalysis;
using fendaLia.CowsAndMore.Bl.Visit;
using fendaLia.CowsAndMore.Context;
using fendaLia.PortableDeviceUtil;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using AppContext = fendaLia.CowsAndMore.Context.AppContext;
using StringUtils = fendaLia.CowsAndMore.Bl.BlUtils.StringUtils;
using WebUtils = fendaLia.CowsAndMore.Bl.BlUtils.WebUtils;

namespace fendaLia.CowsAndMore.Bl.Logic
{
    public class VisitLogic
    {
        /// <summary>
        /// Static, so CreateProtocol calls on all instances share one lock around copying, filling
        /// and opening a template.
        /// </summary>
        private static readonly object lockObj = new object();

        private static readonly string androidDirSep = "/";
        /// <summary>
        /// Path fragment that marks visit files on the device. ImportVisitsFromTablet takes the two
        /// segments after it as visit id and file name.
        /// </summary>
        private static readonly string androidSearchDir = "/Android/data/de.fendalia.CowsAndMore/files/Pictures/";
        /// <summary>
        /// Camera folder that ImportPicturesFromTablet scans for photos.
        /// </summary>
        private static readonly string androidPicturesDir = "/DCIM/Camera/";
        /// <summary>
        /// Prefixed to downloaded camera file names; CreateProtocol uses it to recognise those
        /// images and number them.
        /// </summary>
        private static readonly string cameraPrefix = "Camera";

        public VisitLogic()
        {
        }

        /// <summary>
        /// Downloads visit files from device 0 into the local visit directory and returns the
        /// number of downloads that reported no error. With no device it returns 0 and sets
        /// tabletName to "Unbekannt". Existing local files are kept unless downloadAlways is set.
        /// Only entries under androidSearchDir are taken, and when filterName has content only
        /// paths that contain it.
        /// </summary>
        public int ImportVisitsFromTablet(out string tabletName, string filterName="", bool downloadAlways=false)
        {
            var pUtil = new PortableDeviceUtil.PortableDeviceUtil();
            pUtil.Init();

            Logger.WriteProperty("Import f. Tablet - Devices", pUtil.DeviceCount);
            if (pUtil.DeviceCount <= 0)
            {
                Logger.WriteSubProperty("Message", pUtil.ErrorMessage);
                tabletName = @"Unbekannt";
                return 0;
            }

            for (var i = 0; i < pUtil.DeviceCount; i++)
            {
                Logger.WriteSubProperty(i.ToString(), pUtil[i]);
            }
            // Only device 0 is read, even when several devices are listed above.
            tabletName = pUtil[0];

            // Keys are device object ids, which DownloadFile needs. Values are device paths, which
            // are matched against the fragment.
            IDictionary<string, string> files = pUtil.ReadFileList(0, "", depthMax: 20, pathFragment: androidSearchDir);

            Logger.WriteSubProperty("Found", files.Count);
            Logger.WriteSubProperty("Message", pUtil.ErrorMessage);

            var cnt = 0;
            var outDir = BusinessFactory.Factory.GetVisitDir();
            foreach (var file in files)
            {
                var devicePath = file.Value;
                Logger.WriteSubProperty("Available", devicePath);

                // Entries ending in "/" are folders and are not downloaded themselves.
                if (!devicePath.EndsWith(androidDirSep))
                {
                    var index = devicePath.IndexOf(androidSearchDir, StringComparison.OrdinalIgnoreCase);
                    if (index < 0 || devicePath.EndsWith("zip"))
                        continue;

                    if (StringUtils.HasContent(filterName))
                    {
                        if (!devicePath.Contains(filterName)) continue;
                    }

                    // (ColdStore-Import)   .../Android/data/de.fendalia.CowsAndMore/files/Pictures/6a58ac04-9fde-474f-9d3a-6e64daf57ef3/2018-02-23_12-42-50_visit.json
                    // (ColdStore-Export)   .../Android/data/de.fendalia.CowsAndMore/files/Pictures/6a58ac04-9fde-474f-9d3a-6e64daf57ef3/file_contents.txt
                    // (Verschlüsselt)      .../Android/data/de.fendalia.CowsAndMore/files/Pictures/6a58ac04-9fde-474f-9d3a-6e64daf57ef3/follow_Export.cmlc
                    // (Entschlüsselt)      .../Android/data/de.fendalia.CowsAndMore/files/Pictures/6a58ac04-9fde-474f-9d3a-6e64daf57ef3/follow_Export.zip
                    string outFile = null;
                    try
                    {
                        // For example, ".../Pictures/abc/x.json" splits into ["abc", "x.json"].
                        // The limit of 2 keeps deeper sub-paths whole in the file name. A file
                        // lying directly under the fragment gives only one element, so subFile[1]
                        // throws and the catch skips that file.
                        var subFile = devicePath.Substring(index + androidSearchDir.Length).Split(androidDirSep.ToCharArray(), 2);
                        var visitId = subFile[0];
                        var fileName = subFile[1];
                        outFile = Path.Combine(visitId, fileName);
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                    try
                    {
                        var outPath = Path.Combine(outDir, outFile);
                        // Skips ids or names with ".." or rooted parts that would resolve outside
                        // outDir.
                        if (!IsInsideDirectory(outDir, outPath))
                        {
                            continue;
                        }
                        var outPathDir = Path.GetDirectoryName(outPath);

                        // The visit subfolder is created on first use, because the download needs
                        // an existing target folder.
                        if (!Directory.Exists(outPathDir))
                        {
                            Directory.CreateDirectory(outPathDir);
                        }

                        if (downloadAlways || !File.Exists(outPath))
                        {
                            // The message is reset before each download so that the check below
                            // reflects only this download and not an earlier error.
                            pUtil.ErrorMessage = pUtil.ErrorNone;
                            pUtil.DownloadFile(file.Key, outPath);
                            Logger.WriteSubProperty("Downloaded", outPath);
                            Logger.WriteSubProperty("Message", pUtil.ErrorMessage);

                            if (pUtil.ErrorMessage == pUtil.ErrorNone)
                            {
                                cnt++;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.WriteException(e);
                    }
                }
            }
            return cnt;
        }
        
        /// <summary>
        /// Copies camera photos taken close to a known visit into that visit's folder and returns
        /// the number of downloads without error. Photos are matched only against the known-visits
        /// list, so an empty list copies nothing. With no device it returns 0 and "Unbekannt".
        /// </summary>
        public int ImportPicturesFromTablet(out string tabletName, string filterName = "", bool downloadAlways = false)
        {
            var pUtil = new PortableDeviceUtil.PortableDeviceUtil();
            pUtil.Init();

            Logger.WriteProperty("Import f. Tablet - Devices", pUtil.DeviceCount);
            if (pUtil.DeviceCount <= 0)
            {
                Logger.WriteSubProperty("Message", pUtil.ErrorMessage);
                tabletName = @"Unbekannt";
                return 0;
            }

            for (var i = 0; i < pUtil.DeviceCount; i++)
            {
                Logger.WriteSubProperty(i.ToString(), pUtil[i]);
            }
            tabletName = pUtil[0];

            IDictionary<string, string> files = pUtil.ReadFileList(0, "", depthMax: 20, pathFragment: androidPicturesDir);

            Logger.WriteSubProperty("Found", files.Count);
            Logger.WriteSubProperty("Message", pUtil.ErrorMessage);

            var cnt = 0;
            var outDir = BusinessFactory.Factory.GetVisitDir();
            var visits = BusinessFactory.Factory.GetKnownVisits();
            foreach (var file in files)
            {
                var devicePath = file.Value;
                Logger.WriteSubProperty("Available", devicePath);

                // Skips folders, paths outside the camera folder, zip files, and names that do not
                // parse as yyyyMMdd_HHmmss. The parsed name becomes the photo time.
                if (devicePath.EndsWith(androidDirSep)
                    || devicePath.IndexOf(androidPicturesDir, StringComparison.OrdinalIgnoreCase) < 0
                    || devicePath.EndsWith("zip")
                    || !DateTime.TryParseExact(Path.GetFileNameWithoutExtension(file.Value), "yyyyMMdd_HHmmss",
                        CultureInfo.InvariantCulture, DateTimeStyles.None, out var outDateTime))
                    continue;

                // (Import)             .../DCIM/Camera/20200430_110434.jpg

                foreach (var visit in visits)
                {
                    // A photo belongs to a visit if it was taken from 3 hours before to 5 hours
                    // after the visit time. For a visit at 10:00, a photo at 14:30 gives 270
                    // minutes and is kept, and one at 06:30 gives -210 and is skipped. A photo
                    // that matches several visits is copied into each of them.
                    var diff = (outDateTime - visit.VisitDateTime).TotalMinutes;
                    if (diff > 5 * 60  || diff < -3 * 60)
                        continue;

                    // The stored name is "Camera" plus the original name, for example CameraX.jpg,
                    // so CreateProtocol can tell camera images apart.
                    var outPath = Path.Combine(outDir, visit.VisitId, $"{cameraPrefix}{Path.GetFileName(file.Value)}");
                    if (downloadAlways || !File.Exists(outPath))
                    {
                        pUtil.ErrorMessage = pUtil.ErrorNone;
                        pUtil.DownloadFile(file.Key, outPath);
                        if (pUtil.ErrorMessage == pUtil.ErrorNone)
                        {
                            cnt++;
                        }
                    }
                }
            }
            return cnt;
        }
        
        //---------------------

        public int ReplicateVisitsToTablet(out string tabletName)
        {
            // Uploads, for each local visit folder whose name appears in no device path, the first
            // file that matches ConsultationLogic.FileNameFullWildcard. It first creates a folder
            // of that name under the device search folder. Returns 0 with no device, -1 when the
            // search folder itself is not listed, and otherwise the number of uploads without
            // error.
            var pUtil = new PortableDeviceUtil.PortableDeviceUtil();
            pUtil.Init();

            Logger.WriteProperty("Export t. Tablet - Devices", pUtil.DeviceCount);
            if (pUtil.DeviceCount <= 0)
            {
                Logger.WriteSubProperty("Message", pUtil.ErrorMessage);
                tabletName = @"Unbekannt";
                return 0;
            }

            for (var i = 0; i < pUtil.DeviceCount; i++)
            {
                Logger.WriteSubProperty(i.ToString(), pUtil[i]);
            }
            tabletName = pUtil[0];

            IDictionary<string, string> files = pUtil.ReadFileList(0, "", depthMax: 20, pathFragment: androidSearchDir);

            Logger.WriteSubProperty("Found", files.Count);
            Logger.WriteSubProperty("Message", pUtil.ErrorMessage);

            // The listing must contain the search folder itself; its key is the parent handle that
            // CreateFolder needs.
            var rootPath = files.FirstOrDefault(i => i.Value.EndsWith(androidSearchDir));
            if (string.IsNullOrWhiteSpace(rootPath.Key))
            {
                return -1;
            }

            var cnt = 0;
            foreach (var visitDirPath in Directory.EnumerateDirectories(BusinessFactory.Factory.GetVisitDir(), "*.*",
                SearchOption.TopDirectoryOnly))
            {
                Logger.WriteSubProperty("Available", visitDirPath);
                
                var dirName = Path.GetFileName(visitDirPath);
                // This is a substring match: any device path that contains the folder name counts
                // as already present, so that visit is not uploaded again.
                var exist = files.FirstOrDefault(i => i.Value.Contains(dirName));
                var toSend = Directory.GetFiles(visitDirPath, ConsultationLogic.FileNameFullWildcard);

                if (string.IsNullOrWhiteSpace(exist.Key) && toSend.Length != 0)
                {
                    try
                    {
                        pUtil.ErrorMessage = pUtil.ErrorNone;
                        var visitIdInTablet = pUtil.CreateFolder(rootPath.Key, dirName);
                        // Only the first matching file is uploaded, even if several match the
                        // wildcard.
                        pUtil.UploadFile(visitIdInTablet, toSend[0]);
                        Logger.WriteSubProperty("Uploaded", toSend[0]);
                        Logger.WriteSubProperty("Message", pUtil.ErrorMessage);

                        if (pUtil.ErrorMessage == pUtil.ErrorNone)
                        {
                            cnt++;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.WriteException(e);
                    }
                }
            }
            return cnt;
        }

        /// <summary>
        /// Lists visit ids for every configured license on the data-store server, then fetches each
        /// visit not yet present locally into visitId/BeratungAnonym.json. Returns the number of
        /// files written.
        /// </summary>
        public int DownloadVisitsFromServer()
        {
            Logger.WriteProperty("Import f. Server", "");
           
            var cnt = 0;

            // Each entry keeps the license credentials next to the visit id, so the fetch uses the
            // same license that listed the visit.
            var serverVisits = new List<Tuple<string, string, string>>(5);

            foreach (var license in AppSettings.LicenseList)
            {
                // License entries have the form appId|appKey. Missing parts become empty strings,
                // so "abc" gives appId "abc" and appKey "".
                var accessData = license.Split(new char[] { '|' });
                var appId = accessData.Length >= 1 ? accessData[0] : "";
                var appKey = accessData.Length >= 2 ? accessData[1] : "";

                string? urlList = $"{AppSettings.DataStoreUrl}?license={appId}|{appKey}&action=query";
                var respList = WebUtils.ReadStringCollection(urlList, Encoding.UTF8);
                foreach (var r in respList)
                {
                    serverVisits.Add(new Tuple<string, string, string>(appId, appKey, r));
                }
            }

            Logger.WriteSubProperty("Found on Server", serverVisits.Count);
            var outDir = BusinessFactory.Factory.GetVisitDir();

            foreach (var serverVisit in serverVisits)
            {
                var appId = serverVisit.Item1;
                var appKey = serverVisit.Item2;
                var visitId = serverVisit.Item3;

                var filePath = Path.Combine(outDir, visitId, "BeratungAnonym.json");
                // A visit id from the server that resolves outside the visit directory is skipped.
                if (!IsInsideDirectory(outDir, filePath))
                {
                    continue;
                }
                var fileDir = Path.GetDirectoryName(filePath) ?? "";
                // An existing folder means the visit is already local. It is not fetched again,
                // even if the json file is missing.
                if (Directory.Exists(fileDir))
                {
                    continue;
                }

                string? urlFetch = AppSettings.DataStoreUrl + "?license=" + appId + "|" + appKey+"&visitid="+visitId+"&action=fetch";
                var respFetch = WebUtils.ReadString(urlFetch, Encoding.UTF8, 1000);
                // On an empty or blank response nothing is created, so the visit is requested
                // again on the next call.
                if (string.IsNullOrWhiteSpace(respFetch))
                {
                    continue;
                }

                // The folder is created only after content has arrived, which keeps the existence
                // check above meaningful.
                Directory.CreateDirectory(fileDir);
                File.WriteAllText(filePath, respFetch, Encoding.UTF8);
                Logger.WriteSubProperty("Downloaded", filePath);
                cnt++;
            }

            return cnt;
        }

        public List<string> CreateExportList()
        {
            return BusinessFactory.Factory.GetTemplateList("*Export*.xlsx");
        }

        /// <summary>
        /// Uses the Excel template named exportName when it exists and CSV otherwise. Both return
        /// the number of visits written, or -1 on any failure.
        /// </summary>
        public int ExportVisits(List<string> selectedVisits, string exportName)
        {
            var templateExcelPath = BusinessFactory.Factory.GetTemplatePath(exportName, @"xlsx");
            return File.Exists(templateExcelPath)
                ? ExportVisitsToExcel(selectedVisits, templateExcelPath)
                : ExportVisitsToCsv(selectedVisits);
        }

        private int ExportVisitsToCsv(List<string> selectedVisits)
        {
            var outDir = BusinessFactory.Factory.GetExportDir();
            if (!Directory.Exists(outDir))
            {
                Directory.CreateDirectory(outDir);
            }

            // The current time in VisitFrame.VisitDtFormat gives each export its own file name.
            var outFileName = string.Format("Export-{0}.csv", DateTime.Now.ToString(VisitFrame.VisitDtFormat));
            var outFile = Path.Combine(outDir, outFileName);

            IExport exporter = BusinessFactory.Factory.CreateCsvExport();
            var cnt = 0;
            try
            {
                exporter.Open(outFile);

                foreach (var selectedVisitId in selectedVisits)
                {
                    // Visits are taken from the known-visits list. An unknown id yields null, the
                    // next step throws, and the whole export returns -1.
                    var visitFrame = GetModelOfId(selectedVisitId);

                    //--------------------
                    // Berechnen der Statistikwerte
                    IndexedPropertyStatistic.Calculate(visitFrame.Consultation.Properties, StatisticFunction.All);

                    //--------------------

                    exporter.Write(visitFrame.Consultation.Properties);
                    cnt++;
                }

                // Close is reached only when every visit was written. After an exception the
                // result is -1, even if some rows were already written.
                exporter.Close();
            }
            catch (Exception e)
            {
                Logger.WriteException(e);
                cnt = -1;
            }

            return cnt;
        }

        private int ExportVisitsToExcel(List<string> selectedVisits, string templateExcelPath)
        {
            //
            // Create Export Directory and File Name
            //

            var outDir = BusinessFactory.Factory.GetExportDir();
            if (!Directory.Exists(outDir))
            {
                Directory.CreateDirectory(outDir);
            }

            var outFileName = string.Format("Export-{0}.xlsx", DateTime.Now.ToString(VisitFrame.VisitDtFormat));
            var outFile = Path.Combine(outDir, outFileName);

            try
            {
                // The template is copied and only the copy is filled, so the template stays
                // unchanged. An existing file with the same name is overwritten.
                File.Copy(templateExcelPath, outFile, true);
            }
            catch (Exception e) 
            {
                Logger.WriteException(e);
                return -1;
            }

            IExport exporter = BusinessFactory.Factory.CreateExcelExport(true);
            var cnt = 0;
            try
            {
                exporter.Open(outFile);

                foreach (var selectedVisitId in selectedVisits)
                {
                    var visitFrame = GetModelOfId(selectedVisitId);

                    //--------------------
                    // Berechnen der Statistikwerte
                    IndexedPropertyStatistic.Calculate(visitFrame.Consultation.Properties, StatisticFunction.All);

                    //--------------------

                    exporter.Write(visitFrame.Consultation.Properties);
                    cnt++;
                }

                exporter.Close();
                // Opens the finished workbook with the program registered for .xlsx.
                Process.Start(outFile);
            }
            catch (Exception e)
            {
                Logger.WriteException(e);
                cnt = -1;
            }

            return cnt;
        }

        /// <summary>
        /// Rebuilds the shared known-visits list from the visit directory and returns that list
        /// itself, not a copy. A subfolder is used only if all of these hold: it contains a json
        /// file, its name splits on VisitFrame.VisitSeparator into exactly two parts, the second
        /// part parses with VisitFrame.VisitDtFormat in AppContext.CultureUi, and TryLoadVisit
        /// succeeds.
        /// </summary>
        public List<VisitFrame> CreateOrUpdateAllVisits()
        {
            Logger.WriteProperty("Loading All Visits", "");

            var sw = Stopwatch.StartNew();

            var subDirs = Directory.GetDirectories(BusinessFactory.Factory.GetVisitDir());
            Logger.WriteSubProperty("Dirs", subDirs.Length);

            var visitFrames = new List<VisitFrame>(subDirs.Length);
            foreach (var subDir in subDirs)
            {
                Logger.WriteSubProperty("Checking", subDir);

                var dirFiles = Directory.GetFiles(subDir, "*.json");
                if (dirFiles.Length == 0)
                {
                    continue;
                }

                var visitAndTime = Path.GetFileName(subDir)?.Split(VisitFrame.VisitSeparator);
                if (visitAndTime == null || visitAndTime.Length != 2)
                    continue;

                var visitId = visitAndTime[0];
                if (!DateTime.TryParseExact(visitAndTime[1], VisitFrame.VisitDtFormat, AppContext.CultureUi, DateTimeStyles.None, out var visitDateTime))
                    continue;

                var model = new VisitFrame(visitId, visitDateTime);
                if (TryLoadVisit(model))
                {
                    visitFrames.Add(model);
                    Logger.WriteSubProperty("", "Added");
                }
            }

            Logger.WriteSubProperty("Count", visitFrames.Count);
            Logger.WriteSubProperty("Time [ms]", sw.ElapsedMilliseconds);

            // The list is cleared and refilled. Contains relies on VisitFrame equality, so frames
            // that compare equal are added only once.
            BusinessFactory.Factory.GetKnownVisits().Clear();
            foreach (var visitFrame in visitFrames)
            {
                if (!BusinessFactory.Factory.GetKnownVisits().Contains(visitFrame))
                {
                    BusinessFactory.Factory.GetKnownVisits().Add(visitFrame);
                }
            }
            return BusinessFactory.Factory.GetKnownVisits();
        }

        /// <summary>
        /// Searches only the known-visits list and returns null for an unknown id. A null id throws
        /// ArgumentNullException.
        /// </summary>
        public VisitFrame? GetModelOfId(string visitId)
        {
            if (visitId == null) throw new ArgumentNullException(nameof(visitId));

            return BusinessFactory.Factory.GetKnownVisits().FirstOrDefault(v => v.VisitId == visitId);
        }

        /// <summary>
        /// Loads the consultation through ConsultationLogic and copies summary fields into the
        /// frame. If loading fails it returns false before touching any frame field. FarmName,
        /// FarmPartName and FarmPartKind keep their previous values when the consultation has no
        /// value or key for them.
        /// </summary>
        public bool TryLoadVisit(VisitFrame visitFrame)
        {
            if (!BusinessFactory.Factory.CreateConsultationLogic().TryLoadConsultation(visitFrame.Consultation))
                return false;

            visitFrame.VisitShort = visitFrame.Consultation.VisitShort;

            if (!string.IsNullOrWhiteSpace(visitFrame.Consultation.FarmName))
            {
                visitFrame.FarmName = visitFrame.Consultation.FarmName;
            }

            // Refreshes the image list from the visit folder before the configured farm-part keys
            // are read.
            EnsureImagesOfVisit(visitFrame);

            // Key names come from the app configuration, so the looked-up properties depend on
            // FarmInfo settings.
            var farmPartNameKey = BusinessFactory.Factory.GetAppConfiguration().FarmInfo.FarmPartNameKey;
            if (visitFrame.Consultation.Properties.ContainsKey(farmPartNameKey))
            {
                visitFrame.FarmPartName = visitFrame.Consultation.Properties[farmPartNameKey];
            }

            var farmPartKindKey = BusinessFactory.Factory.GetAppConfiguration().FarmInfo.FarmPartKindKey;
            if (visitFrame.Consultation.Properties.ContainsKey(farmPartKindKey))
            {
                visitFrame.FarmPartKind = visitFrame.Consultation.Properties[farmPartKindKey];
            }

            return true;
        }

        public bool TrySaveVisit(VisitFrame visitFrame)
        {
            return BusinessFactory.Factory.CreateConsultationLogic().TrySaveConsultation(visitFrame.Consultation);
        }

        public bool DeleteVisit(VisitFrame visitFrame)
        {
            // The visit leaves the known list first, so it is gone from the list even when
            // deleting its folder fails and false is returned.
            BusinessFactory.Factory.GetKnownVisits().RemoveAll(v => v.VisitId == visitFrame.VisitId);
            var visitDir = Path.Combine(BusinessFactory.Factory.GetVisitDir(), visitFrame.VisitId);
            try
            {
                Directory.Delete(visitDir, true);
                Thread.Sleep(200);
            }
            catch (Exception e)
            {
                Logger.WriteException(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Replaces the frame's images with the files of the visit folder whose extension, dot
        /// included, is in VisitImage.SupportedImageTypes. Directory.GetFiles throws when the
        /// folder does not exist.
        /// </summary>
        public void EnsureImagesOfVisit(VisitFrame visitFrame)
        {
            var files = Directory.GetFiles(Path.Combine(BusinessFactory.Factory.GetVisitDir(), visitFrame.VisitId));

            var images = new List<VisitImage>(files.Length);
            foreach (var imagePath in files)
            {
                if (!VisitImage.SupportedImageTypes.Contains(Path.GetExtension(imagePath)))
                    continue;
                var visitImage = new VisitImage(imagePath);
                images.Add(visitImage);
            }

            visitFrame.Images.Clear();
            visitFrame.Images.AddRange(images);
        }

        public void OpenExplorer(VisitFrame visitFrame)
        {
            // Prüfen, ob der Suchordner vorhanden ist
            var dir = Path.Combine(BusinessFactory.Factory.GetVisitDir(), visitFrame.VisitId);
            if (!Directory.Exists(dir))
            {
                // A missing folder is only logged; nothing is opened.
                Logger.WriteError($"Directory of visit not found:  Id=>{visitFrame}<  Path=>{dir}<");
                return;
            }

            OpenExplorer(dir);
        }

        public void OpenExplorer(string directoryPath)
        {
            // Prüfen, ob der Suchordner vorhanden ist
            if (!Directory.Exists(directoryPath))
            {
                Logger.WriteError($"Directory not found: Path=>{directoryPath}<");
                return;
            }

            // Starts Windows Explorer with the folder path as its argument.
            Process.Start(@"explorer.exe", directoryPath);
        }

        //---------------------

        public List<string> CreateProtocolList(string extension = @"docx")
        {
            // The ? wildcard matches any single character, so names containing "Protocol" or
            // "Protokol" are both listed.
            return BusinessFactory.Factory.GetTemplateList("*Proto?ol*." + extension);
        }

        /// <summary>
        /// Fills a copy of a docx or xlsx protocol template in the visit folder with visit fields,
        /// all consultation properties and image paths, then opens the copy. Returns false when the
        /// folder or template is missing, or when copying, filling or opening fails.
        /// </summary>
        public bool CreateProtocol(VisitFrame visitFrame, string? protocolName = null, string? protocolType = @"docx")
        {
            // Prüfen, ob der Suchordner vorhanden ist
            var visitDir = Path.Combine(BusinessFactory.Factory.GetVisitDir(), visitFrame.VisitId);
            if (!Directory.Exists(visitDir))
            {
                Logger.WriteError($"Directory of visit not found:  Id=>{visitFrame}<  Dir=>{visitDir}<");
                return false;
            }

            var pathTemplate = BusinessFactory.Factory.GetTemplatePath(protocolName, protocolType);
            if (!File.Exists(pathTemplate))
            {
                Logger.WriteError($"Template for protocol not found:  Path=>{pathTemplate}<");
                return false;
            }

            //
            // Inhalte zusammentragen
            //
            IDictionary<string, string> outDict = new Dictionary<string, string>();
            PropertyUtils.Set(outDict, @"Visit.VisitId", visitFrame.VisitId);
            PropertyUtils.Set(outDict, @"Visit.FarmName", visitFrame.FarmName);
            // Date and time go into separate keys, formatted dd.MM.yyyy and HH:mm:ss.
            PropertyUtils.Set(outDict, @"Visit.VisitDate", visitFrame.VisitDateTime.ToString("dd.MM.yyyy"));
            PropertyUtils.Set(outDict, @"Visit.VisitTime", visitFrame.VisitDateTime.ToString("HH:mm:ss"));

            foreach (var pp in visitFrame.Consultation.Properties)
            {
                // Consultation properties are written after the Visit.* keys under their own key
                // names.
                PropertyUtils.Set(outDict, pp.Key, pp.Value);
            }

            var cnt = 0;
            // Camera images get numbered keys in list order, Image.Camera[0], Image.Camera[1] and
            // so on. Every other image is keyed Image. followed by its ImageId.
            var imagesName = "Image." + cameraPrefix + "[*]";
            foreach (var f in visitFrame.Images)
            {
                if (f.ImageId.StartsWith(cameraPrefix, StringComparison.InvariantCultureIgnoreCase))
                {
                    PropertyUtils.Set(outDict, imagesName.Replace(@"*", cnt++.ToString()), f.ImagePath);
                }
                else
                {
                    PropertyUtils.Set(outDict, @"Image." + f.ImageId, f.ImagePath);
                }
            }

            //
            // Dokument erstellen
            //
            IExport? exporter = null;
            // Any other protocolType leaves exporter null. Open then throws inside the try and the
            // method returns false after the template copy has already been made.
            if (string.Equals(protocolType, @"docx", StringComparison.InvariantCultureIgnoreCase))
            {
                exporter = BusinessFactory.Factory.CreateDocXExport();
            }
            else if (string.Equals(protocolType, @"xlsx", StringComparison.InvariantCultureIgnoreCase))
            {
                exporter = BusinessFactory.Factory.CreateExcelExport(false);
            }

            lock (lockObj)
            {
                try
                {
                    // The low 16 bits of the stopwatch timestamp become four hex digits, so
                    // Protokoll.docx becomes, for example, Protokoll-1a2b.docx. A repeated suffix
                    // overwrites the earlier copy.
                    var protocolNameCopy = Path.GetFileNameWithoutExtension(pathTemplate) + $"-{(short)Stopwatch.GetTimestamp():x4}" + Path.GetExtension(pathTemplate);
                    var protocolPathOut = Path.Combine(visitDir, protocolNameCopy);
                    
                    try
                    {
                        File.Copy(pathTemplate, protocolPathOut, true);
                    }
                    catch (Exception e)
                    {
                        Logger.WriteException(e);
                        return false;
                    }

                    exporter.Open(protocolPathOut);
                    exporter.Write(outDict);
                    exporter.Close();

                    Process.Start(protocolPathOut);
                }
                catch (Exception e)
                {
                    Logger.WriteException(e);
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Returns true when path resolves under baseDir, compared case-insensitively. The appended
        /// separator stops a sibling folder such as Visits2 from matching Visits. The base folder
        /// itself does not count, and an empty base means the current directory. Paths that
        /// GetFullPath rejects give false.
        /// </summary>
        private static bool IsInsideDirectory(string baseDir, string path)
        {
            try
            {
                var fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
                if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    fullBase += Path.DirectorySeparatorChar;
                }
                var fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the name of device 0, or "Unbekannt" when no device is found.
        /// </summary>
        public string CheckTabletName()
        {   
            var outTabletName = @"Unbekannt";
            var pUtil = new PortableDeviceUtil.PortableDeviceUtil();
            pUtil.Init();
            if (pUtil.DeviceCount > 0)
            {
                outTabletName= pUtil[0];
            }
            return outTabletName;
        }
    }
}
