/*
 * Plain property bag describing one sub-group: panel name, group type, group name and
 * second-header flag.
 */
using System;

namespace ProfileManager
{
    public class SubGroupData
    {
        public string StackPanelName { get; set; }
        public Type GroupType { get; set; }
        public string GroupName { get; set; }
        public bool HideSecondGroupHeader { get; set; }
    }
}
