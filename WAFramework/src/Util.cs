/*
 * Holds the values shared by every component and a few search helpers. WafGlobalInformation is one
 * eagerly created instance whose Values dictionary each Component reads in its constructor;
 * OnValuesUpdated raises ValuesUpdated so that a subscribed Component re-reads Values and
 * refreshes its bindings. Util walks element trees upward, mixing visual and logical parents, or
 * downward through the visual tree, and finds a preset in a list by reference or Id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace WAFramework
{
    public delegate void WafGlobalEventHandler(object sender, EventArgs e);

    /// <summary>Values shared by every component (e.g. "MainWindow"); OnValuesUpdated tells the components.</summary>
    public class WafGlobalInformation
    {
        /// <summary>
        /// Created when the type is first used; the private constructor keeps this the only
        /// instance.
        /// </summary>
        private static readonly WafGlobalInformation _instance = new WafGlobalInformation();

        private WafGlobalInformation()
        {
            Values = new Dictionary<string, object>();
        }

        public static WafGlobalInformation Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Components keep this same dictionary object in GlobalValues, so an entry added here is
        /// already visible to them; the event only makes them reload their views.
        /// </summary>
        public Dictionary<string, object> Values { get; private set; }

        public event WafGlobalEventHandler ValuesUpdated;

        public void OnValuesUpdated()
        {
            ValuesUpdated?.Invoke(this, EventArgs.Empty);
        }
    }

    public static class Util
    {
        /// <summary>The element itself or its nearest ancestor that is of the given type or derives from it.</summary>
        public static object TryFindParentByBase(DependencyObject child, Type type)
        {
            // The walk starts at child itself, so a matching child is returned; a null child gives
            // null.
            for (DependencyObject current = child; current != null; current = GetParent(current))
            {
                if (type.IsInstanceOfType(current))
                {
                    return current;
                }
            }
            return null;
        }

        /// <summary>The element itself or its nearest ancestor of exactly the given type.</summary>
        public static object TryFindParentByType(DependencyObject child, Type type)
        {
            for (DependencyObject current = child; current != null; current = GetParent(current))
            {
                if (current.GetType() == type)
                {
                    return current;
                }
            }
            return null;
        }

        /// <summary>The first element with the name below the root, searched level by level in the visual tree.</summary>
        public static DependencyObject TryFindFirstChildByName(ScrollViewer root, string name)
        {
            Queue<DependencyObject> queue = new Queue<DependencyObject>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                DependencyObject current = queue.Dequeue();
                // The root is skipped even if named; level-by-level order returns the shallowest
                // match, e.g. a depth-1 element before a depth-3 one with the same name.
                if (current != root && current is FrameworkElement && ((FrameworkElement)current).Name == name)
                {
                    return current;
                }
                // VisualTreeHelper accepts only Visual or Visual3D, so other nodes end their
                // branch.
                if (current is Visual || current is Visual3D)
                {
                    for (int i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++)
                    {
                        queue.Enqueue(VisualTreeHelper.GetChild(current, i));
                    }
                }
            }
            return null;
        }

        /// <summary>The preset of the list with the same Id as the given one, or null.</summary>
        public static Preset SelectPresetInList(ObservableCollection<Preset> presets, Preset preset)
        {
            if (presets == null || preset == null)
            {
                return null;
            }
            foreach (Preset item in presets)
            {
                // Matching on Id finds the list's own instance for a copy, such as one made by
                // Preset's copy constructor, which keeps the Id.
                if (item == preset || item.Id == preset.Id)
                {
                    return item;
                }
            }
            return null;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element is Visual || element is Visual3D)
            {
                DependencyObject parent = VisualTreeHelper.GetParent(element);
                if (parent != null)
                {
                    return parent;
                }
            }
            // Used when there is no visual parent or the element is not visual.
            return LogicalTreeHelper.GetParent(element);
        }
    }
}
