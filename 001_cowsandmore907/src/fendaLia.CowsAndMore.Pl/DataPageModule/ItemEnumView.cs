using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace fendaLia.CowsAndMore.Pl.DataPageModule
{
    public class ItemEnumView : ItemBaseView
    {
        //-------------------------------------------------------------
        #region ViewModel

        protected override Control CreateDataView()
        {
            return new ComboBox();
        }

        protected override void InitDataView(Label labelView, Control dataView)
        {
            if (dataView == null)
                return;
            ComboBox dataBox = dataView as ComboBox;
            if (dataBox == null)
                return;
            //-----------
            dataBox.SelectedIndex               = 0;
            dataBox.ItemsSource                 = new string[] { "Item A", "Eintrag B" };
            dataBox.IsEditable                  = false;
            dataBox.HorizontalContentAlignment  = HorizontalAlignment.Left;
            dataBox.FontWeight                  = FontWeights.Normal;
            dataBox.FontSize                    = FontSizeDefault;
            dataBox.Padding                     = new Thickness(5, 3, 5, 3);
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
            ComboBox dataBox = dataView as ComboBox;
            if (dataBox == null)
                return;
            //-----------
            dataBox.MinWidth = vmodel.ValueWidth;
            dataBox.ItemsSource = vmodel.ValueExtra as IList;
            //-----------
            long value = 0;
            if (vmodel.ValueData is Boolean)
                value = (Boolean) vmodel.ValueData ? 1 : 0;
            else if (vmodel.ValueData is String)
            {
                String text = (vmodel.ValueData as String).Trim();
                IList list = vmodel.ValueExtra as IList;
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].ToString().Trim().StartsWith(text))
                        value = i;
                }
            }
            else if (vmodel.ValueData is IConvertible) value = (vmodel.ValueData as IConvertible).ToInt64(System.Globalization.CultureInfo.CurrentUICulture);
            else if (vmodel.ValueData == null || !Int64.TryParse(vmodel.ValueData.ToString(), out value)) value = 0;
            dataBox.SelectedIndex = (int) value;
            dataBox.SelectionChanged += DataView_Changed;
        }

        private void DataView_Changed(object sender, SelectionChangedEventArgs e)
        {
        }
        #endregion


    }
}
