/*
 * Converts a URI string into a bitmap image for binding, and returns null for a null, empty or
 * whitespace value.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace fendaLia.CowsAndMore.Pl.WpfUtils
{
    [ValueConversion(typeof(string), typeof(ImageSource))]
    public class ConverterStringToImageSource : ConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string imageUri = value as string;
            if (string.IsNullOrWhiteSpace(imageUri))
            {
                return null;
            }

            return ImageSourceFromUri(imageUri);
        }

        public static ImageSource ImageSourceFromUri(string imageUri)
        {
            Uri myUri = new Uri(imageUri);

            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.UriSource = myUri;
            // OnLoad reads the whole image during EndInit, so the file is not held open
            // afterwards. IgnoreImageCache forces a fresh read when the same URI is loaded again.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            bitmapImage.EndInit();
            return bitmapImage;
        }
    }
}
