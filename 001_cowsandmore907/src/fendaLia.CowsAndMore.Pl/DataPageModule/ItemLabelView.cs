using System.Windows;
using System.Windows.Controls;

namespace fendaLia.CowsAndMore.Pl.DataPageModule
{
    public class ItemLabelView : ItemBaseView
    {
        //-------------------------------------------------------------
        #region ViewModel

        protected override Control CreateDataView()
        {
            return new TextBox();
        }

        protected override void InitDataView(Label labelView, Control dataView)
        {
            if (labelView == null)
                return;
            labelView.MinWidth = 300;
            labelView.Margin   = new Thickness(0, 10, 0, 0);
            if (dataView == null)
                return;
            dataView.Visibility = Visibility.Hidden;
        }

        protected override void UpdateDataView(Label labelView, Control dataView)
        {
            ItemViewModel vmodel = DataContext as ItemViewModel;
            if (labelView == null)
                return;
            if (dataView == null)
                return;
            if (vmodel == null)
                return;
            labelView.Content  = vmodel.LabelText;
            labelView.MinWidth = (vmodel.LabelWidth + vmodel.ValueWidth);
            if      (vmodel.LabelKnd == ItemViewModel.LabelKind.TitleMain    ) { labelView.FontWeight = FontWeights.Bold;    labelView.FontSize = FontSizeHeader;  }
            else if (vmodel.LabelKnd == ItemViewModel.LabelKind.TitleSub     ) { labelView.FontWeight = FontWeights.Bold;    labelView.FontSize = FontSizeDefault;                    }
            else if (vmodel.LabelKnd == ItemViewModel.LabelKind.TitleSeperator) { labelView.FontWeight = FontWeights.Normal;  labelView.FontSize = 1;  labelView.MaxHeight = 1;  }
            else                                                               { labelView.FontWeight = FontWeights.Normal;  labelView.FontSize = FontSizeDefault;                    }
        }
        #endregion


    }
}
