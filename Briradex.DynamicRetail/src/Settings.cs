/*
 * Reads and writes per-terminal settings in the local machine registry, under a key named after
 * the terminal that the constructor works out once. Every read or save goes through ClientKey,
 * which builds its path from MachineName, so all of them depend on that name. Device settings sit
 * in a subkey named by device class, while client setup values sit on the terminal key itself.
 * LoadPrinterList fills a cached name array that GetPrinter indexes, so it must be called first.
 * Registry errors are shown through General and reported to the caller as false.
 */
namespace Briradex.DynamicRetail {
    using System;
    using System.Runtime.InteropServices;
    using System.Diagnostics;
    using Microsoft.Win32;
    using System.Globalization;
    using System.Security.AccessControl;

    [ClassInterface( ClassInterfaceType.None )]
    [ComVisible( true )]
    [Guid( "ABE236DF-2D88-4000-B013-E8478BCE49FF" )]
    public class Settings : ISettings {
        /// <summary>
        /// Set only in the constructor; stays null if the environment lookup throws.
        /// </summary>
        string LocalMachineName;
        public Settings() {
            try {
                LocalMachineName = System.Environment.GetEnvironmentVariable( "CLIENTNAME", System.EnvironmentVariableTarget.Process );
                // An empty CLIENTNAME, or one equal to CONSOLE in any letter case such as
                // "console", falls back to COMPUTERNAME.
                if (string.IsNullOrEmpty( LocalMachineName ) || 
                    string.Compare( LocalMachineName, "CONSOLE", true, System.Globalization.CultureInfo.InvariantCulture ) == 0) LocalMachineName = System.Environment.GetEnvironmentVariable( "COMPUTERNAME", System.EnvironmentVariableTarget.Process );
            } catch (ArgumentException ae) {
                General.ShowExceptionMessage( ae );
            } catch (System.NotSupportedException ns) {
                General.ShowExceptionMessage( ns );
            } catch (System.Security.SecurityException se) {
                General.ShowExceptionMessage( se );
            }
        }
        /// <summary>
        /// This name is the last part of every registry path that ClientKey builds.
        /// </summary>
        public string MachineName {
            get { return LocalMachineName; }
        }
        /// <summary>
        /// Returns false only when the registry access throws; a missing value or key yields an
        /// empty string, not a failure.
        /// </summary>
        public bool ReadDeviceConfig( string deviceClass, out string deviceName, out string driver ) {
            // Both outs are set before the try, so every return path leaves them assigned, and an
            // absent key gives two empty strings.
            deviceName = string.Empty;
            driver = string.Empty;
            try {
                RegistryKey ClientRegSetup = ClientKey( deviceClass, false );
                if (ClientRegSetup == null) return true;
                // Using as means a value stored with a non-string kind comes back as null rather
                // than throwing.
                deviceName = ClientRegSetup.GetValue( "DeviceName", "" ) as string;
                driver = ClientRegSetup.GetValue( "Driver", "" ) as string;
                ClientRegSetup.Close();
                return true;
            } catch ( System.ArgumentException ae ) {
                General.ShowExceptionMessage( ae );
            } catch ( System.ObjectDisposedException od ) {
                General.ShowExceptionMessage( od );
            } catch ( UnauthorizedAccessException ua ) {
                General.ShowExceptionMessage( ua );
            } catch ( System.Security.SecurityException se ) {
                General.ShowExceptionMessage( se );
            }
            // Reached only after one of the caught exceptions has been shown.
            return false;
        }
        public bool SaveDeviceConfig( string deviceClass, string deviceName, object driver ) {
            try {
                // With writable true, ClientKey uses CreateSubKey, so a device class that was
                // never saved gets its key created here.
                RegistryKey ClientRegSetup = ClientKey( deviceClass, true );
                ClientRegSetup.SetValue( "DeviceName", deviceName, RegistryValueKind.String );
                ClientRegSetup.SetValue( "Driver", driver, RegistryValueKind.String );
                ClientRegSetup.Close();
                return true;
            } catch ( System.ArgumentException ae ) {
                General.ShowExceptionMessage( ae );
            } catch ( System.ObjectDisposedException od ) {
                General.ShowExceptionMessage( od );
            } catch ( UnauthorizedAccessException ua ) {
                General.ShowExceptionMessage( ua );
            } catch ( System.Security.SecurityException se ) {
                General.ShowExceptionMessage( se );
            }
            return false;
        }
        public bool ReadClientSetup( out string description, out int width, out int height, out bool waitForDrawerClosed ) {
            // Defaults are set first, so a terminal with no key reads as an empty description, 0
            // by 0, and no waiting.
            description = string.Empty;
            width = 0;
            height = 0;
            waitForDrawerClosed = false;
            try {
                // An empty base path addresses the terminal key itself rather than a device-class
                // subkey.
                RegistryKey ClientRegSetup = ClientKey( "", false );
                if (ClientRegSetup == null) return true;
                description = (string)ClientRegSetup.GetValue( "Description", "" );
                width = (int)ClientRegSetup.GetValue( "Width", 0 );
                height = (int)ClientRegSetup.GetValue( "Height", 0 );
                // Convert.ToInt32 turns the stored value into a number, and any nonzero value
                // means true, so 1 gives true and 0 gives false.
                waitForDrawerClosed = Convert.ToInt32( ClientRegSetup.GetValue( "WaitForDrawerClosed", 0 ), CultureInfo.InvariantCulture ) != 0;
                ClientRegSetup.Close();
                return true;
            } catch ( System.ArgumentException ae ) {
                General.ShowExceptionMessage( ae );
            } catch ( System.ObjectDisposedException od ) {
                General.ShowExceptionMessage( od );
            } catch ( UnauthorizedAccessException ua ) {
                General.ShowExceptionMessage( ua );
            } catch ( System.Security.SecurityException se ) {
                General.ShowExceptionMessage( se );
            }
            return false;
        }
        public bool SaveClientSetup( string description, int width, int height, bool waitForDrawerClosed ) {
            try {
                RegistryKey ClientRegKey = ClientKey( "", true );
                // A null key means nothing is written and the caller gets false.
                if (ClientRegKey != null) {
                    ClientRegKey.SetValue( "Description", description, RegistryValueKind.String );
                    ClientRegKey.SetValue( "Width", width, RegistryValueKind.DWord );
                    ClientRegKey.SetValue( "Height", height, RegistryValueKind.DWord );
                    // ReadClientSetup reads this value back through Convert.ToInt32 and treats any
                    // nonzero value as true.
                    ClientRegKey.SetValue( "WaitForDrawerClosed", waitForDrawerClosed, RegistryValueKind.DWord );
                    ClientRegKey.Close();
                    return true;
                } else return false;
            } catch( System.ArgumentException ae ) {
                General.ShowExceptionMessage( ae );
            } catch ( System.ObjectDisposedException od ) {
                General.ShowExceptionMessage( od );
            } catch ( UnauthorizedAccessException ua ) {
                General.ShowExceptionMessage( ua );
            } catch ( System.Security.SecurityException se ) {
                General.ShowExceptionMessage( se );
            } catch ( NullReferenceException nr ) {
                General.ShowExceptionMessage( nr );
            }
            return false;
        }
        /// <summary>
        /// An empty base path returns the terminal's own key; otherwise it returns the named
        /// device-class subkey beneath it. The caller closes it.
        /// </summary>
        RegistryKey ClientKey( string basePath, bool writable ) {
            // CreateSubKey opens the key if it exists and creates it if not, and writing under
            // LocalMachine needs administrative rights. Reading opens the key read-only, which
            // needs none, and gives null while the key is missing.
            string KeyPath = @"Software\Dynamic Retail\Clients\" + MachineName;
            // For example, with machine name TILL1 and base path Scanner, the path becomes
            // Software\Dynamic Retail\Clients\TILL1\Scanner.
            if (!string.IsNullOrEmpty( basePath ))
                KeyPath += @"\" + basePath;
            return writable ? Registry.LocalMachine.CreateSubKey( KeyPath ) : Registry.LocalMachine.OpenSubKey( KeyPath );
        }
        public int LoadPrinterList() {
            RegistryKey regPrinters = Registry.LocalMachine.OpenSubKey( @"Software\Microsoft" +
                @"\Windows NT\Currentversion\Print\Printers" );
            // Without the Printers key (no printer set up) the list is empty.
            printers = null;
            // The cache is reset to null before this check, so GetPrinter returns "" until a later
            // load finds the key.
            if (regPrinters == null) return 0;
            // The count comes from SubKeyCount and the names from GetSubKeyNames, so both describe
            // the key as it is at this call.
            int numberOfPrinters = regPrinters.SubKeyCount;
            printers = regPrinters.GetSubKeyNames();
            return numberOfPrinters; 
        }
        public string GetPrinter( int printerIndex ) {
            try {
                if (printers == null) return "";
                // Indexes are zero-based, so valid values run from 0 to count minus 1, unlike
                // Pos.GetDevice, which starts at 1; anything outside that range gives an empty
                // string.
                if (printerIndex < 0 || printers.GetLength( 0 ) <= printerIndex) return "";
                return printers[printerIndex];
             } catch (ObjectDisposedException) {
                return "";
            }
        }
        /// <summary>
        /// Printer key names cached by LoadPrinterList and read by GetPrinter; null until a load
        /// finds the Printers key.
        /// </summary>
        string[] printers;
    }
}
