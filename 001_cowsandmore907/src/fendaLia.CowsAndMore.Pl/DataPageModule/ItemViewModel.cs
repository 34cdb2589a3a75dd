using System;
using System.Windows;
using fendaLia.CowsAndMore.Pl.WpfUtils;

namespace fendaLia.CowsAndMore.Pl.DataPageModule
{
    public class ItemViewModel : ViewModelItemBase
    {
        //-------------------------------------------------------------
        #region ViewModelItemBase

        public override IComparable  ItemId   => ItemName;
        public override IComparable[] ItemSort => null;
        public override ViewModelBase  ItemParent { get; internal set; }

        #endregion

        //- - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -

        public string  ItemName  { get; set; }

        public int        LabelWidth  { get; set; }
        public LabelKind  LabelKnd    { get; set; }
        public string     LabelText   { get; set; }
        public string     Description { get; set; }

        public string     ValueId     { get; set; }
        public int        ValueWidth  { get; set; }
        public ValueKind  ValueKnd    { get; set; }
        public object     ValueData   { get; set; }
        public object     ValueExtra  { get; set; }

        public bool       IsReadOnly  { get; set; }    // user input
        public bool       IsMandatory { get; set; }    // user input
        public bool       IsChanged   { get; set; }    // user or Db update


        //-------------------------------------------------------------
        #region enum LabelKind, ValueKind

        public enum LabelKind
        {
            Normal          = 0,

            TitleMain       = 1,
            TitleSub        = 2,
            TitleSeperator  = 3,
        }

        public enum ValueKind
        {
            None            = 0,

            Text            = 1,        // String
            Enum            = 2,        // List<String>
            Counter         = 3,        // (int) with UpDown
            Number          = 4,        // (float | int) with Text
            Date            = 5,        // DateTime
            Time            = 6,        // TimeSpan
        }

        #endregion enum LabelKind, ValueKind
    }
}
