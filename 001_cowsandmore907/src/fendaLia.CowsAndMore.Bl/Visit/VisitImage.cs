using System;
using System.Collections.Generic;
using System.IO;

namespace fendaLia.CowsAndMore.Bl.Visit
{
    /// <summary>
    /// An image in the folder of a visit; its id is the file name without extension.
    /// </summary>
    public class VisitImage : IComparable<VisitImage>
    {
        public static readonly ISet<string> SupportedImageTypes = new HashSet<string>(new[] { ".jpg", ".jpeg", ".png", ".bmp" }, StringComparer.OrdinalIgnoreCase);

        public VisitImage(string imagePath)
        {
            this.ImagePath = imagePath;
            this.ImageId = Path.GetFileNameWithoutExtension(imagePath);
        }

        public string ImageId { get; }
        public string ImagePath { get; }

        public int CompareTo(VisitImage other)
        {
            return string.Compare(this.ImageId, other?.ImageId, StringComparison.OrdinalIgnoreCase);
        }
    }
}
