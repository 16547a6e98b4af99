/*
 * Builds the list of drives the user can choose from. The list starts with an empty placeholder,
 * then the selected folder if one is set, then removable drives or /Volumes mounts. The
 * constructor fills it once, so RefreshDriveList must be called again after SelectedFolder or the
 * attached drives change.
 */
namespace BansheeConfiguration.Services
{
    public class DriveService
    {
        public List<string> AvailableDrives = new List<string>([""]);

        public string SelectedFolder = "";

        public DriveService()
        {
            RefreshDriveList();
        }

        public bool HasAvailableDrives()
        {
            // The placeholder always sits at index 0, so more than one entry means a real choice
            // exists.
            return AvailableDrives.Count() > 1;
        }

        public void RefreshDriveList()
        {
            AvailableDrives.Clear();
            AvailableDrives.Add("");

            if (!string.IsNullOrEmpty(SelectedFolder)) {
                AvailableDrives.Add(SelectedFolder);
            }

            DriveInfo[] drives = DriveInfo.GetDrives();

            foreach (DriveInfo drive in drives)
            {
                // Technically the second check might not work on iOS and Android
                if (drive.DriveType == DriveType.Removable || drive.Name.StartsWith("/Volumes/"))
                {
                    // If reading the label throws, the Add is skipped and the drive is silently
                    // left out.
                    try
                    {
                        // Only add if we can fetch the volume label
                        string checkLabel = drive.VolumeLabel;

                        AvailableDrives.Add(drive.Name);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
