/*
 * Shows the CowConnect tab with its view model from PresentationContext.Instance and refuses typed
 * text that holds anything other than the digits 0 to 9.
 */
using fendaLia.CowsAndMore.Pl.WpfUtils;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace fendaLia.CowsAndMore.Pl.VisitShowModule
{
    /// <summary>
    /// Interaction logic for CowConnectTabView.xaml
    /// </summary>
    public partial class CowConnectTabView : UserControl
    {
        public CowConnectTabView()
        {
            InitializeComponent();
            this.DataContext = PresentationContext.Instance.GetCowConnectTabVM();
        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            // Setting Handled drops the input: "12a" matches on "a" and is refused, while "12"
            // passes.
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
