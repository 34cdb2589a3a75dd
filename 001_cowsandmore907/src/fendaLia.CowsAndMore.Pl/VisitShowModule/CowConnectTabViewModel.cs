/*
 * Shows the milk-quality figures fetched from a regional recording service and lets the user start
 * that fetch for the current visit. LoadDataAction writes the service address, farm number and
 * barn number into the visit's consultation and passes them to CowConnectLogic. On success it runs
 * Save and then Update, which rebuilds CowConnectData from the consultation keys. UpdateVM must
 * run first to bind a VisitFrame, and Init must run first to set the default fields.
 */
using fendaLia.CowsAndMore.Bl.BlUtils;
using fendaLia.CowsAndMore.Bl.BusinessFactory;
using fendaLia.CowsAndMore.Bl.Logic;
using fendaLia.CowsAndMore.Bl.Visit;
using fendaLia.CowsAndMore.Pl.DataPageModule;
using fendaLia.CowsAndMore.Pl.WpfUtils;
using System;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;

namespace fendaLia.CowsAndMore.Pl.VisitShowModule
{
    /// <summary>
    /// CowConnect 
    /// </summary>
    public class CowConnectTabViewModel : ViewModelBase
    {
        /// <summary>
        /// Each get reads the app configuration again and builds a new brush, so a changed
        /// configured color shows on the next read.
        /// </summary>
        public Brush HeaderBrush { get { return new SolidColorBrush(Factory.GetAppConfiguration().AppInfo.HeaderColor); } }
        public Brush ContentBrush { get { return new SolidColorBrush(Factory.GetAppConfiguration().AppInfo.ContentColor); } }
        public Brush FooterBrush { get { return new SolidColorBrush(Factory.GetAppConfiguration().AppInfo.FooterColor); } }

        /// <summary>
        /// Comes from the factory once per instance and does the actual CowConnect load in
        /// LoadDataAction.
        /// </summary>
        private readonly CowConnectLogic cowConnectLogic;
        /// <summary>
        /// Set only by UpdateVM; Update, Save and LoadDataAction all work on this frame.
        /// </summary>
        private VisitFrame currentVisitFrame = null;

        public CowConnectTabViewModel()
        {
            this.cowConnectLogic = Factory.CreateCowConnectLogic();
            this.LoadDataCommand =  new ActionCommand(LoadDataAction);
        }

        /// <summary>
        /// Fills the default LKV fields and an empty page, then returns this so that construction
        /// and Init can be chained in one expression.
        /// </summary>
        public CowConnectTabViewModel Init()
        {
            // GetLkvUrl only knows this value, so it is the one type that yields a non-empty
            // address.
            this.LkvTyp = "NRW";
            this.LkvBetrNr = "276099999999999";
            this.LkvStallNr = "01";
            this.CowConnectData = new DataPageViewModel();

            return this;
        }

        /// <summary>
        /// Read-only view of the bound frame; it stays null until UpdateVM has run.
        /// </summary>
        public VisitFrame VisitFrame { get { return this.currentVisitFrame; } }
        public string LkvTyp { get; set; }
        private string lkvBetrNr;
        /// <summary>
        /// Goes through SetProperty so that bindings see the change; LoadDataAction and Save both
        /// read this value.
        /// </summary>
        public string LkvBetrNr { get { return this.lkvBetrNr; } set { this.SetProperty(ref this.lkvBetrNr, value); } }
        public string LkvStallNr { get; set; }

