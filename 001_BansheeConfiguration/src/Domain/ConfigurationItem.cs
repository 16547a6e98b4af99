/*
 * Describes one integer setting with a name, an optional tooltip and rules about which folders it
 * may be applied to. The constructor sets the name and value, and the fluent methods each change
 * flags or lists and return the same instance, so they can be chained. CanBeUsedInFolder reads
 * those flags to decide whether a given folder may use the setting.
 */
namespace BansheeConfiguration.Domain
{
    public class ConfigurationItem
    {
        public string Name { get; set; }

        public string ElementId { get; set; }

        public string Description { get; set; }

        public int Value { get; set; }

        public bool CanBeGlobal = true;

        public bool IsOnlyGlobal = false;

        private bool IsEnabled = false;

        private bool IsNumeric = false;

        private int NumericMin = 0;

        private int NumericMax = 0;

        public List<string> ForbiddenFolders = new List<string>();

        public ConfigurationItem(string name, int value)
        {
            this.Name = name;
            this.Value = value;
            // Only spaces are removed, so "Max Volume" becomes "MaxVolume".
            this.ElementId = name.Replace(" ", "");
        }

        public ConfigurationItem NoGlobal()
        {
            CanBeGlobal = false;
            return this;
        }

        public ConfigurationItem OnlyGlobal()
        {
            IsOnlyGlobal = true;
            // Also resets CanBeGlobal to true, so calling OnlyGlobal after NoGlobal cancels it.
            CanBeGlobal = true;
            return this;
        }

        public ConfigurationItem ForbidFolder(String folder)
        {
            ForbiddenFolders.Add(folder);
            return this;
        }

        public ConfigurationItem AsNumeric(int min, int max, bool enabled = true)
        {
            IsNumeric = true;
            NumericMax = max;
            NumericMin = min;
            // The numeric range and enabled flag are private and are set only here.
            IsEnabled = enabled;
            return this;
        }

        public bool CanBeUsedInFolder(string folder)
        {
            // Forbidden folders are checked first, so listing "Global" here returns false even
            // when CanBeGlobal is true.
            if (ForbiddenFolders.Contains(folder))
            {
                return false;
            }
            else if(string.IsNullOrEmpty(folder) || folder == "Global")
            {
                return CanBeGlobal;
            }
            else {
                // A named folder is allowed unless the item is restricted to global scope.
                return !IsOnlyGlobal;
            }
        }

        public ConfigurationItem SetToolTip(string description)
        {
            Description = description;
            return this;
        }
    }
}
