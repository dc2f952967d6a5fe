using System;
using System.Windows;
using System.Windows.Threading;

namespace UpdateApplication
{
    public static class ExtensionMethods
    {
        private static readonly Action EmptyDelegate = delegate () { };

        /// <summary>
        /// Lets the dispatcher render the element now, while the caller keeps the UI thread busy.
        /// </summary>
        public static void Refresh(this UIElement uiElement)
        {
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
        }
    }
}
