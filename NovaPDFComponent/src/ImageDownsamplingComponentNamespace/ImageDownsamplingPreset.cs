using WAFramework;

namespace NovaPDFComponent.ImageDownsamplingComponentNamespace
{
    /// <summary>How pixels are merged when an image is downsampled (older profiles store the number).</summary>
    public enum DownsampleType
    {
        None,
        Average,
        Bicubic,
        Subsample
    }

    /// <summary>Lowers the resolution (DPI) of high colour (HC), indexed (I) and monochrome (M) images.</summary>
    public class ImageDownsamplingPreset : Preset
    {
        public ImageDownsamplingPreset()
        {
        }

        public ImageDownsamplingPreset(ImageDownsamplingPreset other)
            : base(other)
        {
        }

        public bool DownsampleHC { get; set; }
        public DownsampleType DownsampleTypeHC { get; set; }
        public int ResolutionHC { get; set; }
        public bool DownsampleI { get; set; }
        public DownsampleType DownsampleTypeI { get; set; }
        public int ResolutionI { get; set; }
        public bool DownsampleM { get; set; }
        public DownsampleType DownsampleTypeM { get; set; }
        public int ResolutionM { get; set; }

        public override void Default()
        {
            base.Default();
            DownsampleHC = DownsampleI = DownsampleM = false;
            DownsampleTypeHC = DownsampleTypeI = DownsampleTypeM = DownsampleType.Average;
            ResolutionHC = ResolutionI = 150;
            ResolutionM = 300;
        }
    }
}
