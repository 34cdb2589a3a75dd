using System.Windows.Media;

namespace fendaLia.CowsAndMore.Context
{
    /// <summary>
    /// The program's configuration: the keys of a visit's properties and the look of the program.
    /// </summary>
    public class AppConfiguration
    {
        public string ConfigId { get; set; } = "Standard";

        public string ConfigIdKey { get; set; } = "ConfigId";

        public FarmInfo FarmInfo { get; } = new FarmInfo();

        public AppInfo AppInfo { get; } = new AppInfo();
    }

    public class FarmInfo
    {
        public string FarmNameKey { get; set; } = "Erfassung.Betriebsdaten.Betriebsinhaber";

        public string VisitShortKey { get; set; } = "Erfassung.Betriebsdaten.ErfassungsCode";

        public string FarmPartNameKey { get; set; } = "Erfassung.Betriebsdaten.Stallname";

        public string FarmPartKindKey { get; set; } = "Erfassung.HaltungManagement.BoxenSystem";
    }

    /// <summary>
    /// Colours are held as ARGB numbers, so that no WPF type is loaded before the presentation layer asks for a colour.
    /// </summary>
    public class AppInfo
    {
        public uint HeaderArgb { get; set; } = 0xFF2E7D32;

        public uint ContentArgb { get; set; } = 0xFFE8F5E9;

        public uint FooterArgb { get; set; } = 0xFFC8E6C9;

        public Color HeaderColor { get { return ToColor(HeaderArgb); } }

        public Color ContentColor { get { return ToColor(ContentArgb); } }

        public Color FooterColor { get { return ToColor(FooterArgb); } }

        public string TitleName { get; set; } = "CowsAndMore";

        public double DefaultFontSize { get; set; } = 12;

        public string TitleIconName { get; set; } = "CowsAndMore.png";

        private static Color ToColor(uint argb)
        {
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }
    }
}
