using System;
using System.Windows;
using System.Windows.Controls;

namespace fendaLia.CowsAndMore.Pl.DataPageModule
{
    public class ItemTimeView : ItemBaseView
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
            if (dataView == null)
                return;
            TextBox dataBox = dataView as TextBox;
            if (dataBox == null)
                return;
            //-----------
            dataBox.Text                        = System.DateTime.Now.ToString("HH:mm:ss");
            dataBox.HorizontalContentAlignment  = HorizontalAlignment.Center;
            dataBox.FontWeight                  = FontWeights.Normal;
            dataBox.FontSize                    = FontSizeDefault;
            dataBox.Padding                     = new Thickness(2);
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
            DateTime value = System.DateTime.Now;
            if      (vmodel.ValueData is DateTime) value = (DateTime) vmodel.ValueData;
            else if (vmodel.ValueData is TimeSpan) value = System.DateTime.Today + (TimeSpan) vmodel.ValueData;
            else if (vmodel.ValueData == null || !DateTime.TryParse(vmodel.ValueData.ToString(), out value)) value = System.DateTime.Now;
            dataBox.Text = value.ToString("HH:mm");
        }
        #endregion


    }
}
