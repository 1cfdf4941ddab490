/*
 * Typed static accessors over the string-keyed variable store in AppEnvironment: each property
 * reads and writes one fixed key. Role and Skin store their enum values by member name and parse
 * them back on read. Skin uses the key "Skins", not "Skin".
 */
using ZalviMex.Models;

namespace ZalviMex.Mars.Models
{
    public static class MarsAppEnvironment
    {
        public static string BillSpecification
        {
            get
            {
                return AppEnvironment.GetVariable("BillSpecification");
            }

            set
            {
                AppEnvironment.SetVariable("BillSpecification", value);
            }
        }

        public static string DataProviderPath
        {
            get
            {
                return AppEnvironment.GetVariable("DataProviderPath");
            }

            set
            {
                AppEnvironment.SetVariable("DataProviderPath", value);
            }
        }

        public static string ReportDirLocationFlag
        {
            get 
            {
                return AppEnvironment.GetVariable("ReportDirLocationFlag");
            }

            set
            {
                AppEnvironment.SetVariable("ReportDirLocationFlag", value);
            }
        }

        public static string ReportViewerMutex
        {
            get
            {
                return AppEnvironment.GetVariable("ReportViewerMutex");
            }

            set
            {
                AppEnvironment.SetVariable("ReportViewerMutex", value);
            }
        }

        public static string MainFormMutex
        {
            get
            {
                return AppEnvironment.GetVariable("MainFormMutex");
            }

            set
            {
                AppEnvironment.SetVariable("MainFormMutex", value);
            }
        }

        public static Role Role
        {
            get
            {
                // Enum.Parse throws if the stored text is null or not a Role member name, so
                // "Role" must be set before it is read.
                return (Role)System.Enum.Parse(typeof(Role), AppEnvironment.GetVariable("Role"));
            }

            set
            {
                // Enum.GetName returns null for a value that is not a defined member, so an
                // out-of-range cast stores null, and the next read throws.
                AppEnvironment.SetVariable("Role", System.Enum.GetName(typeof(Role), value));
            }
        }

        public static Theme Skin
        {
            get
            {
                // The same parse rule as Role applies: the "Skins" variable must hold a Theme
                // member name such as "RED".
                return (Theme)System.Enum.Parse(typeof(Theme), AppEnvironment.GetVariable("Skins"));
            }

            set
            {
                AppEnvironment.SetVariable("Skins", System.Enum.GetName(typeof(Theme), value));
            }
        }
    }

    /// <summary>
    /// Stored by name, so renaming a member makes previously stored values unreadable, while
    /// reordering does not.
    /// </summary>
    public enum Theme : int
    {
        BLUE,
        RED
    }
}
