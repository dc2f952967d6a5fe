using WAFramework;

namespace NovaPDFComponent.ImageConversionComponentNamespace
{
    /// <summary>How colours are dithered when images are converted (older profiles store the number).</summary>
    public enum DitherType
    {
        None,
        FloydSteinberg,
        Ordered
    }

    /// <summary>
    /// Converts high colour (HC), indexed (I) images and text and graphics (TG) to fewer colours:
    /// ConvertType* is the number of the target kind, Treshold* the monochrome threshold.
    /// </summary>
    public class ImageConversionPreset : Preset
    {
        public ImageConversionPreset()
        {
        }

        public ImageConversionPreset(ImageConversionPreset other)
            : base(other)
        {
        }

        public bool ConvertHC { get; set; }
        public int ConvertTypeHC { get; set; }
        public bool DitherHC { get; set; }
        public DitherType DitherTypeHC { get; set; }
        public int TresholdHC { get; set; }
        public bool ConvertI { get; set; }
        public int ConvertTypeI { get; set; }
        public bool DitherI { get; set; }
        public DitherType DitherTypeI { get; set; }
        public int TresholdI { get; set; }
        public bool ConvertTG { get; set; }
        public int ConvertTypeTG { get; set; }
        public int TresholdTG { get; set; }

        public override void Default()
        {
            base.Default();
            ConvertHC = ConvertI = ConvertTG = false;
            ConvertTypeHC = ConvertTypeI = ConvertTypeTG = 0;
            DitherHC = DitherI = false;
            DitherTypeHC = DitherTypeI = DitherType.None;
            TresholdHC = TresholdI = TresholdTG = 128;
        }
    }
}
