/*
 * Drives the control panel that lists visits grouped by farm and runs the data actions on them:
 * tablet import and replication, server download, export, deletion, settings and tablet check.
 * CntrlViewModel takes the visit list from VisitLogic.CreateOrUpdateAllVisits, BuildDataTree
 * groups it into FarmItemViewModel nodes holding VisitItemViewModel rows, and the view learns of
 * the new tree through a Farms property change. Each row's commands forward to the matching
 * command of its parent CntrlViewModel, with the row itself as the parameter. Init must supply the
 * visit display view model before a visit is shown, and UpdateVM or a refresh must fill Farms
 * before export or show, since both walk that list.
 */
using fendaLia.CowsAndMore.Bl.BusinessFactory;
using fendaLia.CowsAndMore.Bl.BlUtils;
using fendaLia.CowsAndMore.Bl.Visit;
using fendaLia.CowsAndMore.Pl.WpfUtils;
using fendaLia.CowsAndMore.Pl.VisitShowModule;
using fendaLia.CowsAndMore.Pl.SettingModule;
using fendaLia.CowsAndMore.Bl.Logic;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace fendaLia.CowsAndMore.Pl.CntrlModule
{
    /// <summary>
    /// One visit row under a farm; BuildDataTree sets ItemParent to the owning CntrlViewModel, and
    /// all three row commands depend on that link.
    /// </summary>
    public class VisitItemViewModel : ViewModelItemBase
    {
        /// <summary>
        /// Backs IsActive; VisitShowAction clears it on every row and then sets it on the shown
        /// row, so at most one row is active.
        /// </summary>
        private bool isActive;

        /// <summary>
        /// A new brush is built from the configured content color on every read.
        /// </summary>
        public Brush ContentBrush
            { get { return new SolidColorBrush(Factory.GetAppConfiguration().AppInfo.ContentColor); } }

        public override IComparable ItemId { get { return VisitId; } }

        /// <summary>
        /// Sort keys for the row: visit date first, then farm name.
        /// </summary>
        public override IComparable[] ItemSort { get { return new IComparable[] { this.VisitDateTime, this.FarmName }; } }

        public override ViewModelBase ItemParent { get; internal set; }

        public bool IsActive { get { return this.isActive; }
            set
            {
                this.SetProperty(ref this.isActive, value, nameof(IsActive));
                // ButtonActiveBrush is computed from IsActive and has no setter of its own, so its
                // change must be announced here or the bound button keeps its old color.
                this.RaisePropertyChanged(nameof(ButtonActiveBrush));
            }
        } 
        
        public string VisitId { get; set; }
        public string VisitShort { get; set; }
        public DateTime VisitDateTime { get; set; }
        public string FarmId { get; set; }
        public string FarmName { get; set; }
        public string LocationName { get; set; }
        public string LocationKind { get; set; }
        /// <summary>
        /// Falls back to the location kind when no usable name exists: a name of "" or "  " with
        /// kind "Stall" yields "Stall"; a non-blank name is returned as is.
        /// </summary>
        public string LocationDesc {
            get
            {
                if (string.IsNullOrWhiteSpace(this.LocationName))
                    return this.LocationKind;
                return this.LocationName;
            }
        }

        /// <summary>
        /// Header color marks the active row and content color every other row; a fresh brush is
        /// created on each read.
        /// </summary>
        public Brush ButtonActiveBrush
        {
            get
            {
                if (!this.IsActive)
                    return new SolidColorBrush(Factory.GetAppConfiguration().AppInfo.ContentColor);
                return new SolidColorBrush(Factory.GetAppConfiguration().AppInfo.HeaderColor);
            }
        } 

        public VisitItemViewModel()
        {
            this.VisitItemShowCommand = new ActionCommand(this.VisitItemShowAction);
            this.VisitItemImportCommand = new ActionCommand(this.VisitItemImportAction);
            this.VisitItemDeleteCommand = new ActionCommand(this.VisitItemDeleteAction);
        }

        public ICommand VisitItemShowCommand { get; set; }
        /// <summary>
        /// Hands this row, not the incoming parameter, to the parent's show command; if ItemParent
        /// is not a CntrlViewModel, nothing happens.
        /// </summary>
        private void VisitItemShowAction(object parameter)
        {
            (this.ItemParent as CntrlViewModel)?.VisitShowCommand.Execute(this);
        }

        public ICommand VisitItemImportCommand { get; set; }
        /// <summary>
        /// Same forwarding as the show action, so the parent imports only this row's visit id.
        /// </summary>
        private void VisitItemImportAction(object parameter)
        {
            (this.ItemParent as CntrlViewModel)?.VisitImportCommand.Execute(this);
        }

        public ICommand VisitItemDeleteCommand { get; set; }
        /// <summary>
        /// Same forwarding; the parent still checks and confirms before deleting.
        /// </summary>
        private void VisitItemDeleteAction(object parameter)
        {
            (this.ItemParent as CntrlViewModel)?.VisitDeleteCommand.Execute(this);
        }
    }

    /// <summary>
    /// One farm node; BuildDataTree fills VisitList and then derives FarmVisitCount, FarmName and
    /// FarmVisitLast from that list.
    /// </summary>
    public class FarmItemViewModel : ViewModelItemBase
    {
        public override IComparable ItemId { get { return this.FarmId; } }

        /// <summary>
        /// Sort keys for the farm: date of its latest visit first, then farm name.
        /// </summary>
        public override IComparable[] ItemSort { get { return new IComparable[] { this.FarmVisitLast, this.FarmName }; } }

        public override ViewModelBase ItemParent { get; internal set; }

        public string FarmId { get; set; }
        public string FarmName { get; set; }
        public DateTime FarmVisitLast { get; set; }
        public int FarmVisitCount { get; set; }
        public List<VisitItemViewModel> VisitList { get; internal set; }
    }

    public class CntrlViewModel : ViewModelBase
    {
        /// <summary>
        /// Every data operation of the panel goes through this one logic object, created in the
        /// constructor.
        /// </summary>
        private readonly VisitLogic visitLogic;

        /// <summary>
        /// Set only through Init; VisitShowAction calls it without a null check, while
        /// VisitDeleteAction tolerates null.
        /// </summary>
        private VisitShowViewModel visitShowVM;

        /// <summary>
        /// The three panel brushes are rebuilt from the app configuration colors on each read.
        /// </summary>
        public Brush HeaderBrush
            { get { return new SolidColorBrush(Factory.GetAppConfiguration().AppInfo.HeaderColor); } }

        public Brush ContentBrush
            { get { return new SolidColorBrush(Factory.GetAppConfiguration().AppInfo.ContentColor); } }

        public Brush FooterBrush
            { get { return new SolidColorBrush(Factory.GetAppConfiguration().AppInfo.FooterColor); } }

        /// <summary>
        /// Only wires the commands; Farms stays null until UpdateVM or a refresh builds the tree.
        /// </summary>
        public CntrlViewModel()
        {
            this.visitLogic = Factory.CreateVisitLogic();

            this.ItemRefreshCommand = new ActionCommand(this.ItemRefreshAction);
            this.VisitImportCommand = new ActionCommand(this.VisitImportAction);
            this.VisitReplicateCommand = new ActionCommand(this.VisitReplicateAction);
            this.ServerSyncCommand = new ActionCommand(this.ServerSyncAction);
            this.VisitExportCommand = new ActionCommand(this.VisitExportAction);
            this.DirectoryOpenCommand = new ActionCommand(this.DirectoryOpenAction);
            this.VisitShowCommand = new ActionCommand(this.VisitShowAction);
            this.VisitDeleteCommand = new ActionCommand(this.VisitDeleteAction);
            this.SettingManageCommand = new ActionCommand(this.SettingManageAction);
            this.TabletCheckCommand = new ActionCommand(this.TabletCheckAction);
        }

        /// <summary>
        /// Returns this so creation and Init can be chained in one expression.
        /// </summary>
        public CntrlViewModel Init(VisitShowViewModel visitShowVM)
        {
            this.visitShowVM = visitShowVM;
            return this;
        }

        /// <summary>
        /// Reloads the visit list, rebuilds the farm tree and announces Farms, the same steps the
        /// refresh and import actions repeat.
        /// </summary>
        public void UpdateVM()
        {
            var visitList = this.visitLogic.CreateOrUpdateAllVisits();
            this.BuildDataTree(visitList);
            this.RaisePropertyChanged(nameof(Farms));
        }

        public List<FarmItemViewModel> Farms { get; private set; }

        /// <summary>
        /// Rebuilt on every read, so the export menu reflects the types CreateExportList returns at
        /// that moment.
        /// </summary>
        public List<Control> ExportMenuItems { get { return this.CreateExportMenuItems(); } }

        public string TabletInfo { get; private set; }

        public ICommand ItemRefreshCommand { get; set; }
        private void ItemRefreshAction(object parameter)
        {
            // Wait cursor covers the reload and is reset once Farms has been announced.
            Mouse.OverrideCursor = Cursors.Wait;
            var visitList = this.visitLogic.CreateOrUpdateAllVisits();
            this.BuildDataTree(visitList);
            this.RaisePropertyChanged(nameof(Farms));
            Mouse.OverrideCursor = null;
        }

        public ICommand VisitImportCommand { get; set; }
        private void VisitImportAction(object parameter)
        {
            // Null when the command comes without a visit row, for example from the toolbar rather
            // than a row button.
            var visitId = (parameter as VisitItemViewModel)?.VisitId;

            Mouse.OverrideCursor = Cursors.Wait;

            // Shown in the message when the import call leaves the device name unchanged.
            string deviceName = "unbekannt";
            int importCount = 0;
            try
            {
                // The flag tells the import whether a specific visit id was given; any exception
                // is swallowed and importCount stays 0, which leads to the "no new file" message.
                importCount = visitLogic.ImportVisitsFromTablet(out deviceName, visitId, visitId.HasContent());
            }
            catch (Exception)
            { }

            // The tree is rebuilt after the data import and before the picture import, so new
            // visits appear even when the picture step fails.
            var visitList = this.visitLogic.CreateOrUpdateAllVisits();
            this.BuildDataTree(visitList);
            this.RaisePropertyChanged(nameof(Farms));

            int picCount = 0;
            try
            {
                // Reuses deviceName as out argument, so the picture import's device name
                // overwrites the earlier one.
                picCount = visitLogic.ImportPicturesFromTablet(out deviceName, visitId, visitId.HasContent());
            }
            catch (Exception)
            { }

            Mouse.OverrideCursor = null;

            // Only importCount decides the outcome; the photo count is reported only after at
            // least one file was imported.
            if (importCount <= 0)
            {
                MessageBox.Show($"Beim Importieren von Tablet  {deviceName}  wurde keine neue Datei gefunden."
               + $" Bitte überprüfen sie ggf. die Verbindung.", "Daten - Import", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            MessageBox.Show($"Es wurden  {importCount}  Dateien (Beratungen, Beratungsbilder, ...) importiert."
                +Environment.NewLine+ $"Es wurden  {picCount}  Fotos importiert.", "Daten - Import", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        public ICommand VisitReplicateCommand { get; set; }
        private void VisitReplicateAction(object parameter)
        {
            var question = $"Bitte beenden sie die App auf dem Tablet.\r\nAuf dem Tablet werden Beratungen lediglich hinzugefügt.\r\n\r\nWollen sie abgleichen?";
            // Any answer other than OK, including closing the box, cancels the replication.
            if (MessageBox.Show(question, "Daten - Abgleich", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
                return;

            Mouse.OverrideCursor = Cursors.Wait;

            var copyCount = this.visitLogic.ReplicateVisitsToTablet(out string deviceName);

            Mouse.OverrideCursor = null;

            // Zero or a negative count are both treated as "nothing copied" and point the user at
            // the connection.
            if (copyCount <= 0)
            {
                MessageBox.Show($"Beim Abgleichen zum Tablet  {deviceName}  wurde keine Beratungen überspielt."
                   + $" Bitte überprüfen sie ggf. die Verbindung.", "Daten - Abgleich", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            MessageBox.Show($"Es wurden  {copyCount}  Beratungen überspielt.", "Daten - Abgleich", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        public ICommand ServerSyncCommand { get; set; }
        private void ServerSyncAction(object parameter)
        {
            var question = $"Es werden alle neuen Besuche vom Server geladen.\r\n\r\nWollen sie synchronisieren?";
            if (MessageBox.Show(question, "Daten - Synchronisation", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
                return;

            Mouse.OverrideCursor = Cursors.Wait;

            // The tree is rebuilt whether or not anything arrived, so the list matches local data
            // after every sync.
            var syncCount = this.visitLogic.DownloadVisitsFromServer();

            var visitList = this.visitLogic.CreateOrUpdateAllVisits();
            this.BuildDataTree(visitList);
            this.RaisePropertyChanged(nameof(Farms));

            Mouse.OverrideCursor = null;

            if (syncCount <= 0)
            {
                MessageBox.Show($"Es wurden keine Beratungen überspielt.", "Daten - Synchronisation", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            MessageBox.Show($"Es wurden  {syncCount}  Beratungen überspielt.", "Daten - Synchronisation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        public ICommand VisitExportCommand { get; set; }
        private void VisitExportAction(object parameter)
        {
            // Comes from the menu item's CommandParameter: an export type name from
            // CreateExportList or the fixed "ExcelCSV".
            var exportTarget = parameter as string;

            Mouse.OverrideCursor = Cursors.Wait;

            List<string> visitIdList = new List<string>();
            // Collects the id of every visit currently in the tree, so the export covers the whole
            // list shown, not a selection.
            foreach (FarmItemViewModel farm in this.Farms)
            {
                foreach (VisitItemViewModel visitItem in farm.VisitList)
                {
                    visitIdList.Add(visitItem.VisitId);
                }
            }
            int exportCount;
            exportCount = this.visitLogic.ExportVisits(visitIdList, exportTarget);

            
            Mouse.OverrideCursor = null;

            // Only a negative count means failure here; 0 is reported as "0 exported", unlike the
            // import and sync checks, which treat 0 as failure.
            if (exportCount < 0)
            {
                MessageBox.Show($"Beim Exportieren der Beratungen ist ein Fehler aufgetreten."
                   + $" Bitte kontaktieren sie ihren Administrator.", "Daten", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            MessageBox.Show($"Es wurden  {exportCount}  Beratungen exportiert.", "Daten", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        public ICommand DirectoryOpenCommand { get; set; }
        private void DirectoryOpenAction(object parameter)
        {
            // Opens the export directory returned by the factory in the file explorer.
            visitLogic.OpenExplorer(Factory.GetExportDir());
        }

        public ICommand VisitShowCommand { get; set; }
        private void VisitShowAction(object parameter)
        {
            // The visit is loaded and its images ensured before the display view model receives
            // it.
            var item = parameter as VisitItemViewModel;
            var visit = this.visitLogic.GetModelOfId(item?.VisitId);
            this.visitLogic.EnsureImagesOfVisit(visit);
            this.visitShowVM.UpdateVM(visit);
            // Every row is cleared first and only the chosen row is marked, so the highlight moves
            // instead of piling up.
            foreach (FarmItemViewModel farm in this.Farms)
            {
                foreach (VisitItemViewModel visitItem in farm.VisitList)
                {
                    visitItem.IsActive = false;
                }
            }
            if (item != null)
                item.IsActive = true;
        }

        public ICommand VisitDeleteCommand { get; set; }
        private void VisitDeleteAction(object parameter)
        {
            // A row whose id finds no model ends the action silently.
            var item = parameter as VisitItemViewModel;
            var currVisit = this.visitLogic.GetModelOfId(item?.VisitId);
            if (currVisit == null) return;
            // Deleting the visit that is currently displayed is refused; with no display view
            // model or no current visit, the comparison is false and deletion goes on.
            if (currVisit.VisitId == this.visitShowVM?.Current?.VisitId)
            {
                MessageBox.Show($"Beratung  {currVisit.FarmName}  wird gerade angezeigt."
                    + $"{Environment.NewLine}Bitte löschen sie nur Beratungen, die nicht angezeigt werden.", "Daten", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // The confirmation defaults to Yes; any other answer aborts.
            if (MessageBox.Show($"Soll Beratung  {currVisit.FarmName}  gelöscht werden?", "Daten", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) != MessageBoxResult.Yes)
                return;

            // On failure the message asks the user to close the visit's Word protocols.
            if (!this.visitLogic.DeleteVisit(currVisit))
            {
                MessageBox.Show($"Beim Löschen der Beratung ist ein Fehler aufgetreten."
                    + $"{Environment.NewLine}Bitte schließen sie alle Protokolle (Word) der Beratung.", "Daten", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            // The tree is rebuilt whether or not the deletion succeeded, so the list shows the
            // real state either way.
            var visitList = this.visitLogic.CreateOrUpdateAllVisits();
            this.BuildDataTree(visitList);
            this.RaisePropertyChanged(nameof(Farms));
        }

        public ICommand SettingManageCommand { get; set; }
        private void SettingManageAction(object parameter)
        {
            // A new settings view is created each time, and its view model is refreshed before the
            // modal dialog opens.
            var settingView = new SettingView();
            (settingView.DataContext as SettingViewModel).UpdateVM();
            DialogWindow.ShowDialog(settingView, "Einstellungen", this.FooterBrush, true);
        }

        public ICommand TabletCheckCommand { get; set; }
        private void TabletCheckAction(object parameter)
        {
            // TabletInfo is announced by hand because it has only a private setter and no change
            // notification of its own.
            var device = this.visitLogic.CheckTabletName();
            this.TabletInfo = "Erkanntes Tablet: " + device;
            this.RaisePropertyChanged(nameof(TabletInfo));
        }

        /// <summary>
        /// Types "A" and "B" give the menu A, B, a separator, then Excel CSV; with no types only
        /// Excel CSV remains, since the separator needs at least one type.
        /// </summary>
        private List<Control> CreateExportMenuItems()
        {
            var itemList = new List<Control>();
            var typeList = this.visitLogic.CreateExportList();
            foreach (var type in typeList)
            {
                itemList.Add(new MenuItem() { Header = type, Command = this.VisitExportCommand, CommandParameter = type });
            }
            if(typeList.Count > 0)
                itemList.Add(new Separator() { });
            itemList.Add(new MenuItem() { Header = "Excel CSV", Command = this.VisitExportCommand, CommandParameter = "ExcelCSV" });

        return itemList;
        }

        private void BuildDataTree(List<VisitFrame> visitList)
        {
            // Grouping merges only adjacent visits with the same FarmId, so this sort must keep
            // each farm's visits together or a farm turns into several nodes.
            visitList.Sort();
            List<FarmItemViewModel> farms = new List<FarmItemViewModel>();
            FarmItemViewModel currFarm = null;
            foreach (VisitFrame visit in visitList)
            {
                if ((currFarm == null) || !currFarm.FarmId.Equals(visit.FarmId))
                {
                    // FarmVisitLast here is provisional; the second pass replaces it with the date
                    // of the first visit after sorting.
                    currFarm = new FarmItemViewModel { FarmId = visit.FarmId, FarmName = visit.FarmName, FarmVisitLast = visit.VisitDateTime, VisitList = new List<VisitItemViewModel>() };
                    farms.Add(currFarm);
                }
                VisitItemViewModel newVisit = new VisitItemViewModel {
                    ItemParent = this,
                    VisitId = visit.VisitId,
                    FarmId = visit.FarmId,
                    VisitShort = visit.VisitShort,
                    FarmName = visit.FarmName,
                    VisitDateTime = visit.VisitDateTime,
                    LocationName = visit.FarmPartName,
                    LocationKind = visit.FarmPartKind
                };
                currFarm.VisitList.Add(newVisit);
            }
            // Every farm got at least one visit when it was created, so reading index 0 below is
            // always valid.
            foreach (FarmItemViewModel farm in farms)
            {
                farm.FarmVisitCount = farm.VisitList.Count;
                // Sort then Reverse yields descending order of the rows' comparison; with the date
                // as first key, an older visit A and a newer visit B end up as [B, A].
                farm.VisitList.Sort();
                farm.VisitList.Reverse();
                farm.FarmName = this.FarmNameOfVisitList(farm.VisitList);
                farm.FarmVisitLast = farm.VisitList[0].VisitDateTime;
            }
            // Farms are ordered the same way, descending, after their last visit dates are known.
            farms.Sort();
            farms.Reverse();
            this.Farms = farms;        
        }

        /// <summary>
        /// Returns the first farm name that differs from the farm id; FarmId "F12" with names
        /// ["F12", "North"] gives "North", and names all equal to "F12" give "ID=F12".
        /// </summary>
        private string FarmNameOfVisitList(List<VisitItemViewModel> visitList)
        {
            var name = "ID=" + visitList[0].FarmName;
            foreach (var visitItem in visitList)
            {
                if (visitItem.FarmId != visitItem.FarmName)
                {
                    name = visitItem.FarmName;
                    break;
                }
            }
            return name;
        }

    }
}
