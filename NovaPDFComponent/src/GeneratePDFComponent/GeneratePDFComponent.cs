// The first action of every profile, generating the PDF itself. Its preset has no values of its own:
// the action list reads its name and description and the ActionPreset under it ("generate PDF/action").
using WAFramework;

namespace NovaPDFComponent.GeneratePDFComponent
{
    public class GeneratePDFPreset : Preset
    {
        public GeneratePDFPreset()
        {
        }

        public GeneratePDFPreset(GeneratePDFPreset other)
            : base(other)
        {
        }
    }

    public class GeneratePDFComponent : Component
    {
    }
}
