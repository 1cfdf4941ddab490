using Stimulsoft.Report;

namespace ZalviMex.Models.Settings
{
    /// <summary>图片类型报表中，图片的布局方式。当图片小于整个报表容器时，会出现不同的展示结果。</summary>
    public enum ImageLayout
    {
        /// <summary>无（图片居于左上角）</summary>
        None = 0,
        /// <summary>磁贴</summary>
        Tile = 1,
        /// <summary>中心（图片居中）</summary>
        Center = 2,
        /// <summary>伸展</summary>
        Stretch = 3,
        /// <summary>缩放</summary>
        Zoom = 4
    }

    /// <inheritdoc cref="StiPageOrientation"/>
    public enum PaperOrientation
    {
        /// <summary>横向</summary>
        Horizontal = 0,
        /// <summary>纵向</summary>
        Vertical = 1
    }
}
