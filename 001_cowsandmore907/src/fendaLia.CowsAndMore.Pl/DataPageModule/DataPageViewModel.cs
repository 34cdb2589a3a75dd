using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using fendaLia.CowsAndMore.Pl.WpfUtils;

namespace fendaLia.CowsAndMore.Pl.DataPageModule
{
    /// <summary>
    /// A page of items, shown in groups side by side.
    /// </summary>
    public class DataPageViewModel : ViewModelBase
    {
        private int itemGroupCount;

        public bool   TitleShow      { get; set; }
        public string TitleMain      { get; set; }
        public string TitleSub       { get; set; }
        public Brush  TitelBkgrColor { get; set; }

        public int ItemGroupCount
        {
            get { return this.itemGroupCount; }
            set
            {
                this.itemGroupCount = value;
                this.ItemGroups = Enumerable.Range(0, value).Select(i => new ViewModelCollectionBase<ItemViewModel>()).ToList();
            }
        }

        public List<ViewModelCollectionBase<ItemViewModel>> ItemGroups { get; private set; } = new List<ViewModelCollectionBase<ItemViewModel>>();
    }
}
