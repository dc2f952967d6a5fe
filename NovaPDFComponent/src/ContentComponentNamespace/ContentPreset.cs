// The page content of a profile as a layout object: a ContentPreset has no values of its own; its
// layout and border are its references ("layout", "border").
using WAFramework;

namespace NovaPDFComponent.ContentComponentNamespace
{
    public class ContentPreset : Preset
    {
        public ContentPreset()
        {
        }

        public ContentPreset(ContentPreset other)
            : base(other)
        {
        }
    }
}
