using fendaLia.CowsAndMore.Bl.Visit;
using fendaLia.CowsAndMore.Pl.WpfUtils;

namespace fendaLia.CowsAndMore.Pl.VisitShowModule
{
    /// <summary>
    /// Ein Bild der Bildablage
    /// </summary>
    public class ImageItemViewModel : ViewModelBase
    {
        public ImageItemViewModel Init()
        {
            return this;
        }

        public string ImageId { get; private set; }

        public string ImagePath { get; private set; }

        public void UpdateVM(VisitImage visitImage)
        {
            this.ImageId = visitImage.ImageId;
            this.ImagePath = visitImage.ImagePath;
            this.RaisePropertyChanged(nameof(ImageId));
            this.RaisePropertyChanged(nameof(ImagePath));
        }
    }
}
