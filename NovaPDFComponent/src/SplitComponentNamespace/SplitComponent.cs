using WAFramework;

namespace NovaPDFComponent.SplitComponentNamespace
{
    /// <summary>The component of the split group; the group edits no value of its own.</summary>
    public class SplitComponent : Component
    {
    }
}
