// Stand-in for AvalonDock (Xceed.Wpf.AvalonDock), which NuGet does not serve here: a docking
// manager that shows its one anchorable's content in place, docked; it never floats.
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Markup;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock
{
    [ContentProperty(nameof(Layout))]
    public class DockingManager : ContentControl
    {
        private LayoutAnchorable layout;

        /// <summary>
        /// Layout is one LayoutAnchorable here, not AvalonDock's LayoutRoot; its Content is copied
        /// in when set, and later changes to that Content are not shown.
        /// </summary>
        public LayoutAnchorable Layout
        {
            get { return layout; }
            set { layout = value; Content = value?.Content; }
        }
    }
}

namespace Xceed.Wpf.AvalonDock.Layout
{
    public abstract class LayoutElement : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetValue<T>(ref T field, T value, string name)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    [ContentProperty(nameof(Content))]
    public class LayoutAnchorable : LayoutElement
    {
        private bool isFloating;
        private double floatingWidth;
        private double floatingHeight;

        public object Content { get; set; }
        public bool IsFloating { get { return isFloating; } set { SetValue(ref isFloating, value, nameof(IsFloating)); } }
        public double FloatingWidth { get { return floatingWidth; } set { SetValue(ref floatingWidth, value, nameof(FloatingWidth)); } }
        public double FloatingHeight { get { return floatingHeight; } set { SetValue(ref floatingHeight, value, nameof(FloatingHeight)); } }
    }
}
