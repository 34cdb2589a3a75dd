using fendaLia.CowsAndMore.Bl.BusinessFactory;
using fendaLia.CowsAndMore.Bl.Logic;
using fendaLia.CowsAndMore.Bl.Visit;
using fendaLia.CowsAndMore.Pl.WpfUtils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace fendaLia.CowsAndMore.Pl.VisitShowModule
{
    /// <summary>
    /// Die angezeigte Beratung mit ihren Reitern (Betrieb, CowConnect, Bilder).
    /// </summary>
    public class VisitShowViewModel : ViewModelBase
    {
        private readonly VisitLogic visitLogic;

        private FarmTabViewModel farmTabVM;
        private CowConnectTabViewModel cowConnectTabVM;
        private ImageTabViewModel imageTabVM;

        public VisitShowViewModel()
        {
            this.visitLogic = Factory.CreateVisitLogic();

            this.VisitSaveCommand = new ActionCommand(this.VisitSaveAction);
            this.ProtocolCreateCommand = new ActionCommand(this.ProtocolCreateAction);
            this.DirectoryOpenCommand = new ActionCommand(this.DirectoryOpenAction);
        }

        public VisitShowViewModel Init(FarmTabViewModel farmTabVM, CowConnectTabViewModel cowConnectTabVM, ImageTabViewModel imageTabVM)
        {
            this.farmTabVM = farmTabVM;
            this.cowConnectTabVM = cowConnectTabVM;
            this.imageTabVM = imageTabVM;
            return this;
        }

        public VisitFrame Current { get; private set; }

        public List<Control> ProtocolMenuItems { get { return this.CreateProtocolMenuItems(); } }

        public void UpdateVM(VisitFrame visit)
        {
            this.Current = visit;
            this.farmTabVM.UpdateVM(visit);
            this.cowConnectTabVM.UpdateVM(visit);
            this.imageTabVM.UpdateVM(visit);
            this.RaisePropertyChanged(nameof(Current));
            this.RaisePropertyChanged(nameof(ProtocolMenuItems));
        }

        public ICommand VisitSaveCommand { get; set; }
        private void VisitSaveAction(object parameter)
        {
            if (this.Current == null)
                return;

            this.farmTabVM.Save();
            this.cowConnectTabVM.Save();
            if (!this.visitLogic.TrySaveVisit(this.Current))
            {
                MessageBox.Show($"Beim Speichern der Beratung  {this.Current.FarmName}  ist ein Fehler aufgetreten.", "Daten", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            MessageBox.Show($"Beratung  {this.Current.FarmName}  wurde gespeichert.", "Daten", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        public ICommand ProtocolCreateCommand { get; set; }
        private void ProtocolCreateAction(object parameter)
        {
            var template = parameter as string;
            if (this.Current == null || template == null)
                return;

            Mouse.OverrideCursor = Cursors.Wait;
            var created = this.visitLogic.CreateProtocol(this.Current, Path.GetFileNameWithoutExtension(template), Path.GetExtension(template).TrimStart('.'));
            Mouse.OverrideCursor = null;

            if (!created)
            {
                MessageBox.Show($"Beim Erstellen des Protokolls  {template}  ist ein Fehler aufgetreten."
                    + $"{Environment.NewLine}Details finden sie in der Log-Datei.", "Protokoll", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public ICommand DirectoryOpenCommand { get; set; }
        private void DirectoryOpenAction(object parameter)
        {
            if (this.Current != null)
                this.visitLogic.OpenExplorer(this.Current);
        }

        private List<Control> CreateProtocolMenuItems()
        {
            var itemList = new List<Control>();
            foreach (var extension in new[] { "docx", "xlsx" })
            {
                foreach (var name in this.visitLogic.CreateProtocolList(extension))
                {
                    itemList.Add(new MenuItem() { Header = name, Command = this.ProtocolCreateCommand, CommandParameter = name + "." + extension });
                }
            }
            return itemList;
        }
    }
}
