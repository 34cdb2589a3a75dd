/*
 * Starts the WPF application by hooking a handler for unhandled UI-thread exceptions, loading
 * configuration, and then creating and showing the main window. The handler logs the exception and
 * shows an error dialog instead of letting the application close.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using fendaLia.CowsAndMore.Bl.BusinessFactory;
using fendaLia.CowsAndMore.Context;
using fendaLia.CowsAndMore.Pl.MainModule;

namespace fendaLia.CowsAndMore.Pl
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            this.DispatcherUnhandledException += this.OnDispatcherUnhandledException;
            // Configuration is loaded before the main window exists, because the window's view
            // models read configuration values such as the title, icon and font size.
            Factory.CreateConfigurationLogic().LoadConfiguration();

            MainWindow mainWindow = new MainWindow();
            mainWindow.Show();
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Logger.WriteException(e.Exception);

            e.Handled = true;
            MessageBox.Show("Unbekannter Systemfehler ist aufgetreten." + Environment.NewLine +
                            "Detailierte Informationen finden sie in der Log-Datei" + Environment.NewLine + Environment.NewLine +
                            "Bitte beenden sie die Anwendung.", "Unbekannter Systemfehler", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
        }
    }
}
