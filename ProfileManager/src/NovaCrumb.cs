/*
 * Breadcrumb tree node: a crumb holds display and semantic names, a component Guid, an image, a
 * clickable flag and its own child crumbs.
 */
using System;
using WAFramework;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace ProfileManager
{
    public class NovaCrumb
    {
        private string _name;
      
        public NovaCrumb()
        {
            // Children start as an empty observable collection, so crumbs can be added at once and
            // bound views see changes.
            Crumbs = new ObservableCollection<NovaCrumb>();
            IsClickable = true;
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        
        public string SemanticName { get; set; }

        public Guid Component { get; set; }
        public bool IsClickable { get; set; }

        public ObservableCollection<NovaCrumb> Crumbs { get; set; }

        public Image Image { get; set; }

        /// <summary>
        /// Returns Name, so controls showing the crumb without a template display its name.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
