// Stand-in for the report engine's component model (Stimulsoft.Report.Components), which is not
// available here: pages, bands, texts and containers holding a tree of components, with the few
// plain values (name, style name, text, brush colour, font) that layouts save and styles copy.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Printing;

namespace Stimulsoft.Report.Components
{
    public class StiComponent
    {
        public string Name { get; set; }

        /// <summary>
        /// Name of the style the component takes its look from; empty when it has none.
        /// </summary>
        public string ComponentStyle { get; set; } = string.Empty;

        public Color BackColor { get; set; } = Color.Transparent;

        public StiContainer Parent { get; internal set; }
    }

    public class StiContainer : StiComponent
    {
        public StiContainer()
        {
            Components = new StiComponentsCollection(this);
        }

        public StiComponentsCollection Components { get; private set; }

        /// <summary>
        /// Every component inside this one, depth first, parents before their children.
        /// </summary>
        public StiComponentsCollection GetComponents()
        {
            var result = new StiComponentsCollection(null);
            foreach (var component in Components)
            {
                result.Add(component);
                var container = component as StiContainer;
                if (container != null)
                {
                    foreach (var child in container.GetComponents())
                    {
                        result.Add(child);
                    }
                }
            }
            return result;
        }
    }

    public class StiComponentsCollection : Collection<StiComponent>
    {
        private readonly StiContainer _owner;

        public StiComponentsCollection(StiContainer owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, StiComponent item)
        {
            if (_owner != null)
            {
                item.Parent = _owner;
            }
            base.InsertItem(index, item);
        }
    }

    public class StiPage : StiContainer
    {
        public StiWatermark Watermark { get; set; } = new StiWatermark();

        public StiPageOrientation Orientation { get; set; } = StiPageOrientation.Portrait;

        public StiMargins Margins { get; set; } = new StiMargins();

        public PaperKind PaperSize { get; set; } = PaperKind.A4;
    }

    public class StiBand : StiContainer
    {
    }

    public class StiPageHeaderBand : StiBand
    {
    }

    public class StiPageFooterBand : StiBand
    {
    }

    public class StiText : StiComponent
    {
        public string Text { get; set; }

        public Font Font { get; set; } = new Font(FontFamily.GenericSansSerif, 10);
    }

    public class StiWatermark : ICloneable
    {
        public string Text { get; set; }

        public Font Font { get; set; } = new Font(FontFamily.GenericSansSerif, 100);

        public object Clone()
        {
            return new StiWatermark { Text = Text, Font = Font?.Clone() as Font };
        }
    }

    public class StiMargins : ICloneable
    {
        public double Left { get; set; } = 1;

        public double Right { get; set; } = 1;

        public double Top { get; set; } = 1;

        public double Bottom { get; set; } = 1;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
