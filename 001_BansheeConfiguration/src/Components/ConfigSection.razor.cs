/*
 * Backs a settings page that edits option codes kept as lines in config.txt files on a chosen
 * drive: the Global file sits at the drive root and each other folder's file sits in drive/folder.
 * ChangeFolder selects the drive and folder, reloads every file when the drive changes and creates
 * the subfolders. The checkbox and volume handlers change the in-memory Configs and Volumes
 * entries for CurrentFolder, then SaveConfiguration rewrites that folder's file. A volume is
 * stored as one extra line holding volume + 200, and ReadConfigFile turns any line from 200 to 300
 * back into a volume.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BansheeConfiguration.Domain;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Application = Microsoft.Maui.Controls.Application;

namespace BansheeConfiguration.Components;

public partial class ConfigSection : ComponentBase
{
    [Inject]
    public IJSRuntime JSRuntime { get; set; }
    
    /// <summary>
    /// Each option's number is what gets stored, as a string, in Configs and as a line in the file;
    /// all of them are below 200, so they never fall in the 200–300 range that ReadConfigFile
    /// strips out as a volume.
    /// </summary>
    public List<ConfigurationItem> ConfigurationItems = new List<ConfigurationItem>()
    {
        new ConfigurationItem("No Mute", 1).OnlyGlobal()
            .SetToolTip(
                "By default, the controller will only mute when there are no ambient sounds. This can cause popping noises when umutting.\nSetting this forces the controller to never mute the amp, this may result in static when nothing is playing"),
        new ConfigurationItem("Ambient Resume", 2).OnlyGlobal()
            .SetToolTip(
                "Selecting this means when the controller returns to the ambient sounds it will resume where it left off playing, instead of starting the next sound"),
        new ConfigurationItem("No Loop Mode", 20).ForbidFolder("AMB")
            .SetToolTip("Do not replay if input is held when sounds finish, instead go back to ambient"),
        new ConfigurationItem("Interruptible", 21).ForbidFolder("AMB")
            .SetToolTip("If an input is playing, and a different input is triggered, switch to that input"),
        new ConfigurationItem("Self Interruptible", 22).ForbidFolder("AMB")
            .SetToolTip(
                "If an input is playing and is re-triggered, play next sound for the input or restart the sound if only one sound is provided"),
        new ConfigurationItem("Hierarchy Interrupts", 23).ForbidFolder("AMB").ForbidFolder("IN1").SetToolTip(
            "Same as Interruptible, but only inputs of a lower number can interrupt the running input"),
        new ConfigurationItem("Momentary Input", 24).ForbidFolder("AMB")
            .SetToolTip(
                "Only play the input as long as the input is active/triggered. Once released it will immediately stop playing"),
        new ConfigurationItem("Normally-Closed Input", 25).ForbidFolder("AMB")
            .SetToolTip("Use for normally-closed triggers/sensors"),
        new ConfigurationItem("Loop Input Until Another Input Is Triggered", 26).ForbidFolder("AMB")
            .SetToolTip("Once triggered the input will play continuously until another input is triggered."),
        new ConfigurationItem("Play All Sounds in Input", 27).ForbidFolder("AMB").SetToolTip(
            "Play all available sounds in the folder when the input is triggered, sounds will restart at 000.mp3 everytime it's triggered"),
        new ConfigurationItem("Playing Output - Start Mode", 101).SetToolTip(
            "Playing Output is on for 1 second at the begining of an input. Can be used along with Playing Output - End Mode"),
        new ConfigurationItem("Playing Output - End Mode", 102).ForbidFolder("AMB").SetToolTip(
            "Playing output is on for 1 second after the input has finished playing. Can be used along with Playing Output - Start Mode"),
        new ConfigurationItem("Playing Output - Strobe Mode", 103).SetToolTip(
            "Playing Output will strobe while the input is playing. Can be used with any other Playing Output mode"),
        new ConfigurationItem("Playing Output - Off", 104).ForbidFolder("AMB").SetToolTip(
            "Playing Output will remain off for the duration of the input"),
    };

    /// <summary>
    /// ChangeFolder indexes this directly, so a folder key not listed here throws
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<string, string> FolderNameToFriendlyNameMap = new Dictionary<string, string>()
    {
        { "Global", "Global" }, { "AMB", "Ambient" }, { "IN1", "Input 1" }, { "IN2", "Input 2" },
        { "IN3", "Input 3" }, { "IN4", "Input 4" }, { "IN5", "Input 5" }, { "IN6", "Input 6" }
    };


    public string FriendlyFolderName { get; set; } = "";
    public string CurrentFolder { get; set; } = "Global";
    public string CurrentDrive { get; set; } = "";
    /// <summary>
    /// Configs holds each folder's option codes as strings in file order; in Volumes, -1 means no
    /// volume override and 0–100 is a stored volume.
    /// </summary>
    public Dictionary<string, List<string>> Configs = new Dictionary<string, List<string>>();
    public Dictionary<string, int> Volumes = new Dictionary<string, int>();

    /// <summary>
    /// Mirrors Volumes[CurrentFolder] for the page and is -1 when the folder has no volume.
    /// </summary>
    public int CurrentFolderVolume { get; set; } = -1;

    public ConfigSection()
    {
        // Seeding every folder means lookups by CurrentFolder don't throw before a drive has been
        // loaded.
        foreach (var folder in FolderTabs.Folders)
        {
            Configs.Add(folder, new List<string>());
            Volumes.Add(folder, -1);
        }
    }

    public void ChangeFolder(string drive, string folder)
    {
        // An empty drive leaves all state as it was.
        if (string.IsNullOrWhiteSpace(drive))
        {
            return;
        }

        if (string.IsNullOrWhiteSpace(folder))
        {
            folder = "Global";
        }

        // Compared before CurrentDrive is overwritten, so files are reread only for a new drive
        // and switching tabs keeps the in-memory state.
        var changedDrive = CurrentDrive != drive;
        CurrentDrive = drive;
        CurrentFolder = folder;
        FriendlyFolderName = FolderNameToFriendlyNameMap[folder];

        if (changedDrive)
        {
            LoadConfiguration();
        }

        // Read after the possible reload, because LoadConfiguration replaces the Volumes
        // dictionary.
        CurrentFolderVolume = Volumes[CurrentFolder];

        // Like LoadConfiguration, this treats the first folder as the root-level Global one, so
        // only the subfolders are created.
        foreach (var f in FolderTabs.Folders.Skip(1))
        {
            string folderToBeChecked = Path.Combine(CurrentDrive, f);
            if (!Directory.Exists(folderToBeChecked))
            {
                Directory.CreateDirectory(folderToBeChecked);
            }
        }

        StateHasChanged();
    }

    public bool GetCheckedStatus(int value)
    {
        // A folder missing from Configs reads as unchecked instead of throwing.
        if (Configs.ContainsKey(CurrentFolder) && Configs[CurrentFolder].Contains(value.ToString()))
        {
            return true;
        }

        return false;
    }

    public void CheckBoxChangeEvent(int value)
    {
        var newValue = value.ToString();
        // Toggles the code; RemoveAll also drops duplicates, so a file holding "21" twice loses
        // both.
        if (Configs[CurrentFolder].Contains(newValue))
        {
            Configs[CurrentFolder].RemoveAll(x => x == newValue);
        }
        else
        {
            Configs[CurrentFolder].Add(newValue);
        }

        // Every toggle rewrites the folder's whole file at once.
        SaveConfiguration();
    }

    public bool IsVolumeCheckboxChecked()
    {
        return Volumes[CurrentFolder] >= 0;
    }

    public bool IsVolumeDisabled()
    {
        return Volumes[CurrentFolder] < 0;
    }

    public async Task OnVolumeCheckboxChange(ChangeEventArgs e)
    {
        // The checkbox value is expected to be "True" or "False"; anything else makes bool.Parse
        // throw.
        var isChecked = bool.Parse(e.Value.ToString());

        if (CurrentFolder == "Global" & isChecked)
        {
            // Only enabling a volume on Global asks first; declining resets it to -1 and returns
            // without saving.
            if (!await Application.Current.MainPage.DisplayAlert("IMPORTANT",
                    "Enabling volume on the Global settings will DISABLE THE VOLUME DIAL, do you wish to proceed?",
                    "Yes", "No"))
            {
                Volumes[CurrentFolder] = -1;
                //Clear checkbox as blazor doesn't control the js in the html
                StateHasChanged();
                await JSRuntime.InvokeVoidAsync("ClearSoundCheckbox");
                return;
            }
        }

        if (!isChecked)
        {
            Volumes[CurrentFolder] = -1;
        }
        else if (Volumes[CurrentFolder] == -1)
        {
            // Enabling from no volume starts at 100; a volume that is already set is kept.
            Volumes[CurrentFolder] = 100;
        }

        CurrentFolderVolume = Volumes[CurrentFolder];
        SaveConfiguration();
    }

    public void OnVolumeChange(ChangeEventArgs e)
    {
        // An empty box or a value that is not a whole number is ignored; values above 100 are
        // clamped when saving.
        if (!int.TryParse(e.Value?.ToString(), out var volume))
        {
            return;
        }

        // A negative number is stored as is; for example -5 makes SaveConfiguration write no
        // volume line and the slider shows as disabled.
        Volumes[CurrentFolder] = volume;
        SaveConfiguration();
    }

    public void LoadConfiguration()
    {
        // Every folder starts without a volume override (-1); only a volume line in its file sets
        // one, so nothing is kept from the previous drive.
        Volumes = FolderTabs.Folders.ToDictionary(folder => folder, folder => -1);
        // Rebuilt from scratch so no folder list survives from the previous drive; Global gets an
        // empty list even when its file is missing.
        Configs = new Dictionary<string, List<string>>();
        Configs["Global"] = new List<string>();

        //Read global config file and extract volume
        var configFilePath = System.IO.Path.Combine(CurrentDrive, "config.txt");
        if (File.Exists(configFilePath))
        {
            // Volumes is passed in so the volume line found in the file is recorded under this
            // folder's key.
            Configs["Global"] = ReadConfigFile(configFilePath, Volumes, "Global");
        }

        //Read all other configs and extract their volumes
        foreach (var folder in FolderTabs.Folders.Skip(1))
        {
            configFilePath = System.IO.Path.Combine(CurrentDrive, folder, "config.txt");
            if (File.Exists(configFilePath))
            {
                Configs[folder] = ReadConfigFile(configFilePath, Volumes, folder);
            }
            else
            {
                // A missing file gives an empty list so later indexing by folder doesn't throw.
                Configs[folder] = new List<string>();
            }
        }
    }

    public void SaveConfiguration()
    {
        string saveFilePath = null;
        if (CurrentFolder == "Global")
        {
            // Global's file is always written, even with no codes, so it is created if absent.
            saveFilePath = System.IO.Path.Combine(CurrentDrive, "config.txt");
            File.WriteAllLines(saveFilePath, Configs[CurrentFolder]);
        }
        else
        {
            saveFilePath = System.IO.Path.Combine(CurrentDrive, CurrentFolder, "config.txt");
            // A subfolder's file is written only if it already exists or has codes, so an
            // untouched folder gets no empty file.
            if (File.Exists(saveFilePath) || Configs[CurrentFolder].Count > 0)
            {
                var saveFolderPath = System.IO.Path.Combine(CurrentDrive, CurrentFolder);
                if (!Directory.Exists(saveFolderPath))
                {
                    Directory.CreateDirectory(saveFolderPath);
                }

                File.WriteAllLines(saveFilePath, Configs[CurrentFolder]);
            }
        }

        if (Volumes[CurrentFolder] >= 0)
        {
            // For example, a volume of 150 is clamped to 100 and saved as the line "300".
            if (Volumes[CurrentFolder] > 100)
            {
                //Because we have to save volume between 200 and 300, there is an in-between step where it can go outside of bounds
                Volumes[CurrentFolder] = 100;
            }

            //Save volume to config
            var lines = new List<string>();
            // Appended after the codes just written, so the file is codes then volume; a volume of
            // 75 becomes "275". If the code list wasn't written, the append creates a file holding
            // only this line.
            lines.Add((Volumes[CurrentFolder] + 200).ToString());
            File.AppendAllLines(saveFilePath, lines);
        }
    }

    public void ResetConfiguration()
    {
        // Only the subfolder files are emptied; the Global config.txt in the drive root is left as
        // it is. This relies on the folders that ChangeFolder creates.
        foreach (var folder in FolderTabs.Folders.Skip(1))
        {
            File.WriteAllLines(System.IO.Path.Combine(CurrentDrive, folder, "config.txt"), new List<string>());
        }

        // Reloading brings the emptied files and the cleared volumes into memory, while Global
        // keeps what its file holds.
        LoadConfiguration();
        StateHasChanged();
    }

    private List<string> ReadConfigFile(string filePath, Dictionary<string, int> volumeDictionary, string volumeKey)
    {
        List<string> lines = File.ReadLines(filePath).ToList();
        // Walking backwards lets RemoveAt drop a line without shifting the lines still to be
        // visited.
        for (int i = lines.Count - 1; i >= 0; i--)
        {
            try
            {
                // A line that isn't a whole number throws here and is skipped but kept in the
                // list; for example "abc" stays while "250" becomes volume 50 and is removed. With
                // several volume lines, the one nearest the top of the file is assigned last and
                // wins.
                int number = int.Parse(lines[i]);
                if (number >= 200 && number <= 300)
                {
                    // A null dictionary still strips volume lines but records no volume.
                    if (volumeDictionary != null)
                    {
                        volumeDictionary[volumeKey] = number - 200;
                    }

                    lines.RemoveAt(i);
                }
            }
            catch (Exception)
            {
                continue;
            }
        }

        return lines;
    }
}
