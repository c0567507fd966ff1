using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Briradex.DynamicMobile.DynamicClient
{
    /// <summary>
    /// Protocol of the connection to the Dynamics NAV server.
    /// </summary>
    public enum Protocol
    {
        Http,
        Https
    }

    /// <summary>
    /// Settings of the client: connection to the Dynamics NAV server, company, device and display.
    /// They are kept in an XML file, one element per setting.
    /// </summary>
    public class Settings : INotifyPropertyChanged
    {
        /// <summary>
        /// The settings that are saved, loaded and downloaded by QuickConfig.
        /// </summary>
        private static readonly string[] Saved = { "ServerIPAddress", "ServerPort", "Protocol", "ServiceName",
            "CredentialsUserName", "CredentialsPassword", "CredentialsDomain", "CompanyName", "DeviceId", "LanguageId",
            "Theme", "FontFamily", "ReceiveTimeoutSeconds", "VerticalOffset", "ControlScanner", "Password" };

        /// <summary>
        /// File the settings are kept in; the environment variable DYNAMICMOBILE_SETTINGS names another one.
        /// </summary>
        public static string FileName = Environment.GetEnvironmentVariable("DYNAMICMOBILE_SETTINGS") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Briradex", "DynamicMobile", "Settings.xml");

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Creates the settings with their defaults and loads the saved ones.
        /// </summary>
        public Settings()
        {
            ServerPort = 7047;
            ServiceName = "";
            ServerIPAddress = "";
            CredentialsUserName = "";
            CredentialsPassword = "";
            CredentialsDomain = "";
            DeviceId = Environment.MachineName;
            LanguageId = CultureInfo.CurrentUICulture.LCID;
            FontFamily = "Tahoma";
            ReceiveTimeoutSeconds = 30;
            CompanyList = new List<string>();
            ApplicationList = new List<string>();
            if (File.Exists(FileName))
                Load(XElement.Load(FileName));
        }

        public string ServerIPAddress { get; set; }
        public int ServerPort { get; set; }
        public Protocol Protocol { get; set; }
        /// <summary>
        /// Name of the Dynamics NAV server instance.
        /// </summary>
        public string ServiceName { get; set; }
        public string CredentialsUserName { get; set; }
        public string CredentialsPassword { get; set; }
        public string CredentialsDomain { get; set; }
        public string CompanyName { get; set; }
        public string DeviceId { get; set; }
        public int LanguageId { get; set; }
        public Themes Theme { get; set; }
        public string FontFamily { get; set; }
        public int ReceiveTimeoutSeconds { get; set; }
        public int VerticalOffset { get; set; }
        public bool ControlScanner { get; set; }
        /// <summary>
        /// Password for the settings.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Companies of the server, filled by LoadCompaniesFromHost.
        /// </summary>
        public List<string> CompanyList { get; private set; }
        /// <summary>
        /// Applications of the company, filled by LoadApplicationsFromHost.
        /// </summary>
        public List<string> ApplicationList { get; private set; }

        /// <summary>
        /// Text of the last error of a request to the server, or null.
        /// </summary>
        public string LastError { get; private set; }

        /// <summary>
        /// Server, port, service and user name are needed to connect.
        /// </summary>
        public bool ConnectionSettingsComplete
        {
            get
            {
                return !String.IsNullOrEmpty(ServerIPAddress) && ServerPort > 0 &&
                    !String.IsNullOrEmpty(ServiceName) && !String.IsNullOrEmpty(CredentialsUserName);
            }
        }

        public static CultureInfo[] Cultures
        {
            get { return CultureInfo.GetCultures(CultureTypes.SpecificCultures).OrderBy(c => c.EnglishName).ToArray(); }
        }

        public static FontFamily[] InstalledFonts
        {
            get { return new InstalledFontCollection().Families; }
        }

        public void Save()
        {
            XElement root = new XElement("Settings");
            foreach (string name in Saved)
                root.Add(new XElement(name, Convert.ToString(GetType().GetProperty(name).GetValue(this, null), CultureInfo.InvariantCulture)));
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FileName)));
            root.Save(FileName);
        }

        private void Load(XElement root)
        {
            foreach (string name in Saved)
            {
                XElement element = root.Element(name);
                if (element == null)
                    continue;
                var property = GetType().GetProperty(name);
                property.SetValue(this, property.PropertyType.IsEnum ? Enum.Parse(property.PropertyType, element.Value, true) :
                    Convert.ChangeType(element.Value, property.PropertyType, CultureInfo.InvariantCulture), null);
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public void LoadCompaniesFromHost()
        {
            CompanyList.Clear();
            Request(() => CompanyList.AddRange(new ServerConnection(this).GetCompanies()));
        }

        public void LoadApplicationsFromHost()
        {
            ApplicationList.Clear();
            if (!String.IsNullOrEmpty(CompanyName))
                Request(() => ApplicationList.AddRange(new ServerConnection(this).GetApplications(CompanyName)));
        }

        /// <summary>
        /// QuickConfig: downloads the device's configuration from the server (name "" for the
        /// device's own) and takes over and saves the settings it holds.
        /// </summary>
        public void DownloadConfig(string name)
        {
            Request(() =>
            {
                Load(new ServerConnection(this).GetConfig(DeviceId, name));
                Save();
            });
        }

        /// <summary>
        /// Runs a request to the server; its error is kept in LastError and shown.
        /// </summary>
        private void Request(Action request)
        {
            LastError = null;
            try
            {
                request();
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                MessageBox.Show(ex.Message, "Dynamic Mobile", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }
    }
}
