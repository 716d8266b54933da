/*
 * Holds the application's shared text and settings: message captions and bodies, the log folder
 * and file name, the file names of an external programmer tool and its USB library, its process
 * name, and a file-dialog filter for hex images. The static constructor sets the values that need
 * runtime data. It builds each multi-line warning with the platform newline. The static readonly
 * fields can be set only there, while LogSavePath, Debugging and invalid_firmware stay writable.
 */
using System;

public static class AppProperties {
    public const string ProductName = "PBox";
    public const string Manufacturer = "Norvetor";
    public static string LogSavePath;
    public const string LogFileName = "PBox.log";
    public const string Generic_Error = "Error occured";
    public const string FWUpdateSuccess = "Firwmare updated successfully";
    public const string FWUpdateFailed = "Error during Firmware update";
    public const string Info = "Information";
    public const string Error = "Error";
    public const string FWUpdateNotConnected = "PBox not connected, unable to update firmware";
    public static readonly string WarningDoNotInterrupt;
    public static bool Debugging;
    public const string AVRDudeExe = "avrdude.exe";
    public const string AVRDudeConf = "avrdude.conf";
    public const string libusb = "libusb0.dll";
    public const string AVRDudeProcessName = "avrdude";
    public const String HexFileFilter = "hex files (*.hex)|*.hex";
    public static readonly string WrongFirmware;
    public static readonly string CorrectDeviceType;
    public static string invalid_firmware;

    static AppProperties() {
        // SpecialFolder.Personal is the user's documents folder, so the log folder is a subfolder
        // there; this line only builds the path and does not create the folder.
        LogSavePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PBox");
        WarningDoNotInterrupt = "WARNING" + Environment.NewLine + Environment.NewLine + "Do NOT remove device or interrupt operation until operation is completed.";
				Debugging = false;
        WrongFirmware = "WARNING" + Environment.NewLine + Environment.NewLine + "Does NOT appear to be of correct firmware." + Environment.NewLine + "Writing it may leave the device unusable." + Environment.NewLine + Environment.NewLine + "Continue?";
        CorrectDeviceType = "WARNING" + Environment.NewLine + Environment.NewLine + "Appears to be of correct device type." + Environment.NewLine + "The device firmware will be replaced." + Environment.NewLine + Environment.NewLine + "Continue?";
        // This is the placeholder firmware text that DeviceInformation starts with and falls back
        // to on disconnect.
        invalid_firmware = "<invalid>";
    }

}