        /// <summary>
        /// Replaced as a whole by UpdateData instead of being edited in place, so the setter stays
        /// private.
        /// </summary>
        public DataPageViewModel CowConnectData { get; private set; }
        public ICommand LoadDataCommand { get; set; }
        /// <summary>
        /// Bound through LoadDataCommand; the parameter is not used.
        /// </summary>
        public void LoadDataAction(object parameter)
        {
            // Without a bound visit there is no consultation to write the LKV keys into, so the
            // command does nothing.
            if (this.currentVisitFrame == null)
            {
                return;
            }

            // Sets the wait cursor for the whole application while the load runs; each exit path
            // after this point resets it.
            Mouse.OverrideCursor = Cursors.Wait;

            var consultation = this.currentVisitFrame.Consultation;
            // An LkvTyp other than NRW gives an empty address here.
            consultation["CowConnect.LkvUrl"] = this.GetLkvUrl(this.LkvTyp);
            // The farm and barn numbers are passed through FilterLetterDigitAllowed before they
            // reach the logic.
            consultation["CowConnect.LkvBetriebNr"] = this.LkvBetrNr.FilterLetterDigitAllowed(null, false);
            consultation["CowConnect.LkvStallNr"] = this.LkvStallNr.FilterLetterDigitAllowed(null, false);

            var result_message = "";
            if (!this.cowConnectLogic.LoadCowConnect(consultation, out result_message))
            {
                // The cursor is reset before the modal message box opens, so the dialog does not
                // show the wait cursor.
                Mouse.OverrideCursor = null;
                System.Windows.MessageBox.Show("Beim Laden der CowConnect-Daten ist ein Fehler aufgetreten:" + Environment.NewLine +
                    " " + result_message, "CowConnect",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

                return;
            }

            // Save runs before Update: Update throws away the page items and their IsChanged
            // flags, so any unsaved edits must be written first.
            this.Save();
            this.Update();

            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Builds the page from the new frame before storing it, so currentVisitFrame only changes
        /// once the page has been built.
        /// </summary>
        public void UpdateVM(VisitFrame visitFrame)
        {
            this.UpdateData(visitFrame);
            this.RaisePropertyChanged("CowConnectData");
            this.currentVisitFrame = visitFrame;
        }

        /// <summary>
        /// Needs a bound frame: unlike FarmTabViewModel.Update, there is no null check here.
        /// </summary>
        public void Update()
        {
            this.UpdateData(this.currentVisitFrame);
            this.RaisePropertyChanged("CowConnectData");

            // Loads the farm number back from the HIT number key, which Save keeps in step with
            // the LKV farm number.
            this.LkvBetrNr = this.currentVisitFrame.Consultation["Erfassung.Betriebsdaten.HITNummer"];
            this.RaisePropertyChanged("LkvBetrNr");
        }

        /// <summary>
        /// Needs a bound frame: SaveData checks for null, but the two direct writes below do not.
        /// </summary>
        public void Save()
        {
            this.SaveData(this.currentVisitFrame);
            // Writes the same value to both keys, so the next Update reads back what the user
            // typed.
            this.currentVisitFrame.Consultation["Erfassung.Betriebsdaten.HITNummer"] = LkvBetrNr;
            this.currentVisitFrame.Consultation["CowConnect.LkvBetriebNr"] = LkvBetrNr;
        }

        private void SaveData(VisitFrame visitFrame)
        {
            // A missing frame, consultation or property set makes the save do nothing.
            var consultationProperties = visitFrame?.Consultation?.Properties;
            if (consultationProperties == null) { return; }

            if (this.CowConnectData == null) { return; }

            foreach (var itemGroup in this.CowConnectData.ItemGroups)
            {
                foreach (var item in itemGroup)
                {
                    // Only edited items are written back, with ValueData turned into a string.
                    if (item.IsChanged)
                    {
                        PropertyUtils.Set(consultationProperties, item.ValueId, item.ValueData.ToString());
                    }
                    // The flag is cleared on every item, so a later save writes only edits made
                    // after this one.
                    item.IsChanged = false;
                }
            }
        }

        /// <summary>
        /// Builds a fresh page with one group and no flags set, then replaces CowConnectData with
        /// it.
        /// </summary>
        private void UpdateData(VisitFrame visitFrame)
        {
            string tid = "";

            var data = new DataPageViewModel();
            data.TitleShow = false;
            data.TitleMain = "LKV Kennzahlen";
            data.TitleSub = "Ergebnis";
            data.TitelBkgrColor = this.ContentBrush;
            // Must be set before ItemGroups[0] is used below.
            data.ItemGroupCount = 1;
            // milchqQ plus
            data.ItemGroups[0].Add(new ItemViewModel { LabelWidth = 350, LabelKnd = ItemViewModel.LabelKind.TitleMain, LabelText = "milchQplus Kennzahlen", ValueKnd = ItemViewModel.ValueKind.None, ValueWidth = 80, ValueData = "" });
            // Each data row's ValueId is its consultation key, which is what lets SaveData write
            // an edited value back to the same place.
            tid = "CowConnect.MilchQPlus.Prueftag";
            data.ItemGroups[0].Add(new ItemViewModel { LabelWidth = 400, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Prüftag", ValueKnd = ItemViewModel.ValueKind.Date, ValueWidth = 80, ValueId = tid, ValueData = visitFrame.Consultation[tid] });
            tid = "CowConnect.MilchQPlus.Grundgesamtheit";
            data.ItemGroups[0].Add(new ItemViewModel { LabelWidth = 400, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Grundgesamtheit", ValueKnd = ItemViewModel.ValueKind.Counter, ValueWidth = 80, ValueId = tid, ValueData = visitFrame.Consultation[tid] });
            // Separator and title rows have no ValueId; they only give the list its layout.
            data.ItemGroups[0].Add(new ItemViewModel { LabelWidth = 350, LabelKnd = ItemViewModel.LabelKind.TitleSeperator, LabelText = "", ValueKnd = ItemViewModel.ValueKind.None, ValueWidth = 80, ValueData = "" });
            tid = "CowConnect.MilchQPlus.AE.P";
            data.ItemGroups[0].Add(new ItemViewModel { LabelWidth = 400, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Anteil eutergesunder Tiere (%)", ValueKnd = ItemViewModel.ValueKind.Counter, ValueWidth = 80, ValueId = tid, ValueData = visitFrame.Consultation[tid] });
            tid = "CowConnect.MilchQPlus.AC.P";
            data.ItemGroups[0].Add(new ItemViewModel { LabelWidth = 400, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Anteil chronisch euterkranker Tiere (%)", ValueKnd = ItemViewModel.ValueKind.Counter, ValueWidth = 80, ValueId = tid, ValueData = visitFrame.Consultation[tid] });
            tid = "CowConnect.MilchQPlus.NL.P";
            data.ItemGroups[0].Add(new ItemViewModel { LabelWidth = 400, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Anteil Neuinfektionsrate in der Laktation (%)", ValueKnd = ItemViewModel.ValueKind.Counter, ValueWidth = 80, ValueId = tid, ValueData = visitFrame.Consultation[tid] });
            data.ItemGroups[0].Add(new ItemViewModel { LabelWidth = 350, LabelKnd = ItemViewModel.LabelKind.TitleSeperator, LabelText = "", ValueKnd = ItemViewModel.ValueKind.None, ValueWidth = 80, ValueData = "" });
            tid = "CowConnect.MilchQPlus.NTJ.P";
            data.ItemGroups[0].Add(new ItemViewModel { LabelWidth = 400, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Anteil Neuinfektionsrate in der Trockenperiode (%, Jahresmittel)", ValueKnd = ItemViewModel.ValueKind.Counter, ValueWidth = 80, ValueId = tid, ValueData = visitFrame.Consultation[tid] });
            tid = "CowConnect.MilchQPlus.NTM.P";
            data.ItemGroups[0].Add(new ItemViewModel { LabelWidth = 400, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Anteil Neuinfektionsrate in der Trockenperiode (%)", ValueKnd = ItemViewModel.ValueKind.Counter, ValueWidth = 80, ValueId = tid, ValueData = visitFrame.Consultation[tid] });
            tid = "CowConnect.MilchQPlus.HTJ.P";
            data.ItemGroups[0].Add(new ItemViewModel { LabelWidth = 400, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Anteil Heilungsrate in der Trockenperiode (%, Jahresmittel)", ValueKnd = ItemViewModel.ValueKind.Counter, ValueWidth = 80, ValueId = tid, ValueData = visitFrame.Consultation[tid] });
            tid = "CowConnect.MilchQPlus.HTM.P";
            data.ItemGroups[0].Add(new ItemViewModel { LabelWidth = 400, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Anteil Heilungsrate in der Trockenperiode (%)", ValueKnd = ItemViewModel.ValueKind.Counter, ValueWidth = 80, ValueId = tid, ValueData = visitFrame.Consultation[tid] });
            tid = "CowConnect.MilchQPlus.EMJ.P";
            data.ItemGroups[0].Add(new ItemViewModel { LabelWidth = 400, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Anteil Erstlaktierendenmastitisrate (%, Jahresmittel)", ValueKnd = ItemViewModel.ValueKind.Counter, ValueWidth = 80, ValueId = tid, ValueData = visitFrame.Consultation[tid] });
            tid = "CowConnect.MilchQPlus.EMM.P";
            data.ItemGroups[0].Add(new ItemViewModel { LabelWidth = 400, LabelKnd = ItemViewModel.LabelKind.Normal, LabelText = "Anteil Erstlaktierendenmastitisrate (%)", ValueKnd = ItemViewModel.ValueKind.Counter, ValueWidth = 80, ValueId = tid, ValueData = visitFrame.Consultation[tid] });

            // Replaces the page in one step; callers raise the CowConnectData change notification
            // afterwards.
            this.CowConnectData = data;
        }

        /// <summary>
        /// Matches the type without regard to case; any other value, including an empty one,
        /// returns an empty string. A null type would throw at the Equals call, so LkvTyp must be
        /// set, as Init does.
        /// </summary>
        private string GetLkvUrl(string lkvTyp)
        {
            if (lkvTyp.Equals("NRW", StringComparison.InvariantCultureIgnoreCase))
            {
                return "https://app-935-dp.lkv-nrw.de/dlqhttp/rest/ianviarest/startportalwork";
            }
            return "";
        }
    }
}
