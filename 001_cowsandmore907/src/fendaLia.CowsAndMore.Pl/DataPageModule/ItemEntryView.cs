using System;
using System.Windows;
using System.Windows.Controls;

namespace fendaLia.CowsAndMore.Pl.DataPageModule
{
    public class ItemEntryView : ItemBaseView
    {
        //-------------------------------------------------------------
        #region ViewModel

        protected override Control CreateDataView()
        {
            return new TextBox();
        }

        protected override void InitDataView(Label labelView, Control dataView)
        {
            if (dataView == null)
                return;
            TextBox dataBox = dataView as TextBox;
            if (dataBox == null)
                return;
            //-----------
            dataBox.Text = "Text";
            dataBox.HorizontalContentAlignment = HorizontalAlignment.Left;
            dataBox.FontWeight                 = FontWeights.Normal;
            dataBox.FontSize                   = FontSizeDefault;
            dataBox.Padding                    = new Thickness(2);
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
            TextBox dataBox = dataView as TextBox;
            if (dataBox == null)
                return;
            //-----------
            dataBox.MinWidth = vmodel.ValueWidth;
            if      (vmodel.ValueKnd == ItemViewModel.ValueKind.Text)   dataBox.HorizontalContentAlignment = HorizontalAlignment.Left;
            else if (vmodel.ValueKnd == ItemViewModel.ValueKind.Counter) dataBox.HorizontalContentAlignment = HorizontalAlignment.Right;
            else if (vmodel.ValueKnd == ItemViewModel.ValueKind.Number)  dataBox.HorizontalContentAlignment = HorizontalAlignment.Right;
            else                                                         dataBox.HorizontalContentAlignment = HorizontalAlignment.Center;
            //-----------
            string value;
            if      (vmodel.ValueData == null) value = "";
            else if (vmodel.ValueData is IConvertible) value = (vmodel.ValueData as IConvertible).ToString(System.Globalization.CultureInfo.CurrentUICulture);
            else                               value = vmodel.ValueData.ToString();
            dataBox.Text = value;
            dataBox.TextChanged += DataView_Changed;
        }

        private void DataView_Changed(object sender, TextChangedEventArgs e)
        {
            ItemViewModel vmodel = DataContext as ItemViewModel;
            if (vmodel == null)
                return;
            //-----------
            string value = (sender as TextBox)?.Text;
            if (String.IsNullOrWhiteSpace(value)) value = "";
            vmodel.ValueData = value;
            vmodel.IsChanged = true;
        }
        #endregion


    }
}
