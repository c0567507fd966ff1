/*
 * Static helpers shared by the rest of the program, in four groups: a license gate, single-entry
 * encrypted archiving of files and byte arrays through FlexCompress, WPF and Windows Forms UI
 * helpers, and conversions between a packed integer colour and GDI+ colours, WPF brushes and hex
 * strings. SetLicenseInformation must run first, since it stores the request that CheckLicense
 * reads. Every compression call runs CheckLicense before doing its work. The archive methods
 * report failure through the shared LastErrorText and an empty or null result rather than by
 * throwing. CompressFile replaces a file with an archive holding one entry of the same name, and
 * DecompressFile reverses that in place.
 */
#define CODE_ANALYSIS

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using Briradex.Tools.Licensing;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxOptions = System.Windows.Forms.MessageBoxOptions;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Image = System.Drawing.Image;

namespace Briradex.Tools
{
    /// <summary>
    /// This class contains various functions support the Dynamic Retail system and assist
    /// in reducing repetitive tasks for users and programs. Function include mostly of
    /// UI types of tasks.
    /// </summary>
    public static class General
    {

        /// <summary>
        /// Cached license from the last fetch. CheckLicense drops it once ReactivateDaysLeft goes
        /// negative, which forces a fresh fetch on the next call.
        /// </summary>
        private static ProductLicense _License;
        /// <summary>
        /// Request built by SetLicenseInformation. CheckLicense hands it to the license manager
        /// whenever no cached license is held.
        /// </summary>
        private static LicenseRequest _LicenseRequest;

        /// <summary>
        /// Backing field for LastErrorText. Every method that reports errors writes through the
        /// property to this one static value.
        /// </summary>
        private static string _LastErrorText;

        //-------------------------------------------------------------
       /// <summary>
        /// Call this function before calling any other function in the General class. This function needs be called once per application instalnce.
       /// </summary>
       /// <param name="licenseNumber">License number</param>
       /// <param name="storeCode">Store Code</param>
       /// <param name="databaseCode">Database Code</param>
       /// <param name="companyName">Company name</param>
         [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="We assume version 0.0.0.0 if assembly cannot be analyzed.")]
        public static bool SetLicenseInformation(string licenseNumber, string storeCode, string databaseCode, string companyName)
        {
            Version version;

            try
            {
                // The version is taken from the executing assembly, which is this library, not the
                // application calling it.
                version = Assembly.GetExecutingAssembly().GetName().Version;
            }
            catch (Exception e)
            {
                _LastErrorText = e.Message;
                // Any failure to read the version is recorded in the error text, and the request
                // goes out as version 0.0.0.0.
                version = new Version("0.0.0.0");
            }

            LicenseRequest license = new LicenseRequest();

            license.CompanyName = companyName;
            license.LicenseNumber = licenseNumber;
            license.StoreCode = storeCode;
            license.DatabaseCode = databaseCode;
            license.ProductName = "Dynamic Retail";
            license.ProductVersion = version;
            // typeof(General).Name evaluates to "General".
            license.TypeName = (typeof(General).Name);



            // Stored before the check because CheckLicense reads the request only from this field.
            _LicenseRequest = license;

            // Returns the validity of whichever license CheckLicense now caches.
            return CheckLicense();
        }

        //-------------------------------------------------------------
        private static bool CheckLicense()
        {
            // A ReactivateDaysLeft of zero keeps the cached license. Only a negative value
            // discards it.
            if (_License != null)
                if (_License.ReactivateDaysLeft<0)
                    _License = null;

            if (_License == null)
            {
                // The manager is disposed as soon as the license has been fetched. Only the
                // returned license is kept.
                using (ProductLicenseManager manager = new ProductLicenseManager())
                {
                    _License = manager.GetLicense(_LicenseRequest);
                }
            }


            // Returns the validity flag of the cached or newly fetched license.
            return _License.LicenseValid;
        }

        //-------------------------------------------------------------
        public static int ScreenWidth { get { int width=0; Screen[] screens = Screen.AllScreens; foreach (Screen screen in screens) { if (width < screen.Bounds.Width) width = screen.Bounds.Width; } return width; } }

        //-------------------------------------------------------------
        public static int ScreenHeight { get { int height=0; Screen[] screens = Screen.AllScreens; foreach (Screen screen in screens) { if (height < screen.Bounds.Height) height = screen.Bounds.Height; } return height; } }

