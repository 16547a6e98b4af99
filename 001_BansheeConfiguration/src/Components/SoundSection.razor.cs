/*
 * Code-behind for a Blazor sound-management component that keeps numbered MP3 files (000.mp3,
 * 001.mp3, …) in one subdirectory per folder tab on a chosen drive. LoadSoundFiles scans those
 * directories into SoundFilesPerFolder and LastFilesInFolder, and every other operation relies on
 * that snapshot. Adding, deleting, reordering and resetting change the files on disk, then rescan
 * and re-render so the snapshot matches the disk again. Playback goes through the injected
 * AudioService, which is stopped whenever the drive or folder changes or a delete starts.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Components;
using BansheeConfiguration.Services;
using NAudio.Wave;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using System.Text.RegularExpressions;
using Path = System.IO.Path;

namespace BansheeConfiguration.Components
{
    public partial class SoundSection
    {
        [Inject] public AudioPlayerService AudioService { get; set; }

        public string CurrentFolder { get; set; } = "Global";
        public string CurrentDrive { get; set; } = "";
        /// <summary>
        /// Each list holds full paths in ascending number order, forming an unbroken run starting
        /// at 000.
        /// </summary>
        public Dictionary<string, List<string>> SoundFilesPerFolder = new();
        /// <summary>
        /// Highest number in each folder's unbroken run, or -1 when the run is empty; AddSoundFile
        /// numbers new files from it.
        /// </summary>
        public Dictionary<string, int> LastFilesInFolder = new();
        public string Bobby = "";
        public bool FolderSupportsSounds { get; set; } = false;

        protected override async Task OnInitializedAsync()
        {
            // Compile dictionaries
            foreach (var folder in FolderTabs.Folders.Skip(1))
            {
                // Entries are created for every folder tab except the first, so the current
                // folder's keys already exist when AddSoundFile and DeleteSound read them.
                SoundFilesPerFolder.Add(folder, new());
                LastFilesInFolder.Add(folder, -1);
            }
        }

        /// <summary>
        /// Changes the displayed folder
        /// </summary>
        /// <param name="folder"></param>
        public void ChangeFolder(string drive, string folder)
        {
            if (string.IsNullOrWhiteSpace(folder))
            {
                folder = "Global";
            }

            // Without a drive, nothing changes, including the folder chosen above.
            if (string.IsNullOrWhiteSpace(drive))
            {
                return;
            }

            FolderSupportsSounds = folder != "Global";
            bool isDriveChanged = CurrentDrive != drive;
            bool isFolderChanged = CurrentFolder != folder;

            CurrentDrive = drive;
            CurrentFolder = folder;

            // Playback is stopped only on an actual change, so choosing the same drive and folder
            // again keeps a sound playing.
            if (isDriveChanged || isFolderChanged)
                AudioService.StopAudio();

            // A drive change rescans every folder; a folder change on the same drive only switches
            // the view, because all folders were already loaded.
            if (isDriveChanged)
            {
                LoadSoundFiles(false);
            }

            StateHasChanged();
        }

        /// <summary>
        /// Loads the generic sound files for each folder. If onlyCurrentFolder is true it will only load the current folder
        /// </summary>
        /// <param name="onlyCurrentFolder"></param>
        public void LoadSoundFiles(bool onlyCurrentFolder = false)
        {
            Debug.WriteLine($"LoadSoundFiles called, {onlyCurrentFolder} only");

            Regex reg = new Regex(@"^\d{3}$"); // Checks whether the file name is a 3 digit number

            IEnumerable<string> foldersToCheck = FolderTabs.Folders.Skip(1);
            if (onlyCurrentFolder)
            {
                foldersToCheck = new List<string>() { CurrentFolder };
                SoundFilesPerFolder[CurrentFolder].Clear();
            }


            foreach (var folder in foldersToCheck)
            {
                var folderPath = Path.Combine(CurrentDrive, folder);
                // If the directory does not exist, the folder is left with an empty list and its
                // LastFilesInFolder entry is not updated.
                SoundFilesPerFolder[folder] = new List<string>();

                if (Directory.Exists(folderPath))
                {
                    Debug.WriteLine($"Directory {folderPath} exists");
                    // Sorting by name matches numeric order because the regex allows only names of
                    // exactly three digits.
                    var soundFiles = Directory.GetFiles(folderPath, "*.mp3")
                                     .Where(path => reg.IsMatch(Path.GetFileNameWithoutExtension(path)))
                                     .OrderBy(f => new FileInfo(f).Name)
                                     .ToList();

                    int counter = 0;
                    foreach (var file in soundFiles)
                    {
                        // Files are only taken while their numbers follow on from 000; the first
                        // gap ends the scan. With 000, 001 and 003, the first two are added, then
                        // 003 does not match counter 2 and the loop stops.
                        if ((int.Parse(System.IO.Path.GetFileNameWithoutExtension(file))) != counter)
                        {
                            Debug.WriteLine("Skipped");
                            break;
                        }
                        Debug.WriteLine($"Added: {file}");
                        SoundFilesPerFolder[folder].Add(file);
                        counter++;

                        // Caps the run at 256 files, numbers 000 to 255.
                        if (counter >= 256)
                        {
                            break;
                        }
                    }

                    // Counter is one past the last accepted number: in the example above it is 2,
                    // so the stored value is 1; an empty folder stores -1.
                    LastFilesInFolder[folder] = --counter;
                }
                else
                {
                    Debug.WriteLine($"Directory {folderPath} does not exist");
                }
            }
        }

        /// <summary>
        /// Add a sound file to the selected folder/configuration
        /// </summary>
        public async void AddSoundFile()
        {
            try
            {
                // On Windows wav, flac and aac are offered as well and converted below; the Mac
                // platforms offer mp3 only.
                var customFileType = new FilePickerFileType(
                new Dictionary<DevicePlatform, IEnumerable<string>>
                {
                    { DevicePlatform.WinUI, new[] { ".mp3", ".wav", ".flac", ".aac" } },
                    { DevicePlatform.macOS, new[] { "mp3" } },
                    { DevicePlatform.MacCatalyst, new[] { "mp3" } }
                });

                IEnumerable<FileResult> files = await FilePicker.Default.PickMultipleAsync(new PickOptions
                {
                    PickerTitle = "Please Pick Your Audio Files",
                    FileTypes = customFileType
                });

                if (files != null)
                {
                    bool hasAdded = false;
                    // New files continue after the last contiguous number, e.g. 000–004 present
                    // gives 005 first.
                    int nextNumber = LastFilesInFolder[CurrentFolder] + 1;

                    foreach (var file in files)
                    {
                        var extension = new FileInfo(file.FileName).Extension.ToLowerInvariant();
                        var destination = Path.Combine(CurrentDrive, CurrentFolder, FormatFileName(nextNumber));

                        // FileInfo.Extension includes the leading dot, and it is lowercased, so
                        // ".MP3" is also copied directly.
                        if (extension == "mp3" || extension == ".mp3")
                        {
                            // Copy without overwrite throws if the name exists; the outer catch
                            // then skips the remaining files, lists the ones added and tells the
                            // user.
                            File.Copy(file.FullPath, destination);
                            hasAdded = true;
                            nextNumber++;
                        }
                        else
                        {
                            // Other formats are decoded with Media Foundation and encoded to MP3
                            // at 192000 bit/s; if the reader itself cannot open the file, the
                            // outer catch handles it.
                            using (var reader = new MediaFoundationReader(file.FullPath))
                            {
                                try
                                {
                                    MediaFoundationEncoder.EncodeToMp3(reader, destination, 192000);
                                    hasAdded = true;
                                    nextNumber++;
                                }
                                catch (Exception)
                                {
                                    // A failed conversion does not advance nextNumber, so the next
                                    // picked file takes the same name.
                                    await Application.Current.MainPage.DisplayAlert("Conversion Failed", "Conversion failed, please manually convert or upload an MP3 file", "OK");
                                }
                            }
                        }
                    }

                    if (hasAdded)
                    {
                        // Only the current folder is rescanned, which picks up the new files and
                        // moves LastFilesInFolder forward.
                        LoadSoundFiles(true);
                    }
                    StateHasChanged();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"PickMultipleFilesAsync failed with: {ex.Message}");
                // Rescans so the list shows any files written before the failure.
                LoadSoundFiles(true);
                StateHasChanged();
                await Application.Current.MainPage.DisplayAlert("Adding Failed", $"Not every sound was added: {ex.Message}", "OK");
            }
        }

        public async void DeleteSound(string path)
        {
            // Playback is stopped before asking, even if the user then cancels.
            AudioService.StopAudio();
            bool doDelete = await Application.Current.MainPage.DisplayAlert("Confirm Delete", "Are you sure you wish to delete this sound file? This action can not be undone.", "Delete", "Cancel");

            bool reArrange = false;
            // Reordering is only offered when the deleted number is below the last one; deleting
            // the last file leaves no gap.
            if (doDelete && int.Parse(Path.GetFileNameWithoutExtension(path)) < LastFilesInFolder[CurrentFolder])
            {
                reArrange = await Application.Current.MainPage.DisplayAlert("Reorder Sounds?", "Do you want to reorder the remaining sounds?\nIf you select no, the next sound you add to this folder will have the same name as the one you are deleting.", "Yes", "No");
            }

            if (doDelete)
            {
                // Delete in any case
                File.Delete(path);

                if (!reArrange)
                {
                    // Without reordering, the rescan stops at the gap: deleting 002 from 000–004
                    // leaves 000 and 001 listed and LastFilesInFolder at 1, so 003 and 004 drop
                    // from the list and the next added file becomes 002.
                    LoadSoundFiles(true);
                    StateHasChanged();
                }
            }

            if (reArrange)
            {
                // reArrange can only be true after a confirmed delete.
                ReorderSoundFiles(path);
            }

        }

        public void PlaySound(string path)
        {
            if (AudioService.IsFilePlaying(path))
            {
                Debug.WriteLine($"File {path} already playing, stopping");
                AudioService.StopAudio();
                return;
            }

            // The callback re-renders through InvokeAsync because it is invoked by the audio
            // service rather than from a component event.
            AudioService.PlayAudio(path, () =>
            {
                InvokeAsync(StateHasChanged);
            });
        }

        private void ReorderSoundFiles(string path)
        {
            // The list has not been rescanned since the delete, so it still contains the deleted
            // path; renaming starts at the entry after it.
            int startCount = SoundFilesPerFolder[CurrentFolder].IndexOf(path) + 1;

            for (int i = startCount; i < SoundFilesPerFolder[CurrentFolder].Count; i++)
            {
                var file = SoundFilesPerFolder[CurrentFolder][i];
                var fileNo = int.Parse(Path.GetFileNameWithoutExtension(file));

                var newFile = Path.Combine(CurrentDrive, CurrentFolder, FormatFileName(fileNo - 1));

                // Files are moved in ascending order, so each target name has just been freed:
                // after deleting 002, 003 becomes 002, then 004 becomes 003.
                System.IO.File.Move(file, newFile);
            }

            LoadSoundFiles(true);
            StateHasChanged();
        }

        /// <summary>
        /// Zero-pads to three digits, e.g. 7 becomes "007.mp3".
        /// </summary>
        private string FormatFileName(int number) => number.ToString("000") + ".mp3";

        public void ResetAudioFiles()
        {
            foreach (var f in FolderTabs.Folders.Skip(1))
            {
                foreach (var sound in SoundFilesPerFolder[f])
                {
                    // Only files in the loaded lists are deleted, so anything past a gap or above
                    // 255 stays on disk.
                    File.Delete(sound);
                }
            }

            // A full rescan resets every folder to an empty list with LastFilesInFolder at -1.
            LoadSoundFiles();
            StateHasChanged();
        }
    }
}
