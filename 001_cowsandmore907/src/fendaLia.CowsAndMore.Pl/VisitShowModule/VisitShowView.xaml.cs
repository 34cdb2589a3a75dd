using System.Windows.Controls;

namespace fendaLia.CowsAndMore.Pl.VisitShowModule
{
    /// <summary>
    /// Interaction logic for VisitShowView.xaml
    /// </summary>
    public partial class VisitShowView : UserControl
    {
        public VisitShowView()
        {
            InitializeComponent();
            this.DataContext = PresentationContext.Instance.GetVisitShowVM();
        }
    }
}
