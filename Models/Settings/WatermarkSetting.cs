namespace ZalviMex.Models.Settings
{
    /// <summary>
    /// 水印设置
    /// </summary>
    public class WatermarkSetting
    {
    }
}
