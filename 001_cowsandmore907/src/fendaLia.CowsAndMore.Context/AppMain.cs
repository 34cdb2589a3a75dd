using System;
using System.Windows;

namespace fendaLia.CowsAndMore.Context
{
    public static class AppMain
    {
        [STAThread]
        public static void Main()
        {
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture   = (AppContext.Culture);
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = (AppContext.CultureUi);
            Logger.Open();
            //-----------
            string dataRoot;
            if (!Bl.BusinessFactory.Factory.TryInit(out dataRoot))
            {
                String error = "Der Anwender benötigt Schreibrechte auf dem Daten-Verzeichnis." + Environment.NewLine
                             + "  User: '"  + Environment.UserName + "@" + Environment.UserDomainName + "'" + Environment.NewLine
                             + "  Path: '"  + dataRoot + "'" + Environment.NewLine
                             + "Bitte informieren sie ihren Administrator. Das Programm wird beendet.";
                MessageBox.Show(error);
                Environment.Exit(1);
            }
            //-----------
            Pl.App application = new Pl.App();
            application.Run();
            //-----------
        }
    }
}
