using System;
using System.Collections.Generic;

namespace ProfileManager
{
    public partial class NovaUtil
    {
        private Dictionary<Guid, NovaView> _views;

        /// <summary>
        /// The view of each registered component, by GUID: its tab, typed preset, semantic name and breadcrumb
        /// (MainWindow.SetGuiHandlers gives each its page). The breadcrumbs form the semantic tree below the
        /// profile's (Views[ProfileComponent].Crumb is the breadcrumb bar's root); each is named by the
        /// resource keyed by its class name (NovaProfile, SaveOptions, Content, GeneratePDF, ...).
        /// </summary>
        internal Dictionary<Guid, NovaView> Views
        {
            get
            {
                if (_views == null)
                {
                    _views = new Dictionary<Guid, NovaView>();
                    Dictionary<string, NovaCrumb> crumbs = new Dictionary<string, NovaCrumb>();
                    foreach (Entry entry in _entries)
                    {
                        NovaView view = new NovaView { TabIndex = entry.TabIndex, PresetType = entry.PresetType, Semantic = entry.Semantic };
                        if (entry.TabIndex >= 0 || entry.Semantic == "content" || entry.Semantic == "generate PDF")
                        {
                            string name = ClassName(entry.Semantic);
                            view.Crumb = crumbs[entry.Semantic] = new NovaCrumb { Name = App._resources != null && App._resources.Contains(name) ? App._resources[name].ToString() : name, SemanticName = entry.Semantic, Component = entry.Guid };
                        }
                        _views[entry.Guid] = view;
                    }
                    foreach (KeyValuePair<string, NovaCrumb> crumb in crumbs)
                    {
                        foreach (string child in ChildSemantics(crumb.Key, true))
                        {
                            if (crumbs.ContainsKey(child))
                            {
                                crumb.Value.Crumbs.Add(crumbs[child]);
                            }
                        }
                    }
                }
                return _views;
            }
        }
    }
}