        //-------------------------------------------------------------
        public static BitmapImage LoadBitmapFromResource(string pathInApplication)
        {
            // GetCallingAssembly is evaluated inside this overload, so it names the assembly that
            // called this overload, typically the application holding the resource.
            return LoadBitmapFromResource(pathInApplication, Assembly.GetCallingAssembly());
        }
        //-------------------------------------------------------------
        public static BitmapImage LoadBitmapFromResource(string pathInApplication, Assembly assembly)
        {
            if (assembly == null)
            {
                // When no assembly is given, the fallback is the assembly that called this
                // overload.
                assembly = Assembly.GetCallingAssembly();
            }

            // An empty path raises the same exception as a null one.
            if (String.IsNullOrEmpty(pathInApplication)) throw new ArgumentNullException("pathInApplication");

            // One leading slash is stripped so the pack URI below does not end up with a double
            // slash after "component/".
            if (pathInApplication[0] == '/')
            {
                pathInApplication = pathInApplication.Substring(1);
            }

            return new BitmapImage(new Uri(@"pack://application:,,,/" + assembly.GetName().Name + ";component/" + pathInApplication, UriKind.Absolute));
        }

        //-------------------------------------------------------------
        public static BitmapImage LoadBitmapFromImage(Image image)
        {
            if (image == null) throw new ArgumentNullException("image");

            BitmapImage bmi = new BitmapImage();

            using (MemoryStream stream = new MemoryStream())
            {
                // The image is re-encoded in its own original format, not converted.
                image.Save(stream, image.RawFormat);
                // The decoder reads from the stream's position, which Save left at the end.
                stream.Position = 0;

                bmi.BeginInit();
                // OnLoad makes EndInit decode the whole stream at once, so the bitmap stays usable
                // after the using block disposes the stream.
                bmi.CacheOption = BitmapCacheOption.OnLoad;
                bmi.StreamSource = stream;
                bmi.EndInit();
                // Freezing makes the bitmap read-only and usable from any thread.
                bmi.Freeze();
            }

            return bmi;
        }

        //-------------------------------------------------------------
        public static void AddControlsToDictionary(Dictionary<string, string> valueCollection, Dictionary<String, FrameworkElement> controls, DependencyObject parentElement)
        {
            // Walks the logical tree under parentElement recursively and collects named elements
            // into controls. A name already present as a key in valueCollection throws
            // ArgumentException, and controls.Add throws on a name already in controls.
            if (valueCollection == null) throw new ArgumentNullException("valueCollection");
            if (controls == null) throw new ArgumentNullException("controls");
            
            IEnumerable children = LogicalTreeHelper.GetChildren(parentElement);
            foreach (object child in children)
            {
                // Set when this child has already been added under its hyperlink's name, so it is
                // not added a second time under its own name.
                bool isLink = false;
                ContentControl contentControl = child as ContentControl;
                if (contentControl != null)
                {
                    // For a ContentControl whose content is a Hyperlink, the key is the
                    // hyperlink's name but the stored value is the ContentControl.
                    Hyperlink link = contentControl.Content as Hyperlink;
                    if (link != null)
                    {
                        isLink = true;
                        String name = link.Name;
                        if (valueCollection.ContainsKey(name)) throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Link with name {0} and content {1} already exists.\nPlease check Parameter.", name, contentControl.ToString()));
                        controls.Add(name, contentControl);
                    }
                }
                
                // GetChildren can return plain objects such as strings. Only DependencyObjects are
                // examined and descended into.
                if (child is DependencyObject)
                {
                    FrameworkElement fe = child as FrameworkElement;
                    if (fe != null)
                    {
                        // Unnamed elements are not stored, but their children are still searched
                        // below.
                        if (!String.IsNullOrEmpty(fe.Name) && !isLink)
                        {
                            if (valueCollection.ContainsKey(fe.Name)) throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Link with name {0} and content {1} already exists.\nPlease check Parameter.", fe.Name, fe.ToString()));
                            controls.Add(fe.Name, fe);
                        }
                    }
                    
                    // Recursion goes as deep as the logical tree, so each nested named element is
                    // reached.
                    AddControlsToDictionary(valueCollection, controls, child as DependencyObject);
                }
            }
        }

