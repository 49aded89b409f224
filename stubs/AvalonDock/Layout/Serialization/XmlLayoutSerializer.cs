// Stands in for AvalonDock's XmlLayoutSerializer (namespace AvalonDock.Layout.Serialization): saves
// where each anchorable of a DockingManager is (by its ContentId) and its size, and puts the
// anchorables back there when the file is read.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace AvalonDock.Layout.Serialization
{
    public class LayoutSerializationCallbackEventArgs : EventArgs
    {
        public LayoutSerializationCallbackEventArgs(LayoutContent model, object content)
        {
            Model = model;
            Content = content;
        }

        public LayoutContent Model { get; private set; }

        public object Content { get; set; }

        /// <summary>True leaves the content where it is.</summary>
        public bool Cancel { get; set; }
    }

    public class XmlLayoutSerializer
    {
        private readonly DockingManager _manager;

        public XmlLayoutSerializer(DockingManager manager)
        {
            _manager = manager;
        }

        /// <summary>Raised for each stored anchorable found in the layout, before it is moved.</summary>
        public event EventHandler<LayoutSerializationCallbackEventArgs> LayoutSerializationCallback;

        public DockingManager Manager
        {
            get { return _manager; }
        }

        public void Serialize(string filepath)
        {
            using (var writer = new StreamWriter(filepath))
                Serialize(writer);
        }

        /// <summary>
        /// Writes only the anchorables that have a ContentId, each with its side and auto-hide
        /// sizes, whereas AvalonDock's serializer writes the whole layout tree, documents and panes
        /// included.
        /// </summary>
        public void Serialize(TextWriter writer)
        {
            LayoutRoot layout = _manager.Layout;
            var root = new XElement("LayoutRoot");
            foreach (var anchorable in layout.Descendents().OfType<LayoutAnchorable>().Where(a => !string.IsNullOrEmpty(a.ContentId)))
            {
                root.Add(new XElement("LayoutAnchorable",
                    new XAttribute("ContentId", anchorable.ContentId),
                    new XAttribute("Side", SideOf(layout, anchorable)),
                    new XAttribute("AutoHideWidth", anchorable.AutoHideWidth),
                    new XAttribute("AutoHideHeight", anchorable.AutoHideHeight)));
            }
            new XDocument(root).Save(writer);
        }

        public void Deserialize(string filepath)
        {
            using (var reader = new StreamReader(filepath))
                Deserialize(reader);
        }

        /// <summary>
        /// Moves the anchorables already in the manager's layout back to their stored side and
        /// sizes, whereas AvalonDock's serializer reads a new layout and replaces the manager's
        /// Layout with it.
        /// </summary>
        public void Deserialize(TextReader reader)
        {
            LayoutRoot layout = _manager.Layout;
            var anchorables = layout.Descendents().OfType<LayoutAnchorable>().ToList();
            foreach (var element in XDocument.Load(reader).Root.Elements("LayoutAnchorable"))
            {
                var anchorable = anchorables.FirstOrDefault(a => a.ContentId == (string)element.Attribute("ContentId"));
                if (anchorable == null)
                    continue;
                var args = new LayoutSerializationCallbackEventArgs(anchorable, anchorable.Content);
                if (LayoutSerializationCallback != null)
                    LayoutSerializationCallback(this, args);
                if (args.Cancel)
                    continue;
                anchorable.Content = args.Content;
                anchorable.AutoHideWidth = (double)element.Attribute("AutoHideWidth");
                anchorable.AutoHideHeight = (double)element.Attribute("AutoHideHeight");
                switch ((string)element.Attribute("Side"))
                {
                    case "Left": layout.LeftSide.Children[0].Children.Add(anchorable); break;
                    case "Right": layout.RightSide.Children[0].Children.Add(anchorable); break;
                    case "Top": layout.TopSide.Children[0].Children.Add(anchorable); break;
                    case "Bottom": layout.BottomSide.Children[0].Children.Add(anchorable); break;
                    default: layout.AnchorablePane.Children.Add(anchorable); break;
                }
            }
        }

        private static string SideOf(LayoutRoot layout, LayoutAnchorable anchorable)
        {
            var side = anchorable.FindParent<LayoutAnchorSide>();
            if (side == layout.LeftSide) return "Left";
            if (side == layout.RightSide) return "Right";
            if (side == layout.TopSide) return "Top";
            if (side == layout.BottomSide) return "Bottom";
            return "Pane";
        }
    }
}
