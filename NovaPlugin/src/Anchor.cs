/*
 * Plain data holder with an anchor type, a used flag, an offset and a percentage flag.
 */
namespace NovaPlugin
{
    class Anchor
    {
        public AnchorType type;
        public bool isUsed;
        public double offset;
        public bool usedPercentage;
    }
}
