/*
 * Plain record tying a tab index to a NovaWork handler, the Preset type shown, its breadcrumb and
 * a semantic string.
 */
using System;
using WAFramework;

namespace ProfileManager
{
    class NovaView
    {
        public NovaView()
        {
            GuiHandler = null;
        }
        public int TabIndex { get; set; }

        public NovaWork GuiHandler{ get; set;  }
        public Type PresetType { get; set; }
        public NovaCrumb Crumb { get; set; }
        public string Semantic { get; set; }

    }
}
