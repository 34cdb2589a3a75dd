/*
 * Main window view model that exposes a title, default font size and icon built from the
 * application configuration, and forwards refresh requests to the control view model it receives
 * through Init.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using fendaLia.CowsAndMore.Bl.BusinessFactory;
using fendaLia.CowsAndMore.Context;
using fendaLia.CowsAndMore.Pl.CntrlModule;
using fendaLia.CowsAndMore.Pl.WpfUtils;

namespace fendaLia.CowsAndMore.Pl.MainModule
{
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Static cache, so the icon file is read at most once and shared by every instance.
        /// </summary>
        private static ImageSource applicationIcon;
        private CntrlViewModel cntrlVM;

        public static string TitleText => Factory.GetAppConfiguration().AppInfo.TitleName + "  " + Context.AppContext.ExeVersion;

        public static double FontSizeDefault => Factory.GetAppConfiguration().AppInfo.DefaultFontSize;


        public static ImageSource TitleIcon
        {
            get
            {
                if (applicationIcon == null)
                {
                    string iconName = Factory.GetAppConfiguration().AppInfo.TitleIconName;
                    // The configured icon name is turned into a full resource path, and the path
                    // is loaded as a bitmap frame.
                    applicationIcon = BitmapFrame.Create(new Uri(Factory.CreateConfigurationLogic().GetConfigResourcePath(iconName)));
                }

                return applicationIcon;
            }
        }

        public MainWindowViewModel()
        {

        }

        /// <summary>
        /// Returns this so construction and wiring can be chained in one expression; UpdateVM needs
        /// this call first, since it uses the stored control view model.
        /// </summary>
        public MainWindowViewModel Init(CntrlViewModel cntrlVM)
        {
            this.cntrlVM = cntrlVM;
            
            return this;
        }

        public void UpdateVM()
        {
            cntrlVM.UpdateVM();
        }

    }
}
