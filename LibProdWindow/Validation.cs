using System;
using System.Windows;
using System.Windows.Controls;

namespace Library
{
    /// <summary>
    /// A field of a product window that failed its check: the message to show (may be empty), the
    /// control to put the focus on and the tab page that holds it (null when none does).
    /// </summary>
    public class Validation : Exception
    {
        public UIElement WindowControl;
        public TabItem WindowTab;

        public Validation(string message, UIElement control) : base(message)
        {
            WindowControl = control;
            WindowTab = null;
            DependencyObject item = control;
            while (item != null && WindowTab == null)
            {
                WindowTab = item as TabItem;
                DependencyObject parent = LogicalTreeHelper.GetParent(item);
                if (parent == null && item is System.Windows.Media.Visual)
                    parent = System.Windows.Media.VisualTreeHelper.GetParent(item);
                item = parent;
            }
        }
    }
}
