using System.Windows;
using System.Windows.Media;

namespace fendaLia.CowsAndMore.Pl.WpfUtils
{
    public static class DialogWindow
    {
        /// <summary>
        /// Shows the content in a modal window over the main window.
        /// </summary>
        public static bool? ShowDialog(object content, string title, Brush background, bool sizeToContent)
        {
            var window = new Window
            {
                Content = content,
                Title = title,
                Background = background,
                Owner = Application.Current?.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                SizeToContent = sizeToContent ? SizeToContent.WidthAndHeight : SizeToContent.Manual,
            };
            return window.ShowDialog();
        }
    }
}
