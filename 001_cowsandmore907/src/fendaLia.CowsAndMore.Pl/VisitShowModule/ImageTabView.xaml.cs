/*
 * Holds three parts of the visit display. ImageTabView is a code-behind that takes its data
 * context from the shared PresentationContext. FarmTabViewModel builds a two-group farm and barn
 * data page from the visit's consultation keys, and can write changed items back through Save.
 * ImageTabViewModel copies the visit's sorted images into an observable collection, wrapping each
 * one in an ImageItemViewModel. Each view model is bound to a visit through UpdateVM and returns
 * itself from Init so that calls can be chained.
 */
using fendaLia.CowsAndMore.Bl.BlUtils;
using fendaLia.CowsAndMore.Bl.BusinessFactory;
using fendaLia.CowsAndMore.Bl.Visit;
using fendaLia.CowsAndMore.Pl.DataPageModule;
using fendaLia.CowsAndMore.Pl.WpfUtils;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace fendaLia.CowsAndMore.Pl.VisitShowModule
{
    /// <summary>
    /// Bildablage auf dem Notebook/Tablet/Smartphone
    /// </summary>
    public partial class ImageTabView : UserControl
    {
        public ImageTabView()
        {
            InitializeComponent();
            // The view model comes from the shared PresentationContext and is not created here, so
            // other code can reach the same instance.
            this.DataContext = PresentationContext.Instance.GetImageTabVM();
        }
    }

    /// <summary>
    /// Farmdaten
    /// </summary>
    public class FarmTabViewModel : ViewModelBase
    {
        /// <summary>
        /// Each get builds a new brush from the current configuration; UpdateData uses ContentBrush
        /// as the title background.
        /// </summary>
        public Brush HeaderBrush { get { return new SolidColorBrush(Factory.GetAppConfiguration().AppInfo.HeaderColor); } }
        public Brush ContentBrush { get { return new SolidColorBrush(Factory.GetAppConfiguration().AppInfo.ContentColor); } }
        public Brush FooterBrush { get { return new SolidColorBrush(Factory.GetAppConfiguration().AppInfo.FooterColor); } }

        /// <summary>
        /// Set only by UpdateVM; Update and Save do nothing while it is still null.
        /// </summary>
        private VisitFrame currentVisitFrame = null;

        /// <summary>
        /// Starts with an empty page so that bindings have something to show before the first
        /// UpdateVM.
        /// </summary>
        public FarmTabViewModel()
        {
            this.FarmData = new DataPageViewModel();
        }

        /// <summary>
        /// Nothing to set up; it returns this so that calls can be chained like the other tab view
        /// models.
        /// </summary>
        public FarmTabViewModel Init()
        {
            
            return this;
        }

        public DataPageViewModel FarmData { get; private set; }

        public void UpdateVM(VisitFrame visitFrame)
        {
            // The page is built from the argument before the field is set; UpdateData reads
            // visitFrame.Consultation with no null check, so a frame is needed here.
            this.UpdateData(visitFrame);
            this.RaisePropertyChanged("FarmData");
            this.currentVisitFrame = visitFrame;
        }

        public void Update()
        {
            // This guard keeps UpdateData from dereferencing a null frame before any UpdateVM
            // call.
            if (this.currentVisitFrame == null)
            {
                return;
            }

            this.UpdateData(this.currentVisitFrame);
            this.RaisePropertyChanged("FarmData");
        }

        /// <summary>
        /// Passes the bound frame on; SaveData itself handles a null frame or consultation.
        /// </summary>
        public void Save()
        {
            this.SaveData(this.currentVisitFrame);
        }

        private void SaveData(VisitFrame visitFrame)
        {
            var consultationProperties = visitFrame?.Consultation?.Properties;
            if (consultationProperties == null) { return; }

            if (this.FarmData == null) { return; }

            foreach (var itemGroup in this.FarmData.ItemGroups)
            {
                foreach (var item in itemGroup)
                {
                    // Only edited items are written back, keyed by ValueId and stored as strings.
                    if (item.IsChanged)
                    {
                        PropertyUtils.Set(consultationProperties, item.ValueId, item.ValueData.ToString());
                    }
                    // Cleared for every item, so the next save only picks up later edits.
                    item.IsChanged = false;
                }
            }
        }

        /// <summary>
        /// Builds a new page with two groups from the consultation and replaces FarmData with it;
        /// any unsaved item changes go with the old page.
        /// </summary>
        private void UpdateData(VisitFrame visitFrame)
        {
            var farmData = new DataPageViewModel();

            var tid = "Erfassung.Betriebsdaten.Stallname";

            farmData.TitleShow = false;
            // The barn name is used as the page title and is also shown again as a row in group 2.
            farmData.TitleMain = visitFrame.Consultation[tid];
            // The subtitle joins the capture date and time with a single space.
            farmData.TitleSub = visitFrame.Consultation["Erfassung.Betriebsdaten.DatumErfassung"] + " " + visitFrame.Consultation["Erfassung.Betriebsdaten.UhrzeitErfassung"];
            farmData.TitelBkgrColor = this.ContentBrush;
            // Must be set before the adds below, which index groups 0 and 1.
            farmData.ItemGroupCount = 2;

            // ItemGroup 1
            farmData.ItemGroups[0].Add(new ItemViewModel { LabelWidth = 250, LabelKnd = ItemViewModel.LabelKind.TitleMain, LabelText = "Betriebsdaten", ValueKnd = ItemViewModel.ValueKind.None, ValueWidth = 150, });

            tid = "Erfassung.Betriebsdaten.Betriebsinhaber";
            // Every data row on this page is flagged IsReadOnly.
            farmData.ItemGroups[0].Add(new ItemViewModel { LabelWidth = 250, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Betriebsinhaber", ValueKnd = ItemViewModel.ValueKind.Text, ValueWidth = 150, ValueId = tid, ValueData = visitFrame.Consultation[tid], IsReadOnly = true });
            tid = "Erfassung.Betriebsdaten.GesamtzahlKuehe";
            farmData.ItemGroups[0].Add(new ItemViewModel { LabelWidth = 250, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Gesamtzahl Kühe", ValueKnd = ItemViewModel.ValueKind.Counter, ValueWidth = 150, ValueId = tid, ValueData = visitFrame.Consultation[tid], IsMandatory = true, IsReadOnly = true });
            tid = "Erfassung.Betriebsdaten.AnzahlLaktierendeKuehe";
            farmData.ItemGroups[0].Add(new ItemViewModel { LabelWidth = 250, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Anzahl laktierende Kühe", ValueKnd = ItemViewModel.ValueKind.Counter, ValueWidth = 150, ValueId = tid, ValueData = visitFrame.Consultation[tid], IsMandatory = true, IsReadOnly = true });
            tid = "Erfassung.Betriebsdaten.AnzahlLaktierendeGruppen";
            farmData.ItemGroups[0].Add(new ItemViewModel { LabelWidth = 250, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Anzahl laktierende Gruppen", ValueKnd = ItemViewModel.ValueKind.Counter, ValueWidth = 150, ValueId = tid, ValueData = visitFrame.Consultation[tid], IsMandatory = true, IsReadOnly = true });

            // ItemGroup 2
            farmData.ItemGroups[1].Add(new ItemViewModel { LabelWidth = 250, LabelKnd = ItemViewModel.LabelKind.TitleMain, LabelText = "Stalldaten", ValueKnd = ItemViewModel.ValueKind.None, ValueWidth = 150 });

            // The tid value is set to this key again because it was moved on after the title was
            // read.
            tid = "Erfassung.Betriebsdaten.Stallname";
            farmData.ItemGroups[1].Add(new ItemViewModel { LabelWidth = 250, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Stallbezeichnung", ValueKnd = ItemViewModel.ValueKind.Text, ValueWidth = 150, ValueId = tid, ValueData = visitFrame.Consultation[tid], IsReadOnly = true });
            tid = "Erfassung.Betriebsdaten.AnzahlFressplaetze";
            farmData.ItemGroups[1].Add(new ItemViewModel { LabelWidth = 250, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Anzahl Fressplätze", ValueKnd = ItemViewModel.ValueKind.Counter, ValueWidth = 150, ValueId = tid, ValueData = visitFrame.Consultation[tid], IsMandatory = true, IsReadOnly = true });
            tid = "Erfassung.HaltungManagement.AnzahlHochboxen";
            farmData.ItemGroups[1].Add(new ItemViewModel { LabelWidth = 250, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Anzahl Hochboxen", ValueKnd = ItemViewModel.ValueKind.Counter, ValueWidth = 150, ValueId = tid, ValueData = visitFrame.Consultation[tid], IsMandatory = true, IsReadOnly = true });
            tid = "Erfassung.HaltungManagement.AnzahlTiefboxen";
            farmData.ItemGroups[1].Add(new ItemViewModel { LabelWidth = 250, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Anzahl Tiefboxen u. hochv. Tiefboxen", ValueKnd = ItemViewModel.ValueKind.Counter, ValueWidth = 150, ValueId = tid, ValueData = visitFrame.Consultation[tid], IsMandatory = true, IsReadOnly = true });

            farmData.ItemGroups[1].Add(new ItemViewModel { LabelWidth = 250, LabelKnd = ItemViewModel.LabelKind.TitleMain, LabelText = "Erfassungssituation", ValueKnd = ItemViewModel.ValueKind.None, ValueWidth = 150 });

            // The date and time rows use the Date and Time value kinds, unlike the Counter and
            // Text rows around them.
            tid = "Erfassung.Betriebsdaten.DatumErfassung";
            farmData.ItemGroups[1].Add(new ItemViewModel { LabelWidth = 250, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Datum der Erfassung", ValueKnd = ItemViewModel.ValueKind.Date, ValueWidth = 150, ValueId = tid, ValueData = visitFrame.Consultation[tid], IsMandatory = true, IsReadOnly = true });
            tid = "Erfassung.Betriebsdaten.UhrzeitErfassung";
            farmData.ItemGroups[1].Add(new ItemViewModel { LabelWidth = 250, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Uhrzeit der Erfassung", ValueKnd = ItemViewModel.ValueKind.Time, ValueWidth = 150, ValueId = tid, ValueData = visitFrame.Consultation[tid], IsMandatory = true, IsReadOnly = true });
            tid = "Erfassung.Betriebsdaten.AnzahlTiereErfassungsgruppe";
            farmData.ItemGroups[1].Add(new ItemViewModel { LabelWidth = 250, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Anzahl Tiere in Erfassungsgruppe", ValueKnd = ItemViewModel.ValueKind.Counter, ValueWidth = 150, ValueId = tid, ValueData = visitFrame.Consultation[tid], IsMandatory = true, IsReadOnly = true });
            tid = "Erfassung.Betriebsdaten.Erfasser";
            farmData.ItemGroups[1].Add(new ItemViewModel { LabelWidth = 250, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Erfasser", ValueKnd = ItemViewModel.ValueKind.Text, ValueWidth = 150, ValueId = tid, ValueData = visitFrame.Consultation[tid], IsReadOnly = true });
            tid = "Erfassung.Betriebsdaten.ErfassungsCode";
            // The capture code is marked mandatory and carries a Description text as well as its
            // label.
            farmData.ItemGroups[1].Add(new ItemViewModel { LabelWidth = 250, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Erfassungscode", Description = "Technischer Code für diesen Besuch. Dient zum Ableich, fall der Betriebsname geändert oder anonymisiert wurde.", ValueKnd = ItemViewModel.ValueKind.Counter, ValueWidth = 150, ValueId = tid, ValueData = visitFrame.Consultation[tid], IsMandatory = true, IsReadOnly = true });

            // Callers raise the FarmData notification after this replacement.
            this.FarmData = farmData;
        }
    }

    /// <summary>
    /// Bildablage
    /// </summary>
    public class ImageTabViewModel : ViewModelBase
    {
        /// <summary>
        /// The same collection instance is kept and refilled, so bindings to it see the changes
        /// through its collection notifications.
        /// </summary>
        public ObservableCollection<ImageItemViewModel> Images { get; set; }

        public ImageTabViewModel()
        {
            this.Images = new ObservableCollection<ImageItemViewModel>();
        }

        /// <summary>
        /// Nothing to set up; it returns this so that calls can be chained.
        /// </summary>
        public ImageTabViewModel Init()
        {

            return this;
        }

        public void UpdateVM(VisitFrame visitFrame)
        {
            this.UpdateImages(visitFrame);
            // Raised as well as the collection's own notifications, so bindings that read the
            // property again are updated too.
            this.RaisePropertyChanged("Images");
        }

        private void UpdateImages(VisitFrame visitFrame)
        {
            // Cleared before the null check, so a null frame leaves the view with no images and
            // not stale ones.
            this.Images.Clear();

            if (visitFrame == null) { return; }

            // Sort is called on the frame's own collection before copying, so the view shows the
            // images in the order their elements define.
            visitFrame.Images.Sort();

            foreach (var visitImage in visitFrame.Images)
            {
                // Each image gets its own item view model, created with Init and then bound to one
                // visit image.
                var newImage = new ImageItemViewModel().Init();
                newImage.UpdateVM(visitImage);
                this.Images.Add(newImage);
            }
        }
    }
}
