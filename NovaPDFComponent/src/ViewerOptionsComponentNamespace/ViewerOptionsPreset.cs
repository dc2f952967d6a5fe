/*
 * Declares an enum for each choosable viewer option and the ViewerOptionsPreset that stores one
 * value per option; Default() resets every option to its starting value after the base reset.
 */
using WAFramework;

namespace NovaPDFComponent.ViewerOptionsComponentNamespace
{
    public enum PageModeType
    {
        UseNone,
        UseOutlines,
        UseThumbs,
        /// <summary>
        /// FullScreen is the member ViewerOptionsComponent.FullScreenView tests for, and UseNone is
        /// what it writes when full screen is switched off.
        /// </summary>
        FullScreen
    }

    public enum PageLayoutType
    {
        OneColumn,
        Continuous,
        TwoPageLeft,
        TwoPageRight
    }

    public enum PageScalingType
    {
        /// <summary>
        /// None is the zero value, so a PageScaling never assigned reads as None, while Default()
        /// sets AppDefault.
        /// </summary>
        None,
        AppDefault
    }

    public enum ZoomType
    {
        AppDefault,
        Fit,
        Width,
        Height,
        Zoom25,
        Zoom50,
        Zoom75,
        Zoom100,
        Zoom150,
        Zoom200,
        Zoom300,
        Zoom400
    }

    /// <summary>The page transition a viewer shows in full screen mode (the PDF names).</summary>
    public enum TransitionType
    {
        None,
        Split,
        Blinds,
        Box,
        Wipe,
        Dissolve,
        Glitter
    }

    /// <summary>How a PDF viewer opens the document.</summary>
    public class ViewerOptionsPreset : Preset
    {
        public ViewerOptionsPreset()
        {
        }

        public ViewerOptionsPreset(ViewerOptionsPreset other)
            : base(other)
        {
        }

        public PageModeType PageMode { get; set; }
        public PageLayoutType PageLayout { get; set; }
        public ZoomType Zoom { get; set; }
        public PageScalingType PageScaling { get; set; }
        public bool StartPage { get; set; }
        public int PageNumber { get; set; }
        public bool ResizeWindow { get; set; }
        public bool ShowDocTitle { get; set; }
        public bool HideMenubar { get; set; }
        public bool HideToolbars { get; set; }
        public bool HideUser { get; set; }
        public TransitionType Transition { get; set; }

        public override void Default()
        {
            // The base reset runs first, so the assignments below are the values these properties
            // hold when Default() returns.
            base.Default();
            PageMode = PageModeType.UseNone;
            PageLayout = PageLayoutType.OneColumn;
            Zoom = ZoomType.AppDefault;
            PageScaling = PageScalingType.AppDefault;
            StartPage = false;
            // 1 is the lowest page number the StartPageAtom's box accepts.
            PageNumber = 1;
            ResizeWindow = ShowDocTitle = HideMenubar = HideToolbars = HideUser = false;
            Transition = TransitionType.None;
        }
    }
}
