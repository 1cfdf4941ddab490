/*
 * Names the dynamic items a printed report can fill, numbered implicitly 0 through 6.
 */
using ZalviMex.Models.Settings;

namespace ZalviMex.Mars.Models.Settings
{
    public enum DynamicPrintSettingItem 
    {
        Creator,
        Auditor,
        SignAndSeal,
        SoftwareVersion,
        CurrentDate,
        ReportPrefix,
        AgentAndDate
    }
}
