/*
 * Code-behind for the main window: it takes its view model from the shared presentation context
 * and asks that view model to refresh once the window has loaded.
 */
using System.Windows;
using fendaLia.CowsAndMore.Pl.WpfUtils;

namespace fendaLia.CowsAndMore.Pl.MainModule
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            this.DataContext = PresentationContext.Instance.GetMainWindowVM();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (this.DataContext as MainWindowViewModel).UpdateVM();
        }

    }
}
