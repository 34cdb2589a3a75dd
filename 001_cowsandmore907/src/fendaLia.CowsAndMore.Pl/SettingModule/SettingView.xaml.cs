using System.Windows.Controls;

namespace fendaLia.CowsAndMore.Pl.SettingModule
{
    /// <summary>
    /// Interaction logic for SettingView.xaml
    /// </summary>
    public partial class SettingView : UserControl
    {
        public SettingView()
        {
            InitializeComponent();
            this.DataContext = PresentationContext.Instance.GetSettingVM();
        }
    }
}
