/*
 * Hosts the control panel and sets its data context to the control view model from
 * PresentationContext.Instance, right after the XAML components are built.
 */
using fendaLia.CowsAndMore.Bl.BusinessFactory;
using fendaLia.CowsAndMore.Pl.WpfUtils;
using System.Windows;
using System.Windows.Controls;

namespace fendaLia.CowsAndMore.Pl.CntrlModule
{
    /// <summary>
    /// Interaction logic for CntrlView.xaml
    /// </summary>
    public partial class CntrlView : UserControl
    {
        public CntrlView()
        {
            InitializeComponent();
            this.DataContext = PresentationContext.Instance.GetCntrlVM();
        }
    }

}
