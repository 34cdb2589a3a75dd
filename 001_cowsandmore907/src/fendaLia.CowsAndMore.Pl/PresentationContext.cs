/*
 * Builds and holds one instance of each presentation view model and hands them out through
 * getters, so every caller shares the same objects. The constructor wires the view models
 * together. The tab view models are passed into the visit view model, that view model goes into
 * the control view model, and the control view model goes into the main window view model.
 */
using fendaLia.CowsAndMore.Pl.CntrlModule;
using fendaLia.CowsAndMore.Pl.MainModule;
using fendaLia.CowsAndMore.Pl.SettingModule;
using fendaLia.CowsAndMore.Pl.VisitShowModule;

namespace fendaLia.CowsAndMore.Pl
{
     public class PresentationContext
    {
        /// <summary>
        /// Created by the static initializer, so the whole view model graph is built on first use
        /// of the class.
        /// </summary>
        public static readonly PresentationContext Instance = new PresentationContext();

        readonly MainWindowViewModel mainWindowVM;
        readonly CntrlViewModel cntrlVM;
        readonly SettingViewModel settingVM;
        readonly VisitShowViewModel visitShowVM;
        readonly ImageTabViewModel imageTabVM;
        readonly CowConnectTabViewModel cowConnectTabVM;
        readonly FarmTabViewModel farmTabVM;

        PresentationContext()
        {
            settingVM = new SettingViewModel().Init();
            imageTabVM = new ImageTabViewModel().Init();
            cowConnectTabVM = new CowConnectTabViewModel().Init();
            farmTabVM = new FarmTabViewModel().Init();
            // Dependencies are created before their consumers; reordering these lines would pass
            // fields that are still null into Init.
            visitShowVM = new VisitShowViewModel().Init(farmTabVM, cowConnectTabVM, imageTabVM);
            cntrlVM = new CntrlViewModel().Init(visitShowVM);
            mainWindowVM = new MainWindowViewModel().Init(cntrlVM);
        }

        public MainWindowViewModel GetMainWindowVM()
        {
            return mainWindowVM;
        }

        public CntrlViewModel GetCntrlVM()
        {
            return cntrlVM;
        }

        public VisitShowViewModel GetVisitShowVM()
        {
            return visitShowVM;
        }

        public ImageTabViewModel GetImageTabVM()
        {
            return imageTabVM;
        }

        public CowConnectTabViewModel GetCowConnectTabVM()
        {
            return cowConnectTabVM;
        }

        public FarmTabViewModel GetFarmTabVM()
        {
            return farmTabVM;
        }

        public SettingViewModel GetSettingVM()
        {
            return settingVM;
        }

    }
}
