using System.Windows.Controls;
using fendaLia.CowsAndMore.Bl.BusinessFactory;

namespace fendaLia.CowsAndMore.Pl.DataPageModule
{
    /// <summary>
    /// An item of a data page: its label and the control that the derived view creates.
    /// </summary>
    public abstract class ItemBaseView : UserControl
    {
        private readonly Label labelView = new Label();
        private readonly Control dataView;

        protected ItemBaseView()
        {
            this.dataView = this.CreateDataView();
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(this.labelView);
            panel.Children.Add(this.dataView);
            this.Content = panel;
            this.labelView.FontSize = FontSizeDefault;
            this.InitDataView(this.labelView, this.dataView);
            this.DataContextChanged += (sender, e) =>
            {
                ItemViewModel vmodel = this.DataContext as ItemViewModel;
                if (vmodel != null)
                {
                    this.labelView.Content  = vmodel.LabelText;
                    this.labelView.MinWidth = vmodel.LabelWidth;
                    this.labelView.ToolTip  = vmodel.Description;
                    this.dataView.IsEnabled = !vmodel.IsReadOnly;
                }
                this.UpdateDataView(this.labelView, this.dataView);
            };
        }

        public static double FontSizeDefault => Factory.GetAppConfiguration().AppInfo.DefaultFontSize;

        public static double FontSizeHeader => FontSizeDefault * 1.5;

        protected abstract Control CreateDataView();

        protected abstract void InitDataView(Label labelView, Control dataView);

        protected abstract void UpdateDataView(Label labelView, Control dataView);
    }
}
