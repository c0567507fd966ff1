/*
 * Supporting types for the progress bar. XorDecoder is the byte decoder that StringResolver uses,
 * and two attributes hold simple flags. ThemeManager builds gradient and border palettes for each
 * ColorThemes value and copies them onto a ProgressBar. TrialTracker runs a 30-day trial by
 * keeping the first-run date under HKEY_CURRENT_USER at registry paths resolved by StringResolver.
 * LicenseHelper encrypts and decrypts that date with Rijndael in CBC mode, using the ASCII text of
 * a volume serial number as the key.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using EvreRex.Common.Drawing;
using EvreRex.ProgressBar;

internal static class XorDecoder {
    /// <summary>
    /// Decodes key in place and returns it. The state seed is data[0] | data[2] &lt;&lt; 8 plus the
    /// shifted starting byte, and each linear congruential step yields 16 bits used as two bytes,
    /// low byte first.
    /// </summary>
    public static byte[] Decode(byte[] data, byte[] key) {
        byte b = data[1];
        int num = key.Length;
        // The starting feedback byte is (11 + length) ^ (7 + data[1]); for length 4 and data[1] =
        // 0, that is 15 ^ 7 = 8.
        byte b2 = (byte)(11 + num ^ 7 + (int)b);
        uint num2 = ((uint)data[0] | (uint)data[2] << 8) + ((uint)b2 << 3);
        ushort num3 = 0;
        for (int i = 0; i < num; i++) {
            if ((i & 1) == 0) {
                num2 = num2 * 214013u + 2531011u;
                num3 = (ushort)(num2 >> 16);
            }
            byte b3 = (byte)num3;
            num3 = (ushort)(num3 >> 8);
            byte b4 = key[i];
            // Each output byte is the input byte XORed with data[1] and with (previous input byte
            // + 3) ^ r, so every byte depends on the one before it.
            key[i] = (byte)(b4 ^ b ^ (b2 + 3 ^ b3));
            b2 = b4;
        }
        return key;
    }
}

[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
[ComVisible(true)]
internal sealed class NoteAttribute : Attribute {
    private bool isEnabled;
    private bool isActive;
    private string note;
    private bool isVisible;

    /// <summary>
    /// Every flag defaults to true and the note comes from StringResolver, so building this
    /// attribute reads the resource.
    /// </summary>
    public NoteAttribute() {
        this.isEnabled = true;
        this.isActive = true;
        this.note = StringResolver.GetString(681453707);
        this.isVisible = true;
    }

    public bool IsEnabled {
        get {
            return this.isEnabled;
        }
        set {
            this.isEnabled = value;
        }
    }

    public bool IsActive {
        get {
            return this.isActive;
        }
        set {
            this.isActive = value;
        }
    }

    public string Note {
        get {
            return this.note;
        }
        set {
            this.note = value;
        }
    }

    public bool IsVisible {
        get {
            return this.isVisible;
        }
        set {
            this.isVisible = value;
        }
    }
}

internal sealed class ThemeManager {
    /// <summary>
    /// The palette starts as the Green palette, whatever the initial value of colorTheme is.
    /// </summary>
    public ThemeManager() {
        this.palette = this.BuildPalette(ColorThemes.Green);
    }

    public ColorThemes GetColorTheme() {
        return this.colorTheme;
    }

    /// <summary>
    /// Setting the current value again does nothing. Choosing Custom resets the palette to Green
    /// values, since BuildPalette(Custom) would only return the existing palette.
    /// </summary>
    public void SetColorTheme(ColorThemes value) {
        if (this.colorTheme != value) {
            this.colorTheme = value;
            if (this.colorTheme != ColorThemes.Custom) {
                this.palette = this.BuildPalette(this.colorTheme);
                return;
            }
            this.palette = this.BuildPalette(ColorThemes.Green);
        }
    }

    public ThemeColors GetPalette() {
        return this.palette;
    }

    /// <summary>
    /// The empty-track gradient is always the same four grays. Custom returns the current palette
    /// unchanged, and any value not listed throws ArgumentException.
    /// </summary>
    public ThemeColors BuildPalette(ColorThemes colorTheme) {
        ThemeColors result = default(ThemeColors);
        result.GradientColors = new InkColor();
        result.GradientColorsEmpty = new InkColor();
        result.GradientColorsEmpty.Color1 = global::System.Drawing.Color.LightGray;
        result.GradientColorsEmpty.Color2 = global::System.Drawing.Color.Gray;
        result.GradientColorsEmpty.Color3 = global::System.Drawing.Color.DarkGray;
        result.GradientColorsEmpty.Color4 = global::System.Drawing.Color.LightGray;
        switch (colorTheme) {
            case ColorThemes.Custom:
                return this.palette;
            case ColorThemes.System:
                // 157 equals 0x9D, so these System colors are neutral grays.
                result.GradientColors.Color1 = global::System.Drawing.Color.FromArgb(157, 0x9D, 0x9D);
                result.GradientColors.Color2 = global::System.Drawing.Color.FromArgb(0x73, 0x73, 0x73);
                result.GradientColors.Color3 = global::System.Drawing.Color.FromArgb(0x57, 0x57, 0x57);
                result.GradientColors.Color4 = global::System.Drawing.Color.FromArgb(157, 0x9D, 0x9D);
                result.BorderColor = global::System.Drawing.Color.FromArgb(0, 0, 0);
                break;
            case ColorThemes.Blue:
                result.GradientColors.Color1 = global::System.Drawing.Color.FromArgb(0x74, 0x90, 0xb5);
                result.GradientColors.Color2 = global::System.Drawing.Color.FromArgb(0x43, 0x59, 0x84);
                result.GradientColors.Color3 = global::System.Drawing.Color.FromArgb(50, 0x34, 0x58);
                result.GradientColors.Color4 = global::System.Drawing.Color.FromArgb(0x74, 0x90, 0xb5);
                result.BorderColor = global::System.Drawing.Color.FromArgb(50, 0x34, 0x58);
                break;
            case ColorThemes.Green:
                result.GradientColors.Color1 = global::System.Drawing.Color.LightGreen;
                result.GradientColors.Color2 = global::System.Drawing.Color.Green;
                result.GradientColors.Color3 = global::System.Drawing.Color.DarkGreen;
                result.GradientColors.Color4 = global::System.Drawing.Color.LightGreen;
                result.BorderColor = global::System.Drawing.Color.DarkGreen;
                break;
            case ColorThemes.Red:
                result.GradientColors.Color1 = global::System.Drawing.Color.Salmon;
                result.GradientColors.Color2 = global::System.Drawing.Color.IndianRed;
                result.GradientColors.Color3 = global::System.Drawing.Color.DarkRed;
                result.GradientColors.Color4 = global::System.Drawing.Color.Salmon;
                result.BorderColor = global::System.Drawing.Color.DarkRed;
                break;
            default:
                throw new ArgumentException();
        }
        return result;
    }

    /// <summary>
    /// Does nothing for Custom. Otherwise it copies all nine colors and then hands the same values
    /// to SetDefaultValues, empty gradient first and then the filled one.
    /// </summary>
    public void ApplyTo(ProgressBar obj) {
        if (this.colorTheme != ColorThemes.Custom) {
            obj.GradientColors.Color1 = this.palette.GradientColors.Color1;
            obj.GradientColors.Color2 = this.palette.GradientColors.Color2;
            obj.GradientColors.Color3 = this.palette.GradientColors.Color3;
            obj.GradientColors.Color4 = this.palette.GradientColors.Color4;
            obj.GradientColorsEmpty.Color1 = this.palette.GradientColorsEmpty.Color1;
            obj.GradientColorsEmpty.Color2 = this.palette.GradientColorsEmpty.Color2;
            obj.GradientColorsEmpty.Color3 = this.palette.GradientColorsEmpty.Color3;
            obj.GradientColorsEmpty.Color4 = this.palette.GradientColorsEmpty.Color4;
            obj.BorderColor = this.palette.BorderColor;
            obj.GradientColorsEmpty.SetDefaultValues(this.palette.GradientColorsEmpty.Color1, this.palette.GradientColorsEmpty.Color2, this.palette.GradientColorsEmpty.Color3, this.palette.GradientColorsEmpty.Color4);
            obj.GradientColors.SetDefaultValues(this.palette.GradientColors.Color1, this.palette.GradientColors.Color2, this.palette.GradientColors.Color3, this.palette.GradientColors.Color4);
        }
    }

    private ThemeColors palette;

    private ColorThemes colorTheme;
}

internal sealed class TrialTracker {
    private string applicationName;

    /// <summary>
    /// applicationName prefixes the registry value name, so each application keeps its own install
    /// date.
    /// </summary>
    public TrialTracker(string applicationName) {
        this.applicationName = applicationName;
    }

    /// <summary>
    /// Needs the resolved parent key to exist under HKEY_CURRENT_USER, because OpenSubKey returns
    /// null for a missing key. It writes the value into a child key that is created first.
    /// </summary>
    private void SaveInstallDate(string installDateAsString) {
        RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(StringResolver.GetString(681453646), true);
        registryKey.CreateSubKey(StringResolver.GetString(681453695));
        RegistryKey registryKey2 = registryKey.OpenSubKey(StringResolver.GetString(681453695), true);
        string value = this.applicationName + StringResolver.GetString(681453679);
        registryKey.CreateSubKey(value);
        registryKey2.SetValue(value, installDateAsString);
        registryKey2.Close();
        registryKey.Close();
    }

    /// <summary>
    /// Returns null when the key or the value is missing; GetValue returns null and the cast keeps
    /// it null.
    /// </summary>
    private string LoadInstallDate() {
        RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(StringResolver.GetString(681453716));
        if (registryKey == null) {
            return null;
        }
        string result = (string)registryKey.GetValue(this.applicationName + StringResolver.GetString(681453679));
        registryKey.Close();
        return result;
    }

    /// <summary>
    /// On the first run, with no value or an empty one, it saves today and returns true with 30
    /// days. An undecryptable date returns false with 0 days. Otherwise it returns true only while
    /// today falls between the install date and the install date plus 30. For example, 10 days
    /// after install it returns 20 days and true, and 31 days after it returns -1 and false.
    /// </summary>
    public bool CheckTrial(out int remainingDays) {
        remainingDays = 0;
        string text = this.LoadInstallDate();
        if (text == null || string.Empty.Equals(text)) {
            this.StoreInstallDate();
            remainingDays = 30;
            return true;
        }
        DateTime dateTime = this.ParseDate(text);
        DateTime dateTime2 = DateTime.MaxValue;
        if (dateTime2.Equals(dateTime)) {
            return false;
        }
        DateTime value = dateTime.AddDays(30.0);
        TimeSpan timeSpan = value - DateTime.Today;
        remainingDays = timeSpan.Days;
        DateTime today = DateTime.Today;
        return today.CompareTo(dateTime) >= 0 && DateTime.Today.CompareTo(value) <= 0;
    }

    private void StoreInstallDate() {
        string installDateAsString = this.FormatDate(DateTime.Today);
        this.SaveInstallDate(installDateAsString);
    }

    /// <summary>
    /// Any decryption or parse failure returns DateTime.MaxValue, which CheckTrial treats as a
    /// failed trial.
    /// </summary>
    internal DateTime ParseDate(string installDateAsString) {
        DateTime result = DateTime.MaxValue;
        try {
            result = LicenseHelper.DecryptDate(installDateAsString);
        } catch (Exception) {
        }
        return result;
    }

    internal string FormatDate(DateTime value) {
        return LicenseHelper.EncryptDate(value);
    }
}

[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
[ComVisible(true)]
internal sealed class FlagAttribute : Attribute {
    private bool flag;
    private bool required;

    public FlagAttribute(bool actived) {
        this.flag = actived;
        this.required = true;
    }

    public bool GetFlag() {
        return this.flag;
    }

    public bool Required {
        get {
            return this.required;
        }
        set {
            this.required = value;
        }
    }
}

/// <summary>
/// The same volume serial must be available for decryption as for encryption, or the stored date
/// cannot be read back.
/// </summary>
internal sealed class LicenseHelper {
    [DllImport("kernel32.dll")]
    private static extern long GetVolumeInformation(string pathName, StringBuilder volumeNameBuffer, uint volumeNameSize, ref uint volumeSerialNumber, ref uint maximumComponentLength,
        ref uint fileSystemFlags, StringBuilder fileSystemNameBuffer, uint fileSystemNameSize);

    /// <summary>
    /// The ASCII password bytes are used directly as the cipher key and the ASCII initialVector as
    /// the IV. The UTF-8 plaintext is encrypted in CBC mode and returned as Base64.
    /// </summary>
    public static string EncryptString(string plainText, string password, string salt, string hashName, int iterations, string initialVector, int keySize) {
        byte[] bytes = Encoding.ASCII.GetBytes(initialVector);
        Encoding.ASCII.GetBytes(salt);
        byte[] bytes2 = Encoding.UTF8.GetBytes(plainText);
        byte[] bytes3 = Encoding.ASCII.GetBytes(password);
        RijndaelManaged rijndaelManaged = new RijndaelManaged();
        rijndaelManaged.Mode = CipherMode.CBC;
        ICryptoTransform transform = rijndaelManaged.CreateEncryptor(bytes3, bytes);
        MemoryStream memoryStream = new MemoryStream();
        CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
        cryptoStream.Write(bytes2, 0, bytes2.Length);
        cryptoStream.FlushFinalBlock();
        byte[] array = memoryStream.ToArray();
        memoryStream.Close();
        cryptoStream.Close();
        return Convert.ToBase64String(array);
    }

    /// <summary>
    /// A CBC plaintext is never longer than its ciphertext, so a buffer of the ciphertext length
    /// holds the result; only the bytes actually read are decoded.
    /// </summary>
    public static string DecryptString(string cipherText, string password, string salt, string hashName, int iterations, string initialVector, int keySize) {
        byte[] bytes = Encoding.ASCII.GetBytes(initialVector);
        Encoding.ASCII.GetBytes(salt);
        byte[] array = Convert.FromBase64String(cipherText);
        byte[] bytes2 = Encoding.ASCII.GetBytes(password);
        RijndaelManaged rijndaelManaged = new RijndaelManaged();
        rijndaelManaged.Mode = CipherMode.CBC;
        ICryptoTransform transform = rijndaelManaged.CreateDecryptor(bytes2, bytes);
        MemoryStream memoryStream = new MemoryStream(array);
        CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Read);
        byte[] array2 = new byte[array.Length];
        int count = cryptoStream.Read(array2, 0, array2.Length);
        memoryStream.Close();
        cryptoStream.Close();
        return Encoding.UTF8.GetString(array2, 0, count);
    }

    /// <summary>
    /// Appends a resolved suffix to the root path and returns the serial number in decimal; if the
    /// call fails, the serial stays 0 and "0" is returned.
    /// </summary>
    internal static string GetVolumeSerial(string rootPath) {
        uint result = 0u;
        uint value = 0u;
        StringBuilder stringBuilder = new StringBuilder(256);
        uint value2 = 0u;
        StringBuilder stringBuilder2 = new StringBuilder(256);
        rootPath += StringResolver.GetString(681453569);
        GetVolumeInformation(rootPath, stringBuilder, (uint)stringBuilder.Capacity, ref result, ref value, ref value2, stringBuilder2, (uint)stringBuilder2.Capacity);
        return Convert.ToString(result);
    }

    /// <summary>
    /// ToShortDateString uses the current culture, and DecryptDate parses with Convert.ToDateTime
    /// in the current culture, so a culture change between writing and reading can break the parse.
    /// </summary>
    internal static string EncryptDate(DateTime value) {
        string plainText = value.ToShortDateString();
        string password = LicenseHelper.GetVolumeSerial(StringResolver.GetString(681453576));
        string salt = StringResolver.GetString(681453616);
        string hashName = StringResolver.GetString(681453600);
        int iterations = 2;
        string initialVector = StringResolver.GetString(681453653);
        int keySize = 256;
        string result = LicenseHelper.EncryptString(plainText, password, salt, hashName, iterations, initialVector, keySize);
        return result;
    }

    internal static DateTime DecryptDate(string value) {
        string password = LicenseHelper.GetVolumeSerial(StringResolver.GetString(681453576));
        string salt = StringResolver.GetString(681453616);
        string hashName = StringResolver.GetString(681453600);
        int iterations = 2;
        string initialVector = StringResolver.GetString(681453653);
        int keySize = 256;
        string s = LicenseHelper.DecryptString(value, password, salt, hashName, iterations, initialVector, keySize);
        return Convert.ToDateTime(s);
    }
}
