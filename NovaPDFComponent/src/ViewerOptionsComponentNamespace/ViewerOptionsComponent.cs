/*
 * Exposes the options that control how a viewer opens the document, taken from a
 * ViewerOptionsPreset, as view properties keyed by the preset's property names. Alongside them,
 * one atom per option or group names the view property it edits and the kind of control to use.
 * FullScreenView stores nothing of its own: it reads and writes PageModeView, and PageModeView's
 * setter announces a change of FullScreenView so the combo box and the checkbox stay in step. The
 * combo-box atoms hand ChooseFrom the enum type of the property they edit.
 */
using WAFramework;

namespace NovaPDFComponent.ViewerOptionsComponentNamespace
{
    public class ViewerOptionsComponent : Component
    {
        /// <summary>
        /// Any write to PageMode, whether from the combo box or through FullScreenView, also raises
        /// a change for FullScreenView, since that value is computed from PageMode and has no key
        /// of its own.
        /// </summary>
        public PageModeType PageModeView { get { return GetView<PageModeType>("PageMode"); } set { SetView("PageMode", value); OnPropertyChanged("FullScreenView"); } }

        /// <summary>The full screen page mode, as an on/off choice.</summary>
        public bool FullScreenView { get { return PageModeView == PageModeType.FullScreen; } set { PageModeView = value ? PageModeType.FullScreen : PageModeType.UseNone; } }

        public PageLayoutType PageLayoutView { get { return GetView<PageLayoutType>("PageLayout"); } set { SetView("PageLayout", value); } }
        public ZoomType ZoomView { get { return GetView<ZoomType>("Zoom"); } set { SetView("Zoom", value); } }
        public PageScalingType PageScalingView { get { return GetView<PageScalingType>("PageScaling"); } set { SetView("PageScaling", value); } }
        public bool StartPageView { get { return GetView<bool>("StartPage"); } set { SetView("StartPage", value); } }
        public int PageNumberView { get { return GetView<int>("PageNumber"); } set { SetView("PageNumber", value); } }
        public bool ResizeWindowView { get { return GetView<bool>("ResizeWindow"); } set { SetView("ResizeWindow", value); } }
        public bool ShowDocTitleView { get { return GetView<bool>("ShowDocTitle"); } set { SetView("ShowDocTitle", value); } }
        public bool HideMenubarView { get { return GetView<bool>("HideMenubar"); } set { SetView("HideMenubar", value); } }
        public bool HideToolbarsView { get { return GetView<bool>("HideToolbars"); } set { SetView("HideToolbars", value); } }
        public bool HideUserView { get { return GetView<bool>("HideUser"); } set { SetView("HideUser", value); } }
        public TransitionType TransitionView { get { return GetView<TransitionType>("Transition"); } set { SetView("Transition", value); } }
    }

    public class ViewerOptionsSelectionAtom : SelectionAtom
    {
    }

    public class PageModeAtom : ValueAtom
    {
        /// <summary>
        /// Given PageModeType, the same enum that PageModeView holds, so the combo's values and the
        /// stored value share one type.
        /// </summary>
        public PageModeAtom() : base("PageModeView", AtomControlKind.ComboBox) { ChooseFrom(typeof(PageModeType)); }
    }

    public class PageLayoutAtom : ValueAtom
    {
        public PageLayoutAtom() : base("PageLayoutView", AtomControlKind.ComboBox) { ChooseFrom(typeof(PageLayoutType)); }
    }

    public class ZoomAtom : ValueAtom
    {
        public ZoomAtom() : base("ZoomView", AtomControlKind.ComboBox) { ChooseFrom(typeof(ZoomType)); }
    }

    public class PageScalingAtom : ValueAtom
    {
        public PageScalingAtom() : base("PageScalingView", AtomControlKind.ComboBox) { ChooseFrom(typeof(PageScalingType)); }
    }

    public class StartPageAtom : FieldsAtom
    {
        public StartPageAtom()
        {
            Add("StartPageView", AtomControlKind.CheckBox);
            // Page numbers are kept to 1..99999; the preset's Default() uses 1, the lower bound.
            Add("PageNumberView", AtomControlKind.Numeric).Range(1, 99999);
        }
    }

    public class ResizeWindowAtom : ValueAtom
    {
        public ResizeWindowAtom() : base("ResizeWindowView", AtomControlKind.CheckBox) { }
    }

    public class ShowDocTitleAtom : ValueAtom
    {
        public ShowDocTitleAtom() : base("ShowDocTitleView", AtomControlKind.CheckBox) { }
    }

    public class HideMenubarAtom : ValueAtom
    {
        public HideMenubarAtom() : base("HideMenubarView", AtomControlKind.CheckBox) { }
    }

    public class HideToolbarsAtom : ValueAtom
    {
        public HideToolbarsAtom() : base("HideToolbarsView", AtomControlKind.CheckBox) { }
    }

    public class HideUserAtom : ValueAtom
    {
        public HideUserAtom() : base("HideUserView", AtomControlKind.CheckBox) { }
    }

    public class TransitionAtom : ValueAtom
    {
        public TransitionAtom() : base("TransitionView", AtomControlKind.ComboBox) { ChooseFrom(typeof(TransitionType)); }
    }

    public class FullScreenAtom : ValueAtom
    {
        /// <summary>
        /// Ticking sets PageMode to FullScreen and unticking sets UseNone, so a mode chosen earlier
        /// is lost: choosing UseThumbs, then ticking, then unticking leaves UseNone, not UseThumbs.
        /// </summary>
        public FullScreenAtom() : base("FullScreenView", AtomControlKind.CheckBox) { }
    }
}
