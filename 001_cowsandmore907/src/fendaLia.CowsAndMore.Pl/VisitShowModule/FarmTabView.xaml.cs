/*
 * Hosts the farm tab and sets its data context to the farm tab view model from
 * PresentationContext.Instance after the XAML loads.
 */
using fendaLia.CowsAndMore.Pl.WpfUtils;
using System.Windows.Controls;

namespace fendaLia.CowsAndMore.Pl.VisitShowModule
{
    /// <summary>
    /// Interaction logic for FarmTabView.xaml
    /// </summary>
    public partial class FarmTabView : UserControl
    {
        public FarmTabView()
        {
            InitializeComponent();
            this.DataContext = PresentationContext.Instance.GetFarmTabVM();
        }

    }
}
