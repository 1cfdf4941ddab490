/*
 * Holds the fonts for a report's title, table title row and table bottom row. Each font starts as
 * its own copy of the system default font. Equals compares the three fonts by value, and Clone
 * makes a copy whose fonts are separate objects from the original's.
 */
using System.Drawing;
using ZalviMex.Models.Settings;

namespace ZalviMex.Mars.Models.Settings
{
    public class FontSettings : IReportSettings
    {
        public FontSettings()
        {
            // Cloning gives each property its own Font object, so the three properties never share
            // one instance.
            TitleFont = SystemFonts.DefaultFont.Clone() as Font;
            TableBottomFont = SystemFonts.DefaultFont.Clone() as Font;
            TableTitleFont = SystemFonts.DefaultFont.Clone() as Font;
        }

        public Font TitleFont { get; set; }//title
        public Font TableTitleFont { get; set; }//table title row
        public Font TableBottomFont { get; set; }//table bottom row

        public bool Equals(IReportSettings setting)
        {
            // The types must match exactly, so an instance of a subclass never equals a
            // FontSettings.
            if (setting == null || setting.GetType() != GetType())
            {
                return false;
            }
            var result = true;

            var obj = setting as FontSettings;
            // Font.Equals compares by value (family, size, style, unit), not by reference.
            result &= this.TitleFont.Equals(obj.TitleFont);
            result &= this.TableTitleFont.Equals(obj.TableTitleFont);
            result &= this.TableBottomFont.Equals(obj.TableBottomFont);
            return result;
        }

        /// <summary>
        /// The explicit interface member routes to the typed Clone, so callers holding
        /// IReportSettings get a FontSettings.
        /// </summary>
        IReportSettings IReportSettings.Clone()
        {
            return this.Clone();
        }

        public FontSettings Clone()
        {
            // The null-conditional clones keep a null font null instead of throwing.
            return new FontSettings
            {
                TitleFont = this.TitleFont?.Clone() as Font,
                TableTitleFont = this.TableTitleFont?.Clone() as Font,
                TableBottomFont = this.TableBottomFont?.Clone() as Font,
            };
        }
    }
}
