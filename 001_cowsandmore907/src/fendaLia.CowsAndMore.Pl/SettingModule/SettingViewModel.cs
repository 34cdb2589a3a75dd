using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using fendaLia.CowsAndMore.Context;
using fendaLia.CowsAndMore.Pl.WpfUtils;

namespace fendaLia.CowsAndMore.Pl.SettingModule
{
    /// <summary>
    /// Die Lizenzen des Server-Abgleichs: eine "appId|appKey" je Zeile.
    /// </summary>
    public class SettingViewModel : ViewModelBase
    {
        private string licenseText;

        public SettingViewModel()
        {
            this.SettingSaveCommand = new ActionCommand(this.SettingSaveAction);
        }

        public SettingViewModel Init()
        {
            return this;
        }

        public void UpdateVM()
        {
            this.LicenseText = string.Join(Environment.NewLine, AppSettings.LicenseList.Cast<string>());
        }

        public string LicenseText { get { return this.licenseText; } set { this.SetProperty(ref this.licenseText, value); } }

        public ICommand SettingSaveCommand { get; set; }
        private void SettingSaveAction(object parameter)
        {
            var licenseList = new StringCollection();
            foreach (var line in (this.LicenseText ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!string.IsNullOrWhiteSpace(line))
                    licenseList.Add(line.Trim());
            }
            AppSettings.LicenseList = licenseList;
            AppSettings.Save();
            this.UpdateVM();
            MessageBox.Show($"Es wurden  {licenseList.Count}  Lizenzen gespeichert.", "Einstellungen", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
    }
}