        //-------------------------------------------------------------
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="The exception will be handled externally by C/AL Code by analyzing the LastErrorText when upload fails.")]
        public static string DecompressFile(string fileName, string secretKey)
        {
            // Fetches or refreshes the cached license before extracting.
            CheckLicense();

            // Cleared first so that an empty LastErrorText after the call means success.
            LastErrorText = "";

            // An empty file name returns an empty result and leaves no error text.
            if (String.IsNullOrEmpty(fileName)) return String.Empty;

            using (ComponentAce.Compression.FlexCompress.FlexCompress fc = new ComponentAce.Compression.FlexCompress.FlexCompress())
            {
                try
                {
                    // GetDirectoryName can throw on a malformed path. That failure is reported
                    // through the error text.
                    fc.BaseDir = Path.GetDirectoryName(fileName);
                }
                catch (Exception e)
                {
                    LastErrorText = e.Message;
                    return String.Empty;
                }

                fc.FileName = fileName;

                // Polls every 300 ms and goes on only when no other handle holds the file
                // exclusively.
                while (FileIsLocked(fileName))
                    System.Threading.Thread.Sleep(300);

                // FileShare.None keeps other processes out of the archive while it is being read.
                fc.OpenArchive(FileMode.Open, FileAccess.Read, FileShare.None);

                ComponentAce.Compression.Archiver.ArchiveItem ai = new ComponentAce.Compression.Archiver.ArchiveItem();

                // Only the first entry found is extracted. CompressFile and CompressStream each
                // write a single entry.
                fc.FindFirst("*.*", ref ai);

                // An entry that bears the archive's own name, as CompressFile writes it, cannot be
                // extracted over the open archive: it goes into a folder of its own and takes the
                // archive's place once the archive is deleted.
                String newDir = fc.BaseDir;
                // A random name under the temp folder gives a fresh, empty folder for the entry.
                String aside = String.Equals(ai.FileName, Path.GetFileName(fileName), StringComparison.OrdinalIgnoreCase) ? Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) : null;

                try
                {
                    // Rejects entry names that resolve outside the archive's folder. For example,
                    // folder C:\In with entry "..\x.txt" resolves to C:\x.txt and is refused.
                    if (!IsInsideDirectory(fc.BaseDir, ai.FileName))
                    {
                        LastErrorText = string.Format(System.Globalization.CultureInfo.CurrentCulture, "Archive entry {0} lies outside the target folder.", ai.FileName);
                        return String.Empty;
                    }
                    // With an empty key no password is set, so only an unencrypted entry can be
                    // read.
                    if (!String.IsNullOrEmpty(secretKey))
                    {
                        fc.Password = secretKey;
                    }
                    // Extraction is redirected into the temporary folder only in the same-name
                    // case.
                    if (aside != null) fc.BaseDir = Directory.CreateDirectory(aside).FullName;
                    fc.ExtractFiles(ai.FileName);
                }
                catch (Exception e)
                {
                    LastErrorText = e.Message;
                    // On failure the temporary folder and anything already extracted into it are
                    // removed.
                    if (aside != null && Directory.Exists(aside)) Directory.Delete(aside, true);
                    return String.Empty;
                }

                // The archive must be closed before the file can be deleted below.
                fc.CloseArchive();

                try
                {
                    // Example: archive C:\In\data.txt holding entry data.txt extracts to a temp
                    // folder, the archive is deleted, and the entry moves to C:\In\data.txt.
                    File.Delete(fileName);
                    if (aside != null)
                    {
                        File.Move(Path.Combine(aside, ai.FileName), Path.Combine(newDir, ai.FileName));
                        // The non-recursive delete succeeds because the move has just emptied the
                        // folder.
                        Directory.Delete(aside);
                    }
                }
                catch (Exception e)
                {
                    LastErrorText = e.Message;
                    return String.Empty;
                }

                // The result is the extracted file's path inside the archive's folder.
                fileName = Path.Combine(newDir, ai.FileName);
            }
            // On success this is the extracted file's path. Every failure path returns an empty
            // string instead.
            return fileName;
        }

        //-------------------------------------------------------------
        private static bool IsInsideDirectory(string baseDir, string entryName)
        {
            // An empty base folder is taken as the current directory.
            string root = Path.GetFullPath(String.IsNullOrEmpty(baseDir) ? "." : baseDir);
            // The trailing separator stops a sibling such as C:\Inbox from passing as inside
            // C:\In.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                root += Path.DirectorySeparatorChar;

            // A null entry name resolves to the root itself, which counts as inside.
            string target = Path.GetFullPath(Path.Combine(root, entryName ?? String.Empty));
            // Compared without regard to case.
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        //-------------------------------------------------------------
        private static bool FileIsLocked(string fileName)
        {
            bool locked = false;
            FileStream f = null;

            try
            {
                // Only an IOException on an existing file counts as locked. The stream is opened only
                // as a probe and is released at once.
                f = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                // A missing file raises FileNotFoundException, which is an IOException, but
                // File.Exists then returns false, so a missing file is not reported as locked.
                locked = File.Exists(fileName);
            }
            finally
            {
                if (f != null) f.Dispose();
            }

            return locked;
        }

        //-------------------------------------------------------------
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="The exception will be handled externally by C/AL Code by analyzing the LastErrorText when upload fails.")]
        public static CompressedFileInfo CompressFile(string fileName, string secretKey)
        {
            CheckLicense();
            
            LastErrorText = "";
            
            // Sizes and checksum start at zero, and Compressed stays at its default until the
            // archive has replaced the file.
            CompressedFileInfo result = new CompressedFileInfo();
            result.Checksum = 0;
            result.UncompressedSize = 0;
            result.CompressedSize = 0;

            try
            {
                using (ComponentAce.Compression.FlexCompress.FlexCompress fc = new ComponentAce.Compression.FlexCompress.FlexCompress())
                {
                    ComponentAce.Compression.Archiver.ArchiverOptions options;

                    options = new ComponentAce.Compression.Archiver.ArchiverOptions();
                    // NoPath stores the entry under its bare file name, which is the name
                    // FindFirst looks up below.
                    options.StorePath = ComponentAce.Compression.Archiver.StorePathMode.NoPath;
                    options.Overwrite = ComponentAce.Compression.Archiver.OverwriteMode.Unconditional;

                    fc.Options = options;
                    // GetTempFileName reserves a unique name by creating an empty file. Deleting
                    // it lets OpenArchive create the archive fresh under that name.
                    fc.FileName = Path.GetTempFileName();

                    File.Delete(fc.FileName);

                    fc.OpenArchive(FileMode.Create, FileAccess.ReadWrite, FileShare.None);

                    // Password and algorithms are set before AddFiles, so the entry is written
                    // encrypted with Rijndael and maximal compression.
                    fc.Password = secretKey;
                    fc.CryptoAlgorithm = ComponentAce.Compression.FlexCompress.CryptoAlgorithm.Rijndael;
                    fc.CompressionAlgorithm = ComponentAce.Compression.FlexCompress.CompressionAlgorithm.Optimal;
                    fc.CompressionLevel = ComponentAce.Compression.Archiver.CompressionLevel.Maximal;

                    fc.AddFiles(fileName);

                    ComponentAce.Compression.Archiver.ArchiveItem ai = new ComponentAce.Compression.Archiver.ArchiveItem();
                    fc.FindFirst(Path.GetFileName(fileName), ref ai);

                    result.UncompressedSize = (int)ai.UncompressedSize;
                    result.CompressedSize = (int)ai.CompressedSize;

                    try
                    {
                        // If reading the CRC throws ArgumentException, the checksum is reported as
                        // 0.
                        result.Checksum = ai.CRC;
                    }
                    catch (ArgumentException)
                    {
                        result.Checksum = 0;
                    }

                    // Closing writes the archive out fully before it is moved.
                    fc.CloseArchive();

                    // The original file is replaced by the archive under the same path. This is
                    // why DecompressFile expects an entry bearing the archive's own name.
                    File.Delete(fileName);
                    File.Move(fc.FileName, fileName);

                    result.Compressed = true;
                }
                return result;
            }
            catch (Exception e)
            {
                LastErrorText = e.Message;
                // Any failure yields null, with the message in LastErrorText.
                return null;
            }
        }

        //-------------------------------------------------------------
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="The exception will be handled externally by C/AL Code by analyzing the LastErrorText when upload fails.")]
        public static CompressedFileInfo CompressStream(byte[] value, string secretKey)
        {
            // A null buffer throws at once, before the license check. Every later failure returns
            // null instead.
            if (value == null) throw new ArgumentNullException("value");

            CheckLicense();

            LastErrorText = "";

            CompressedFileInfo result = new CompressedFileInfo();
            result.Checksum = 0;
            FileStream fileStream = null;

            result.UncompressedSize = 0;
            result.CompressedSize = 0;


            try
            {
                using (ComponentAce.Compression.FlexCompress.FlexCompress fc = new ComponentAce.Compression.FlexCompress.FlexCompress())
                {
                    ComponentAce.Compression.Archiver.ArchiverOptions options;

                    options = new ComponentAce.Compression.Archiver.ArchiverOptions();
                    options.StorePath = ComponentAce.Compression.Archiver.StorePathMode.NoPath;
                    options.Overwrite = ComponentAce.Compression.Archiver.OverwriteMode.Unconditional;

                    fc.Options = options;
                    fc.FileName = Path.GetTempFileName();

                    File.Delete(fc.FileName);

                    fc.OpenArchive(FileMode.Create, FileAccess.ReadWrite, FileShare.None);

                    fc.Password = secretKey;
                    fc.CryptoAlgorithm = ComponentAce.Compression.FlexCompress.CryptoAlgorithm.Rijndael;
                    fc.CompressionAlgorithm = ComponentAce.Compression.FlexCompress.CompressionAlgorithm.Optimal;
                    fc.CompressionLevel = ComponentAce.Compression.Archiver.CompressionLevel.Maximal;

                    // The buffer is stored as a single entry named "Data" and looked up under that
                    // name below.
                    fc.AddFromBuffer("Data", value, value.Length);

                    ComponentAce.Compression.Archiver.ArchiveItem ai = new ComponentAce.Compression.Archiver.ArchiveItem();
                    fc.FindFirst("Data", ref ai);

                    result.UncompressedSize = (int)ai.UncompressedSize;
                    result.CompressedSize = (int)ai.CompressedSize;

                    try
                    {
                        result.Checksum = ai.CRC;
                    }
                    catch (ArgumentException )
                    {
                        result.Checksum = 0;
                    }

                    fc.CloseArchive();

                    // The finished archive is read back whole into Buffer. Disposing the
                    // BinaryReader also closes the FileStream.
                    fileStream = new FileStream(fc.FileName, FileMode.Open);
                    Int32 size = (Int32)fileStream.Length;
                    using (BinaryReader reader = new BinaryReader(fileStream))
                    {
                        result.Buffer = reader.ReadBytes(size);
                    }
                    fileStream = null;
                    // The temporary archive is removed once its bytes are held in memory.
                    File.Delete(fc.FileName);
                }
                // Set only after the archive bytes have been read and the temporary file deleted.
                result.Compressed = true;
            }
            catch (Exception e)
            {
                LastErrorText = e.Message;
                // Failure yields null, with the message in LastErrorText.
                result = null;
            }
            finally
            {
            }

            return result;
        }

        //-------------------------------------------------------------
        /// <summary>
        /// This function safely disposes of a disposable object returning no exception if the object cannot be disposed.
        /// </summary>
        /// <param name="obj">Object that will be disposed.</param>
        public static void SafeDispose(IDisposable obj)
        {
            if (obj == null)
                return;

            // Only ObjectDisposedException is swallowed. Any other exception from Dispose reaches
            // the caller.
            try
            {
                obj.Dispose();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        //-------------------------------------------------------------
        public static string LastErrorText 
        {
            // One value is shared by all callers. The archive methods clear it at the start of
            // each call and set it on failure.
            get {return _LastErrorText;} 
            set {_LastErrorText=value;}
        }

        //-------------------------------------------------------------
        public static string MessageBoxCaption { get { return "Briradex"; } }

        //-------------------------------------------------------------
        public static void Error(Exception exception)
        {
            // The stack trace is shown under the message. A null exception shows nothing.
            if (exception != null) ShowError(exception.Message + "\n" + exception.StackTrace);
        }

        //-------------------------------------------------------------
        public static void Message(string text)
        {
            // Backslashes serve as line breaks. For example, "Saved\Done" is shown on two lines.
            if (!String.IsNullOrEmpty(text)) ShowMessage(text.Replace('\\', '\n'));
        }

        //-------------------------------------------------------------
        public static void Error(string text)
        {
            // Same backslash-to-newline rule as Message, shown with the error icon.
            if (!String.IsNullOrEmpty(text)) ShowError(text.Replace('\\', '\n')); 
        }

        //-------------------------------------------------------------
        public static bool Confirm(string text, bool defaultActive)
        {
            // Empty text shows no dialog and counts as No.
            if (String.IsNullOrEmpty(text)) return false;

            MessageBoxOptions options = MessageBoxOptions.DefaultDesktopOnly;

            // Under a right-to-left UI culture, the text is right-aligned and read right to left.
            if (System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
                options|=MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;

            // defaultActive makes Yes (Button1) the default button. Otherwise No is the default.
            DialogResult result = MessageBox.Show(text.Replace('\\', '\n'), MessageBoxCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, defaultActive ? MessageBoxDefaultButton.Button1 : MessageBoxDefaultButton.Button2, options);

            return result == DialogResult.Yes;
        }

        //-------------------------------------------------------------
        
       [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification="The exception is presented as a part of the UI.")]
       public static UIElement GetParsedObject(string xaml)
        {
            UIElement element;

            try
            {
                // A root object that is not a UIElement parses without error but yields null.
                element = XamlReader.Parse(xaml) as UIElement;
            }
            catch (Exception e)
            {
                // A parse failure is returned as a wrapping TextBlock showing the message and any
                // inner message, so the caller always gets an element to display.
                TextBlock tb = new TextBlock { TextWrapping = TextWrapping.Wrap, HorizontalAlignment=HorizontalAlignment.Stretch, VerticalAlignment=VerticalAlignment.Stretch };
                tb.Text = e.Message;
                if (e.InnerException != null) tb.Text = tb.Text + "\n" + e.InnerException.Message;

                element = tb; 
            }

            return element;
        }

        //-------------------------------------------------------------
        private static void ShowMessage(string text)
        {
            if (String.IsNullOrEmpty(text)) return;

            MessageBoxOptions options = MessageBoxOptions.DefaultDesktopOnly;

            if (System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
                options|=MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;

            // DefaultDesktopOnly and the right-to-left flags follow the same rules as in Confirm.
            MessageBox.Show(text, MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, options);
        }

        //-------------------------------------------------------------
        private static void ShowError(string text)
        {
            if (String.IsNullOrEmpty(text)) return;

            MessageBoxOptions options = MessageBoxOptions.DefaultDesktopOnly;

            if (System.Globalization.CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
                options|=MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading;

            // Same as ShowMessage except for the error icon.
            MessageBox.Show(text, MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, options);
        }

        //-------------------------------------------------------------
        public static System.Windows.Media.SolidColorBrush ConvertToSolidColorBrush(int rgbValue)
        {
            SolidColorBrush scBrush = new SolidColorBrush();
            // Decodes the packed integer. A negative value gives a transparent brush.
            System.Drawing.Color color = ConvertColor(rgbValue);

            scBrush.SetValue(SolidColorBrush.ColorProperty, System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
            // Freezing makes the brush immutable and usable across threads.
            scBrush.Freeze();

            return scBrush;
        }

        //-------------------------------------------------------------
        public static System.Windows.Media.Brush ConvertToGradientColorBrush(int rgbValue, int intensity)
        {
            // The accepted range is 0 to 3, inclusive.
            if (intensity < 0 || intensity > 3) throw new ArgumentException("Intensity must be between 1 and 3");

            // Intensity 0 gives a flat brush with no gradient.
            if (intensity == 0)
            {
                System.Drawing.Color loColor = ConvertColor(rgbValue);
                System.Windows.Media.Brush sColorBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(loColor.A, loColor.R, loColor.G, loColor.B));
                sColorBrush.Freeze();

                return sColorBrush;
            }
            
            // Intensity 1, 2 and 3 give shading levels 0.2, 0.4 and 0.6.
            float loLevel = 0.1f * (intensity * 2);

            System.Drawing.Color loBase = ConvertColor(rgbValue);
            // A darker and a lighter shade are derived from the same base colour by the same
            // level.
            System.Drawing.Color loDark = System.Windows.Forms.ControlPaint.Dark(loBase , loLevel);
            System.Drawing.Color loLight = System.Windows.Forms.ControlPaint.Light(loBase, loLevel);

            // The 90-degree angle makes a vertical gradient running from the dark shade to the
            // light shade.
            System.Windows.Media.GradientBrush lobrBackColor = new  LinearGradientBrush(
                System.Windows.Media.Color.FromArgb(loDark.A, loDark.R, loDark.G, loDark.B),
                System.Windows.Media.Color.FromArgb(loLight.A, loLight.R, loLight.G, loLight.B),
                90.0);

            lobrBackColor.Freeze();
            return lobrBackColor; 
        }

        //-------------------------------------------------------------
        public static System.Drawing.Color ConvertColor(int rgbValue)
        {
            // Negative values stand for transparent.
            if (rgbValue < 0) return System.Drawing.Color.Transparent;

            System.Drawing.Color color =  System.Drawing.Color.White;
            int red = 0;
            int green = 0;
            int blue = 0;
            int alpha = 0;

            // The value is packed as R + G*256 + B*65536, with anything from 16777216 upward
            // dropped: "blue" gets bits 16-23 and "red" gets bits 0-7. For example, 255 gives
            // red=255, green=0, blue=0, which is FromArgb(255,0,0), pure red with full alpha.
            switch (rgbValue)
            {
                // Zero returns Black directly, without unpacking.
                case (0): return System.Drawing.Color.Black;
                default:
                    try {
                        alpha = rgbValue / 256 / 256 / 256;
                        rgbValue = rgbValue - alpha * 256 * 256 * 256;
                        blue = rgbValue / 256 / 256;
                        green = (rgbValue - blue * 256 * 256) / 256;
                        red = (rgbValue - blue * 256 * 256) - green * 256;
                        // The three-argument FromArgb always gives full alpha, so any bits above
                        // 24 have no effect on the colour.
                        color = System.Drawing.Color.FromArgb(red, green, blue);
                    }
                    catch (ArgumentException argEx) 
                    { Error(argEx); color=System.Drawing.Color.FromArgb(0); }
                    break;
            }

            return color;
        }

        //-------------------------------------------------------------
        public static string ConvertColorToHex(int rgbValue)
        {
            // Returned unchanged if unpacking throws.
            string color = "#FFFFFFFF";

            // Negative values give fully transparent black.
            if (rgbValue < 0) return "#00000000";

            int red = 0;
            int green = 0;
            int blue = 0;
            int alpha = 0;

            switch (rgbValue)
            {
                case (0): return "#FF000000";
                default:
                    try
                    {
                        alpha = rgbValue / 256 / 256 / 256;
                        rgbValue = rgbValue - alpha * 256 * 256 * 256;
                        blue = rgbValue / 256 / 256;
                        green = (rgbValue - blue * 256 * 256) / 256;
                        red = (rgbValue - blue * 256 * 256) - green * 256;
                        // The output is #AARRGGBB with alpha always FF. For example, 255 gives
                        // "#FFFF0000" and 65280 gives "#FF00FF00".
                        color = String.Format(System.Globalization.CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", 255, red, green, blue);
                    }
                    catch (ArgumentException )
                    {
                    }
                    break;
            }

            return color;
        }

        //-------------------------------------------------------------
        public static int ConvertColor(System.Drawing.Color color)
        {
            // Color equality also compares the colour's name, so only the named Transparent maps
            // to -1, not every colour with zero alpha.
            if (color == System.Drawing.Color.Transparent) return -1;

            // The inverse of the packing above, with alpha ignored. For example, R=10, G=20, B=30
            // gives 10 + 5120 + 1966080 = 1971210.
            return color.R + (color.G * 256) + (color.B * 256 * 256);
        }

        //-------------------------------------------------------------
        public static string ToHexString(byte[] value)
        {
            // Null gives an empty string.
            if (value == null) return "";

            int i;

            char[] HexChars = new char[]
	        {
		        '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
	        };

            // Each byte becomes two upper-case hex digits, high nibble first. For example, 171
            // gives "AB".
            char[] hex = new char[value.Length * 2];

            for (i = 0; i < value.Length; i++)
            {
                int v = value[i];
                hex[i * 2] = HexChars[v >> 4];
                hex[i * 2 + 1] = HexChars[v & 0x0F];
            }
            return new string(hex);
        }

    //-------------------------------------------------------------
  public static BitmapImage FromDrawingImage(Image image)
    {
        if (image == null) throw new ArgumentNullException("image");

        BitmapImage bmi = new BitmapImage();

        using (MemoryStream stream = new MemoryStream())
        {

            // Always re-encodes as PNG, unlike LoadBitmapFromImage, which keeps the image's
            // original format.
            image.Save(stream, ImageFormat.Png);
            // Rewinds the stream so the decoder starts at the beginning of the PNG data.
            stream.Position = 0;
            bmi.BeginInit();
            // OnLoad decodes the stream during EndInit, before the stream is disposed.
            bmi.CacheOption = BitmapCacheOption.OnLoad;
            bmi.StreamSource = stream;
            bmi.EndInit();
            bmi.Freeze();
        }

        return bmi;
    }
}
}
