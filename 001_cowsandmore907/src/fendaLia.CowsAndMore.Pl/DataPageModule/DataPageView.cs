using System.Windows;
using System.Windows.Controls;

namespace fendaLia.CowsAndMore.Pl.DataPageModule
{
    /// <summary>
    /// Shows a DataPageViewModel: its title and its groups side by side, each item in the view of its kind.
    /// </summary>
    public class DataPageView : UserControl
    {
        public DataPageView()
        {
            this.DataContextChanged += (sender, e) => this.Build(this.DataContext as DataPageViewModel);
        }

        private void Build(DataPageViewModel page)
        {
            var pagePanel = new StackPanel();
            if (page != null)
            {
                if (page.TitleShow)
                {
                    pagePanel.Children.Add(new Label { Content = page.TitleMain + "  " + page.TitleSub, Background = page.TitelBkgrColor, FontSize = ItemBaseView.FontSizeHeader });
                }
                var groupPanel = new WrapPanel();
                foreach (var itemGroup in page.ItemGroups)
                {
                    var itemPanel = new StackPanel { Margin = new Thickness(10) };
                    foreach (var item in itemGroup)
                    {
                        var itemView = CreateItemView(item.ValueKnd);
                        itemView.DataContext = item;
                        itemPanel.Children.Add(itemView);
                    }
                    groupPanel.Children.Add(itemPanel);
                }
                pagePanel.Children.Add(groupPanel);
            }
            this.Content = new ScrollViewer { Content = pagePanel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }

        private static ItemBaseView CreateItemView(ItemViewModel.ValueKind valueKind)
        {
            switch (valueKind)
            {
                case ItemViewModel.ValueKind.None: return new ItemLabelView();
                case ItemViewModel.ValueKind.Enum: return new ItemEnumView();
                case ItemViewModel.ValueKind.Time: return new ItemTimeView();
                default:                           return new ItemEntryView();
            }
        }
    }
}
