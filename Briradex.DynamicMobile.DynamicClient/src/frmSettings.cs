/*
 * Edits a shared Settings object through Windows Forms data bindings, spread over General,
 * Connection and Device tab pages. The constructor keeps the caller's Settings. On Load the combo
 * data sources are set, each control is bound to a Settings property (with int, Themes and
 * Protocol converters where the types differ) and the theme is applied. If the connection values
 * are complete, companies and then applications are fetched from the host. Edits to connection
 * fields re-enable Connect from ConnectionSettingsComplete, and Connect or QuickConfig fetch data
 * and reveal the other pages. OK forces pending binding writes, updates the settings password and
 * calls Save, while Cancel only closes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;
using EvreRex.TransparentControls;
using EvreRex.RoundTextBox;
using EvreRex.RoundComboBox;
using EvreRex.Common.Layout;
using Microsoft.WindowsCE.Forms;


namespace Briradex.DynamicMobile.DynamicClient
{
    /// <summary>
    ///  Configure::NET client and device to connect to Dynamics NAV Server
    /// </summary>
    internal class frmSettings : TForm
    {
        /// <summary>
        /// Replaced at the start of Load and whenever the theme combo changes. ApplyTheme is called
        /// only from Load, so controls keep the colours of the theme that was current then, while
        /// the background image follows later changes.
        /// </summary>
        private Theme theme = new Theme();
        /// <summary>
        /// Null unless frmMain.CanHaveInputPanel was true at construction.
        /// </summary>
        private InputPanel inputPanel;
        /// <summary>
        /// The caller's own Settings instance, not a copy: bindings, host fetches, the theme
        /// handler and Save all act on it, so the caller sees every value written into it even
        /// after Cancel.
        /// </summary>
        private Settings m_settings;
        /// <summary>
        /// Only ConnectionSettingsChanged reads this instance.
        /// </summary>
        private Settings savedSettings;  


        public frmSettings(Settings settings)
        {
            // Controls must exist before Load binds them, so this runs first. m_settings is not
            // read until Load.
            InitializeComponent();
            m_settings = settings;
            savedSettings = new Settings();

            // The soft input panel is created only on devices that frmMain reports can have one.
            if (frmMain.CanHaveInputPanel)
                this.inputPanel = new InputPanel();
        }

        /// <summary>
        /// The Connection page is selected while settings are incomplete, and the General page
        /// once they are complete.
        /// </summary>
        private void ShowPages()
        {
            // hide general and device pages until the connection settings are complete
            if (!m_settings.ConnectionSettingsComplete)
            {
                tabControl1.SelectedTab = tabPageConnection;
                tabControl1.TabPages.Remove(tabPageDevice);
                tabControl1.TabPages.Remove(tabPageGeneral);
                // Returning here keeps General from being selected while it is not in the
                // collection.
                return;
            }
            // After the branch above only Connection is left, so the pages are cleared and
            // re-added to get a fixed General, Connection, Device order instead of appending after
            // Connection.
            if (!tabControl1.TabPages.Contains(tabPageGeneral))
            {
                tabControl1.TabPages.Clear();
                tabControl1.TabPages.AddRange(new TabPage[] { tabPageGeneral, tabPageConnection, tabPageDevice });
            }
            // Runs on every call with complete settings, so a Connect or QuickConfig moves the
            // user to General even from the Device page.
            tabControl1.SelectedTab = tabPageGeneral;
        }

        #region data binding converters

        /// <summary>
        /// Only converts when the binding asks for an int. int.Parse uses the current culture and
        /// throws on empty or non-numeric text and on values outside the int range.
        /// </summary>
        private void StringToInt(object sender, ConvertEventArgs e)
        {
            if (e.DesiredType != typeof(int))
            {
                return;
            }

            // NumberStyles.Integer accepts surrounding white space and a leading sign, so " -5 "
            // parses to -5. The null provider means the current culture's sign symbols apply.
            e.Value = int.Parse(e.Value.ToString(), NumberStyles.Integer, null);
        }

        /// <summary>
        /// The cast assumes the bound property is an int. Any other boxed type throws.
        /// </summary>
        private void IntToString(object sender, ConvertEventArgs e)
        {
            if (e.DesiredType != typeof(string))
                return;
            e.Value = ((int)e.Value).ToString();
        }


        /// <summary>
        /// The match ignores case. Text that names no Themes member throws.
        /// </summary>
        private void StringToThemes(object sender, ConvertEventArgs e)
        {
            // Any other desired type leaves e.Value unchanged.
            if (e.DesiredType != typeof(Themes))
                return;
            e.Value = Enum.Parse(typeof(Themes), e.Value.ToString(), true);
        }

        private void ThemesToString(object sender, ConvertEventArgs e)
        {
            if (e.DesiredType != typeof(string))
                return;
            // The unboxing cast needs the bound value to be a boxed Themes. Its member name is the
            // text the combo shows and what StringToThemes parses back.
            e.Value = ((Themes)e.Value).ToString();
        }

        /// <summary>
        /// The match ignores case. Text that names no Protocol member throws.
        /// </summary>
        private void StringToProtocol(object sender, ConvertEventArgs e)
        {
            if (e.DesiredType != typeof(Protocol))
                return;
            e.Value = Enum.Parse(typeof(Protocol), e.Value.ToString(), true);
        }

        private void ProtocolToString(object sender, ConvertEventArgs e)
        {
            if (e.DesiredType != typeof(string))
                return;
            // The same unboxing rule as ThemesToString applies, here with a boxed Protocol.
            e.Value = ((Protocol)e.Value).ToString();
        }

        #endregion

        #region Form Designer Generated Code ---------------------------------------------

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        #region Windows Forms

        /// <summary>
        /// Control fields are created in InitializeComponent. Labels that no later code touches are
        /// locals there, while lblApplication and lblLanguage stay fields.
        /// </summary>
        private RoundTextBox txtBoxIPAddress;
        private RoundTextBox txtBoxPort;
        private RoundTextBox txtBoxDeviceID;
        private MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItemCancel;
        private System.Windows.Forms.MenuItem menuItemOK;
        private RoundTextBox txtBoxReceiveTimeout;
        private TabControl tabControl1;
        private TabPage tabPageGeneral;
        private TabPage tabPageConnection;
        private TabPage tabPageDevice;

        private RoundComboBox comboBoxFont;
        private RoundTextBox txtBoxServiceName;
        private RoundTextBox txtBoxSettingsPasswd;
        private RoundTextBox txtBoxPassword;
        private RoundTextBox txtBoxUserName;
        private RoundComboBox comboBoxApplication;
        private TLabel lblApplication;
        private RoundComboBox comboBoxLanguage;
        private RoundComboBox comboBoxTheme;
        private TLabel lblLanguage;
        private RoundTextBox txtBoxDomain;
        private RoundComboBox comboBoxCompany;
        private RoundComboBox comboBoxProtocol;
        private TVistaButton btnConnect;
        private TCheckBox chkBoxControlScanner;
        private System.Windows.Forms.MenuItem menuItemQuickConfig;
        private RoundTextBox txtBoxVertOffset;

        #endregion


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            EvreRex.TransparentControls.TLabel lblIPAddress;
            EvreRex.TransparentControls.TLabel lblPort;
            EvreRex.TransparentControls.TLabel lblDeviceID;
            EvreRex.TransparentControls.TLabel lblPasswd;
            EvreRex.TransparentControls.TLabel lblTimeOut;
            EvreRex.TransparentControls.TLabel lblFont;
            EvreRex.TransparentControls.TLabel lblServiceName;
            EvreRex.TransparentControls.TLabel lblUserName;
            EvreRex.TransparentControls.TLabel lblPassword;
            EvreRex.TransparentControls.TLabel lblDomain;
            EvreRex.TransparentControls.TLabel lblTheme;
            EvreRex.TransparentControls.TLabel lblCompany;
            EvreRex.TransparentControls.TLabel lblVertOffset;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSettings));
            this.txtBoxIPAddress = new EvreRex.RoundTextBox.RoundTextBox();
            this.txtBoxPort = new EvreRex.RoundTextBox.RoundTextBox();
            this.txtBoxDeviceID = new EvreRex.RoundTextBox.RoundTextBox();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItemCancel = new System.Windows.Forms.MenuItem();
            this.menuItemOK = new System.Windows.Forms.MenuItem();
            this.menuItemQuickConfig = new System.Windows.Forms.MenuItem();
            this.chkBoxControlScanner = new EvreRex.TransparentControls.TCheckBox();
            this.txtBoxReceiveTimeout = new EvreRex.RoundTextBox.RoundTextBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.comboBoxCompany = new EvreRex.RoundComboBox.RoundComboBox();
            this.comboBoxLanguage = new EvreRex.RoundComboBox.RoundComboBox();
            this.comboBoxTheme = new EvreRex.RoundComboBox.RoundComboBox();
            this.lblLanguage = new EvreRex.TransparentControls.TLabel();
            this.comboBoxApplication = new EvreRex.RoundComboBox.RoundComboBox();
            this.lblApplication = new EvreRex.TransparentControls.TLabel();
            this.tabPageConnection = new System.Windows.Forms.TabPage();
            this.comboBoxProtocol = new EvreRex.RoundComboBox.RoundComboBox();
            this.btnConnect = new EvreRex.TransparentControls.TVistaButton();
            this.txtBoxUserName = new EvreRex.RoundTextBox.RoundTextBox();
            this.txtBoxDomain = new EvreRex.RoundTextBox.RoundTextBox();
            this.txtBoxPassword = new EvreRex.RoundTextBox.RoundTextBox();
            this.txtBoxServiceName = new EvreRex.RoundTextBox.RoundTextBox();
            this.tabPageDevice = new System.Windows.Forms.TabPage();
            this.txtBoxVertOffset = new EvreRex.RoundTextBox.RoundTextBox();
            this.txtBoxSettingsPasswd = new EvreRex.RoundTextBox.RoundTextBox();
            this.comboBoxFont = new EvreRex.RoundComboBox.RoundComboBox();
            lblIPAddress = new EvreRex.TransparentControls.TLabel();
            lblPort = new EvreRex.TransparentControls.TLabel();
            lblDeviceID = new EvreRex.TransparentControls.TLabel();
            lblPasswd = new EvreRex.TransparentControls.TLabel();
            lblTimeOut = new EvreRex.TransparentControls.TLabel();
            lblFont = new EvreRex.TransparentControls.TLabel();
            lblServiceName = new EvreRex.TransparentControls.TLabel();
            lblUserName = new EvreRex.TransparentControls.TLabel();
            lblPassword = new EvreRex.TransparentControls.TLabel();
            lblDomain = new EvreRex.TransparentControls.TLabel();
            lblTheme = new EvreRex.TransparentControls.TLabel();
            lblCompany = new EvreRex.TransparentControls.TLabel();
            lblVertOffset = new EvreRex.TransparentControls.TLabel();
            this.tabControl1.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxCompany)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxLanguage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxTheme)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxApplication)).BeginInit();
            this.tabPageConnection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxProtocol)).BeginInit();
            this.tabPageDevice.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxFont)).BeginInit();
            this.SuspendLayout();
            // 
            // txtBoxIPAddress
            // 
            this.txtBoxIPAddress.BackColor = System.Drawing.Color.White;
            this.txtBoxIPAddress.Location = new System.Drawing.Point(68, 56);
            this.txtBoxIPAddress.Name = "txtBoxIPAddress";
            this.txtBoxIPAddress.Radius = 3;
            this.txtBoxIPAddress.ShadowText = "Enter IP Address...";
            this.txtBoxIPAddress.Size = new System.Drawing.Size(105, 22);
            this.txtBoxIPAddress.TabIndex = 130;
            this.txtBoxIPAddress.TextChanged += new System.EventHandler(this.txtBoxIPAddress_TextChanged);
            this.txtBoxIPAddress.Validated += new System.EventHandler(this.txtBoxIPAddress_Validated);
            // 
            // txtBoxPort
            // 
            this.txtBoxPort.BackColor = System.Drawing.Color.White;
            this.txtBoxPort.Location = new System.Drawing.Point(179, 56);
            this.txtBoxPort.Name = "txtBoxPort";
            this.txtBoxPort.Radius = 3;
            this.txtBoxPort.ShadowText = "";
            this.txtBoxPort.Size = new System.Drawing.Size(49, 22);
            this.txtBoxPort.TabIndex = 140;
            this.txtBoxPort.TextChanged += new System.EventHandler(this.txtBoxPort_TextChanged);
            this.txtBoxPort.Validated += new System.EventHandler(this.txtBoxPort_Validated);
            // 
            // txtBoxDeviceID
            // 
            this.txtBoxDeviceID.BackColor = System.Drawing.Color.White;
            this.txtBoxDeviceID.BackgroundOpacityPercent = ((byte)(70));
            this.txtBoxDeviceID.Location = new System.Drawing.Point(3, 17);
            this.txtBoxDeviceID.Name = "txtBoxDeviceID";
            this.txtBoxDeviceID.Radius = 3;
            this.txtBoxDeviceID.ShadowText = "Enter Device ID here...";
            this.txtBoxDeviceID.Size = new System.Drawing.Size(225, 22);
            this.txtBoxDeviceID.TabIndex = 110;
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemCancel);
            this.mainMenu1.MenuItems.Add(this.menuItemOK);
            this.mainMenu1.MenuItems.Add(this.menuItemQuickConfig);

            // 
            // menuItemCancel
            // 
            this.menuItemCancel.Text = "Cancel";
            this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);
            // 
            // menuItemOK
            // 
            this.menuItemOK.Text = "OK";
            this.menuItemOK.Click += new System.EventHandler(this.menuItemOK_Click);
            // 
            // menuItemQuickConfig
            // 
            this.menuItemQuickConfig.Text = "QuickConfig";
            this.menuItemQuickConfig.Click += new System.EventHandler(this.menuItemQuickConfig_Click);
            //
            // chkBoxControlScanner
            // 
            this.chkBoxControlScanner.BackColor = System.Drawing.Color.Transparent;
            this.chkBoxControlScanner.ImageAlignment = EvreRex.Common.Layout.Alignment.MiddleRight;
            this.chkBoxControlScanner.Location = new System.Drawing.Point(5, 141);
            this.chkBoxControlScanner.Name = "chkBoxControlScanner";
            this.chkBoxControlScanner.Size = new System.Drawing.Size(224, 17);
            this.chkBoxControlScanner.StaticImageResxChecked = "03checked.png";
            this.chkBoxControlScanner.StaticImageResxCheckedFocused = "03checkedFocused.png";
            this.chkBoxControlScanner.StaticImageResxUnchecked = "03unchecked.png";
            this.chkBoxControlScanner.StaticImageResxUncheckedFocused = "03uncheckedFocused.png";
            this.chkBoxControlScanner.TabIndex = 230;
            this.chkBoxControlScanner.Text = "Control Scanner";
            this.chkBoxControlScanner.TextAlignment = EvreRex.Common.Layout.Alignment.MiddleLeft;
            // 
            // txtBoxReceiveTimeout
            // 
            this.txtBoxReceiveTimeout.BackColor = System.Drawing.Color.White;
            this.txtBoxReceiveTimeout.Location = new System.Drawing.Point(109, 113);
            this.txtBoxReceiveTimeout.Name = "txtBoxReceiveTimeout";
            this.txtBoxReceiveTimeout.Radius = 3;
            this.txtBoxReceiveTimeout.Size = new System.Drawing.Size(120, 22);
            this.txtBoxReceiveTimeout.TabIndex = 3;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageGeneral);
            this.tabControl1.Controls.Add(this.tabPageConnection);
            this.tabControl1.Controls.Add(this.tabPageDevice);
            this.tabControl1.Location = new System.Drawing.Point(0, 26);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(240, 268);
            this.tabControl1.TabIndex = 36;
            this.tabControl1.TabStop = false;
            // 
            // tabPageGeneral
            // 
            this.tabPageGeneral.Controls.Add(this.comboBoxCompany);
            this.tabPageGeneral.Controls.Add(lblCompany);
            this.tabPageGeneral.Controls.Add(this.comboBoxLanguage);
            this.tabPageGeneral.Controls.Add(this.comboBoxTheme);
            this.tabPageGeneral.Controls.Add(lblTheme);
            this.tabPageGeneral.Controls.Add(this.lblLanguage);
            this.tabPageGeneral.Controls.Add(this.comboBoxApplication);
            this.tabPageGeneral.Controls.Add(this.lblApplication);
            this.tabPageGeneral.Location = new System.Drawing.Point(4, 25);
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.Size = new System.Drawing.Size(232, 239);
            this.tabPageGeneral.Text = "General";
            // 
            // comboBoxCompany
            // 
            this.comboBoxCompany.BackColor = System.Drawing.Color.Empty;
            this.comboBoxCompany.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCompany.Location = new System.Drawing.Point(5, 24);
            this.comboBoxCompany.Name = "comboBoxCompany";
            this.comboBoxCompany.Radius = 3;
            this.comboBoxCompany.Size = new System.Drawing.Size(225, 22);
            this.comboBoxCompany.TabIndex = 10;
            this.comboBoxCompany.SelectedItemChanged += new System.EventHandler(this.comboBoxCompany_SelectedItemChanged);
            // 
            // comboBoxLanguage
            // 
            this.comboBoxLanguage.BackColor = System.Drawing.Color.Empty;
            this.comboBoxLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLanguage.Location = new System.Drawing.Point(5, 104);
            this.comboBoxLanguage.Name = "comboBoxLanguage";
            this.comboBoxLanguage.Radius = 3;
            this.comboBoxLanguage.Size = new System.Drawing.Size(224, 22);
            this.comboBoxLanguage.TabIndex = 30;
            // 
            // comboBoxTheme
            // 
            this.comboBoxTheme.BackColor = System.Drawing.Color.Empty;
            this.comboBoxTheme.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTheme.Location = new System.Drawing.Point(5, 144);
            this.comboBoxTheme.Name = "comboBoxTheme";
            this.comboBoxTheme.Radius = 3;
            this.comboBoxTheme.Size = new System.Drawing.Size(224, 22);
            this.comboBoxTheme.TabIndex = 40;
            this.comboBoxTheme.SelectedItemChanged += new System.EventHandler(this.comboBoxTheme_SelectedItemChanged);
            // 
            // lblLanguage
            // 
            this.lblLanguage.BackColor = System.Drawing.Color.Transparent;
            this.lblLanguage.BackgroundRadius = 0;
            this.lblLanguage.Location = new System.Drawing.Point(5, 87);
            this.lblLanguage.Name = "lblLanguage";
            this.lblLanguage.Size = new System.Drawing.Size(100, 20);
            this.lblLanguage.Text = "Language";
            // 
            // comboBoxApplication
            // 
            this.comboBoxApplication.BackColor = System.Drawing.Color.Empty;
            this.comboBoxApplication.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxApplication.Location = new System.Drawing.Point(5, 64);
            this.comboBoxApplication.Name = "comboBoxApplication";
            this.comboBoxApplication.Radius = 3;
            this.comboBoxApplication.Size = new System.Drawing.Size(224, 22);
            this.comboBoxApplication.TabIndex = 20;
            // 
            // lblApplication
            // 
            this.lblApplication.BackColor = System.Drawing.Color.Transparent;
            this.lblApplication.BackgroundRadius = 0;
            this.lblApplication.Location = new System.Drawing.Point(5, 47);
            this.lblApplication.Name = "lblApplication";
            this.lblApplication.Size = new System.Drawing.Size(100, 20);
            this.lblApplication.Text = "Application";
            // 
            // tabPageConnection
            // 
            this.tabPageConnection.Controls.Add(this.comboBoxProtocol);
            this.tabPageConnection.Controls.Add(this.btnConnect);
            this.tabPageConnection.Controls.Add(this.txtBoxUserName);
            this.tabPageConnection.Controls.Add(this.txtBoxDomain);
            this.tabPageConnection.Controls.Add(lblDomain);
            this.tabPageConnection.Controls.Add(this.txtBoxPassword);
            this.tabPageConnection.Controls.Add(lblPassword);
            this.tabPageConnection.Controls.Add(lblUserName);
            this.tabPageConnection.Controls.Add(this.txtBoxIPAddress);
            this.tabPageConnection.Controls.Add(this.txtBoxServiceName);
            this.tabPageConnection.Controls.Add(lblServiceName);
            this.tabPageConnection.Controls.Add(this.txtBoxDeviceID);
            this.tabPageConnection.Controls.Add(this.txtBoxPort);
            this.tabPageConnection.Controls.Add(lblIPAddress);
            this.tabPageConnection.Controls.Add(lblPort);
            this.tabPageConnection.Controls.Add(lblDeviceID);
            this.tabPageConnection.Location = new System.Drawing.Point(4, 25);
            this.tabPageConnection.Name = "tabPageConnection";
            this.tabPageConnection.Size = new System.Drawing.Size(232, 239);
            this.tabPageConnection.Text = "Connection";
            // 
            // comboBoxProtocol
            // 
            this.comboBoxProtocol.BackColor = System.Drawing.Color.Empty;
            this.comboBoxProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxProtocol.Location = new System.Drawing.Point(3, 55);
            this.comboBoxProtocol.Name = "comboBoxProtocol";
            this.comboBoxProtocol.Radius = 3;
            this.comboBoxProtocol.Size = new System.Drawing.Size(59, 22);
            this.comboBoxProtocol.TabIndex = 120;
            // 
            // btnConnect
            // 
            this.btnConnect.BackColor = System.Drawing.Color.Transparent;
            this.btnConnect.ForeColor = System.Drawing.Color.White;
            this.btnConnect.GradientBackground.Color1 = System.Drawing.Color.FromArgb(((int)(((byte)(149)))), ((int)(((byte)(149)))), ((int)(((byte)(149)))));
            this.btnConnect.GradientBackground.Color2 = System.Drawing.Color.FromArgb(((int)(((byte)(92)))), ((int)(((byte)(92)))), ((int)(((byte)(92)))));
            this.btnConnect.GradientBackground.Color3 = System.Drawing.Color.FromArgb(((int)(((byte)(92)))), ((int)(((byte)(92)))), ((int)(((byte)(92)))));
            this.btnConnect.GradientBackground.Color4 = System.Drawing.Color.FromArgb(((int)(((byte)(36)))), ((int)(((byte)(36)))), ((int)(((byte)(36)))));
            this.btnConnect.GradientBackgroundPressed.Color1 = System.Drawing.Color.FromArgb(((int)(((byte)(36)))), ((int)(((byte)(36)))), ((int)(((byte)(36)))));
            this.btnConnect.GradientBackgroundPressed.Color2 = System.Drawing.Color.FromArgb(((int)(((byte)(92)))), ((int)(((byte)(92)))), ((int)(((byte)(92)))));
            this.btnConnect.GradientBackgroundPressed.Color3 = System.Drawing.Color.FromArgb(((int)(((byte)(92)))), ((int)(((byte)(92)))), ((int)(((byte)(92)))));
            this.btnConnect.GradientBackgroundPressed.Color4 = System.Drawing.Color.FromArgb(((int)(((byte)(149)))), ((int)(((byte)(149)))), ((int)(((byte)(149)))));
            this.btnConnect.Location = new System.Drawing.Point(156, 214);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Radius = 3F;
            this.btnConnect.Size = new System.Drawing.Size(72, 21);
            this.btnConnect.TabIndex = 189;
            this.btnConnect.Text = "Connect";
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // txtBoxUserName
            // 
            this.txtBoxUserName.BackColor = System.Drawing.Color.White;
            this.txtBoxUserName.Location = new System.Drawing.Point(97, 130);
            this.txtBoxUserName.Name = "txtBoxUserName";
            this.txtBoxUserName.Radius = 3;
            this.txtBoxUserName.ShadowText = "Enter User Name...";
            this.txtBoxUserName.Size = new System.Drawing.Size(131, 22);
            this.txtBoxUserName.TabIndex = 160;
            this.txtBoxUserName.TextChanged += new System.EventHandler(this.txtBoxUserName_TextChanged);
            this.txtBoxUserName.Validated += new System.EventHandler(this.txtBoxUserName_Validated);
            // 
            // txtBoxDomain
            // 
            this.txtBoxDomain.BackColor = System.Drawing.Color.White;
            this.txtBoxDomain.Location = new System.Drawing.Point(97, 186);
            this.txtBoxDomain.Name = "txtBoxDomain";
            this.txtBoxDomain.Radius = 3;
            this.txtBoxDomain.ShadowText = "Enter Domain here...";
            this.txtBoxDomain.Size = new System.Drawing.Size(131, 22);
            this.txtBoxDomain.TabIndex = 180;
            this.txtBoxDomain.TextChanged += new System.EventHandler(this.txtBoxDomain_TextChanged);
            this.txtBoxDomain.Validated += new System.EventHandler(this.txtBoxDomain_Validated);
            // 
            // txtBoxPassword
            // 
            this.txtBoxPassword.BackColor = System.Drawing.Color.White;
            this.txtBoxPassword.Location = new System.Drawing.Point(97, 158);
            this.txtBoxPassword.Name = "txtBoxPassword";
            this.txtBoxPassword.PasswordChar = '*';
            this.txtBoxPassword.Radius = 3;
            this.txtBoxPassword.ShadowText = "Enter Password..";
            this.txtBoxPassword.Size = new System.Drawing.Size(131, 22);
            this.txtBoxPassword.TabIndex = 170;
            this.txtBoxPassword.TextChanged += new System.EventHandler(this.txtBoxPassword_TextChanged);
            this.txtBoxPassword.Validated += new System.EventHandler(this.txtBoxPassword_Validated);
            // 
            // txtBoxServiceName
            // 
            this.txtBoxServiceName.BackColor = System.Drawing.Color.White;
            this.txtBoxServiceName.Location = new System.Drawing.Point(3, 97);
            this.txtBoxServiceName.Name = "txtBoxServiceName";
            this.txtBoxServiceName.Radius = 3;
            this.txtBoxServiceName.ShadowText = "Name of Dynamics NAV Service...";
            this.txtBoxServiceName.Size = new System.Drawing.Size(225, 22);
            this.txtBoxServiceName.TabIndex = 150;
            this.txtBoxServiceName.TextChanged += new System.EventHandler(this.txtBoxServiceName_TextChanged);
            this.txtBoxServiceName.Validated += new System.EventHandler(this.txtBoxServiceName_Validated);
            // 
            // tabPageDevice
            // 
            this.tabPageDevice.Controls.Add(this.txtBoxVertOffset);
            this.tabPageDevice.Controls.Add(lblVertOffset);
            this.tabPageDevice.Controls.Add(this.txtBoxSettingsPasswd);
            this.tabPageDevice.Controls.Add(this.comboBoxFont);
            this.tabPageDevice.Controls.Add(lblPasswd);
            this.tabPageDevice.Controls.Add(this.chkBoxControlScanner);
            this.tabPageDevice.Controls.Add(this.txtBoxReceiveTimeout);
            this.tabPageDevice.Controls.Add(lblTimeOut);
            this.tabPageDevice.Controls.Add(lblFont);
            this.tabPageDevice.Location = new System.Drawing.Point(4, 25);
            this.tabPageDevice.Name = "tabPageDevice";
            this.tabPageDevice.Size = new System.Drawing.Size(232, 239);
            this.tabPageDevice.Text = "Device";
            // 
            // txtBoxVertOffset
            // 
            this.txtBoxVertOffset.BackColor = System.Drawing.Color.White;
            this.txtBoxVertOffset.Location = new System.Drawing.Point(109, 164);
            this.txtBoxVertOffset.Name = "txtBoxVertOffset";
            this.txtBoxVertOffset.Radius = 3;
            this.txtBoxVertOffset.Size = new System.Drawing.Size(120, 22);
            this.txtBoxVertOffset.TabIndex = 234;
            // 
            // txtBoxSettingsPasswd
            // 
            this.txtBoxSettingsPasswd.BackColor = System.Drawing.Color.White;
            this.txtBoxSettingsPasswd.Location = new System.Drawing.Point(5, 79);
            this.txtBoxSettingsPasswd.Name = "txtBoxSettingsPasswd";
            this.txtBoxSettingsPasswd.PasswordChar = '*';
            this.txtBoxSettingsPasswd.Radius = 3;
            this.txtBoxSettingsPasswd.Size = new System.Drawing.Size(224, 22);
            this.txtBoxSettingsPasswd.TabIndex = 220;
            // 
            // comboBoxFont
            // 
            this.comboBoxFont.BackColor = System.Drawing.Color.Empty;
            this.comboBoxFont.Location = new System.Drawing.Point(5, 26);
            this.comboBoxFont.Name = "comboBoxFont";
            this.comboBoxFont.Radius = 3;
            this.comboBoxFont.Size = new System.Drawing.Size(224, 22);
            this.comboBoxFont.TabIndex = 210;
            //
            // lblIPAddress
            // 
            lblIPAddress.BackColor = System.Drawing.Color.Transparent;
            lblIPAddress.BackgroundRadius = 0;
            lblIPAddress.Location = new System.Drawing.Point(3, 38);
            lblIPAddress.Name = "lblIPAddress";
            lblIPAddress.Size = new System.Drawing.Size(170, 20);
            lblIPAddress.Text = "Server";
            // 
            // lblPort
            // 
            lblPort.BackColor = System.Drawing.Color.Transparent;
            lblPort.BackgroundRadius = 0;
            lblPort.Location = new System.Drawing.Point(179, 40);
            lblPort.Name = "lblPort";
            lblPort.Size = new System.Drawing.Size(49, 20);
            lblPort.Text = "Port";
            // 
            // lblDeviceID
            // 
            lblDeviceID.BackColor = System.Drawing.Color.Transparent;
            lblDeviceID.BackgroundRadius = 0;
            lblDeviceID.Location = new System.Drawing.Point(3, 0);
            lblDeviceID.Name = "lblDeviceID";
            lblDeviceID.Size = new System.Drawing.Size(100, 20);
            lblDeviceID.Text = "Device ID";
            // 
            // lblPasswd
            // 
            lblPasswd.BackColor = System.Drawing.Color.Transparent;
            lblPasswd.BackgroundRadius = 0;
            lblPasswd.Location = new System.Drawing.Point(5, 55);
            lblPasswd.Name = "lblPasswd";
            lblPasswd.Size = new System.Drawing.Size(224, 22);
            lblPasswd.Text = "Password for Settings";
            // 
            // lblTimeOut
            // 
            lblTimeOut.BackColor = System.Drawing.Color.Transparent;
            lblTimeOut.BackgroundRadius = 0;
            lblTimeOut.Location = new System.Drawing.Point(5, 113);
            lblTimeOut.Name = "lblTimeOut";
            lblTimeOut.Size = new System.Drawing.Size(100, 22);
            lblTimeOut.Text = "Timeout [sec]";
            // 
            // lblFont
            // 
            lblFont.BackColor = System.Drawing.Color.Transparent;
            lblFont.BackgroundRadius = 0;
            lblFont.Location = new System.Drawing.Point(5, 5);
            lblFont.Name = "lblFont";
            lblFont.Size = new System.Drawing.Size(100, 22);
            lblFont.Text = "Font";
            // 
            // lblServiceName
            // 
            lblServiceName.BackColor = System.Drawing.Color.Transparent;
            lblServiceName.BackgroundRadius = 0;
            lblServiceName.Location = new System.Drawing.Point(3, 80);
            lblServiceName.Name = "lblServiceName";
            lblServiceName.Size = new System.Drawing.Size(100, 20);
            lblServiceName.Text = "Service Name";
            // 
            // lblUserName
            // 
            lblUserName.BackColor = System.Drawing.Color.Transparent;
            lblUserName.BackgroundRadius = 0;
            lblUserName.Location = new System.Drawing.Point(16, 132);
            lblUserName.Name = "lblUserName";
            lblUserName.Size = new System.Drawing.Size(87, 20);
            lblUserName.Text = "User Name";
            // 
            // lblPassword
            // 
            lblPassword.BackColor = System.Drawing.Color.Transparent;
            lblPassword.BackgroundRadius = 0;
            lblPassword.Location = new System.Drawing.Point(16, 160);
            lblPassword.Name = "lblPassword";
            lblPassword.Size = new System.Drawing.Size(87, 20);
            lblPassword.Text = "Password";
            // 
            // lblDomain
            // 
            lblDomain.BackColor = System.Drawing.Color.Transparent;
            lblDomain.BackgroundRadius = 0;
            lblDomain.Location = new System.Drawing.Point(16, 188);
            lblDomain.Name = "lblDomain";
            lblDomain.Size = new System.Drawing.Size(87, 20);
            lblDomain.Text = "Domain";
            // 
            // lblTheme
            // 
            lblTheme.BackColor = System.Drawing.Color.Transparent;
            lblTheme.BackgroundRadius = 0;
            lblTheme.Location = new System.Drawing.Point(5, 127);
            lblTheme.Name = "lblTheme";
            lblTheme.Size = new System.Drawing.Size(100, 20);
            lblTheme.Text = "Theme";
            // 
            // lblCompany
            // 
            lblCompany.BackColor = System.Drawing.Color.Transparent;
            lblCompany.BackgroundRadius = 0;
            lblCompany.Location = new System.Drawing.Point(5, 7);
            lblCompany.Name = "lblCompany";
            lblCompany.Size = new System.Drawing.Size(100, 20);
            lblCompany.Text = "Company";
            // 
            // lblVertOffset
            // 
            lblVertOffset.BackColor = System.Drawing.Color.Transparent;
            lblVertOffset.BackgroundRadius = 0;
            lblVertOffset.Location = new System.Drawing.Point(5, 164);
            lblVertOffset.Name = "lblVertOffset";
            lblVertOffset.Size = new System.Drawing.Size(100, 22);
            lblVertOffset.Text = "Vertical Offset";
            // 
            // frmSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ControlBox = false;
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.Name = "frmSettings";
            this.Text = "Settings";
            this.Load += new System.EventHandler(this.frmSettings_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxCompany)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxLanguage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxTheme)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxApplication)).EndInit();
            this.tabPageConnection.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxProtocol)).EndInit();
            this.tabPageDevice.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxFont)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #endregion

        #region Form Events

        /// <summary>
        /// Save is not called, but this handler reverts nothing. Values the bindings already pushed
        /// into m_settings stay there, as do the theme written by comboBoxTheme_SelectedItemChanged
        /// and TForm.StaticBackgroundImage.
        /// </summary>
        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Moving focus to two other controls makes any edited text box lose focus first, so its
        /// binding writes the pending value into m_settings before Save runs. Removing these calls
        /// can save the value that was there before the last edit.
        /// </summary>
        private void menuItemOK_Click(object sender, EventArgs e)
        {
            this.txtBoxReceiveTimeout.Focus();
            this.comboBoxTheme.Focus();

            // A settings password made only of '*' characters is treated as unchanged, so the
            // stored password is left alone. Any other non-empty text replaces it.
            string settingsPassword = this.txtBoxSettingsPasswd.Text;
            // For example "***" trims to empty and keeps the old password, while "a*b" trims to
            // "a*b" and is stored as typed.
            if (!String.IsNullOrEmpty(settingsPassword.Trim('*')))
                this.m_settings.Password = this.txtBoxSettingsPasswd.Text;

            // DialogResult is set before Save, so the caller sees OK even if Save throws.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            // Save runs after the password assignment, so the new settings password is part of
            // what is saved.
            this.m_settings.Save();
            Close();
        }

        private void frmSettings_Load(object sender, EventArgs e)
        {
            // The wait cursor covers binding setup and the host fetches and is reset to Default at
            // the end of Load.
            Cursor.Current = Cursors.WaitCursor;

            // The theme is rebuilt from the stored setting before any control is themed.
            // ApplyTheme and the background image below therefore use the saved theme, not the
            // instance from the field initialiser.
            this.theme = new Theme(this.m_settings.Theme);

            comboBoxTheme.DisplayMember = "Value";
            comboBoxTheme.ValueMember = "Key";
            // The Theme binding below works on the combo's Text, which shows the Value member.
            // StringToThemes can only read it back when that text is a Themes member name.
            comboBoxTheme.DataSource = EnumHelper.GetValues(typeof(Themes));

            comboBoxProtocol.DisplayMember = "Value";
            comboBoxProtocol.ValueMember = "Key";
            comboBoxProtocol.DataSource = EnumHelper.GetValues(typeof(Protocol));

            comboBoxLanguage.DisplayMember = "EnglishName";
            comboBoxLanguage.ValueMember = "LCID";
            // LCID is the value member, so SelectedValue carries an int that the LanguageId
            // binding below can match.
            comboBoxLanguage.DataSource = Settings.Cultures;

            Binding b;

            // Every data source is assigned before its binding is added, so a SelectedValue
            // binding can match an item that already exists.
            b = new Binding("Text", this.m_settings, "ReceiveTimeoutSeconds");
            // Format runs when the int is pushed into Text, Parse when the text is written back.
            // With the text "30", Parse yields 30 for ReceiveTimeoutSeconds.
            b.Format += new ConvertEventHandler(this.IntToString);
            b.Parse += new ConvertEventHandler(this.StringToInt);
            this.txtBoxReceiveTimeout.DataBindings.Add(b);

            b = new Binding("Text", this.m_settings, "ServerPort");
            b.Format += new ConvertEventHandler(this.IntToString);
            b.Parse += new ConvertEventHandler(this.StringToInt);
            this.txtBoxPort.DataBindings.Add(b);

            // This binding's Parse writes the same Theme property that
            // comboBoxTheme_SelectedItemChanged sets directly from the combo text.
            b = new Binding("Text", this.m_settings, "Theme");
            b.Format += new ConvertEventHandler(this.ThemesToString);
            b.Parse += new ConvertEventHandler(this.StringToThemes);
            this.comboBoxTheme.DataBindings.Add(b);

            b = new Binding("Text", this.m_settings, "Protocol");
            b.Format += new ConvertEventHandler(this.ProtocolToString);
            b.Parse += new ConvertEventHandler(this.StringToProtocol);
            this.comboBoxProtocol.DataBindings.Add(b);

            // The language combo binds SelectedValue to the culture LCID. The int converters turn
            // it to text for display and parse it back on write.
            b = new Binding("SelectedValue", this.m_settings, "LanguageId");
            b.Format += new ConvertEventHandler(this.IntToString);
            b.Parse += new ConvertEventHandler(this.StringToInt);
            this.comboBoxLanguage.DataBindings.Add(b);

            b = new Binding("Text", this.m_settings, "VerticalOffset");
            b.Format += new ConvertEventHandler(this.IntToString);
            b.Parse += new ConvertEventHandler(this.StringToInt);
            this.txtBoxVertOffset.DataBindings.Add(b);

            // The font list has to be the DataSource before the FontFamily binding below,
            // otherwise SelectedValue has nothing to select.
            comboBoxFont.DisplayMember = "Name";
            comboBoxFont.ValueMember = "Name";
            comboBoxFont.DataSource = Settings.InstalledFonts;

            // No Format or Parse handlers are attached to these, so values pass between control
            // and Settings with the binding's default conversion.
            this.txtBoxDeviceID.DataBindings.Add(new Binding("Text", this.m_settings, "DeviceId"));
            this.comboBoxFont.DataBindings.Add(new Binding("SelectedValue", this.m_settings, "FontFamily"));
            this.txtBoxIPAddress.DataBindings.Add(new Binding("Text", this.m_settings, "ServerIPAddress"));
            this.chkBoxControlScanner.DataBindings.Add(new Binding("Checked", this.m_settings, "ControlScanner"));
            this.txtBoxServiceName.DataBindings.Add(new Binding("Text", this.m_settings, "ServiceName"));
            this.txtBoxUserName.DataBindings.Add(new Binding("Text", this.m_settings, "CredentialsUserName"));
            this.txtBoxPassword.DataBindings.Add(new Binding("Text", this.m_settings, "CredentialsPassword"));
            this.txtBoxDomain.DataBindings.Add(new Binding("Text", this.m_settings, "CredentialsDomain"));

            // The scanner box stays bound while hidden, so its stored value reaches Save unchanged
            // and the user cannot edit it.
            this.chkBoxControlScanner.Visible = false;

            // Each control's static type picks the RoundComboBox or RoundTextBox overload.
            // chkBoxControlScanner and btnConnect are not themed.
            ApplyTheme(comboBoxApplication);
            ApplyTheme(comboBoxCompany);
            ApplyTheme(comboBoxFont);
            ApplyTheme(comboBoxLanguage);
            ApplyTheme(comboBoxProtocol);
            ApplyTheme(comboBoxTheme);
            ApplyTheme(txtBoxDeviceID);
            ApplyTheme(txtBoxDomain);
            ApplyTheme(txtBoxIPAddress);
            ApplyTheme(txtBoxPassword);
            ApplyTheme(txtBoxPort);
            ApplyTheme(txtBoxReceiveTimeout);
            ApplyTheme(txtBoxServiceName);
            ApplyTheme(txtBoxSettingsPasswd);
            ApplyTheme(txtBoxUserName);
            ApplyTheme(txtBoxVertOffset);

            // StaticBackgroundImage is static on TForm, so this one image is shared by every TForm
            // that reads it, not only this dialog.
            TForm.StaticBackgroundImage = this.theme.BackgroundImage;

            // Applications are fetched only when the company fetch returned at least one company,
            // so an unreachable host stops after the first round-trip.
            if (m_settings.ConnectionSettingsComplete && LoadCompanies())
                LoadApps();

            // ShowPages depends only on completeness, not on whether the fetch succeeded. Complete
            // settings open on General even when the host was not reached.
            ShowPages();

            Cursor.Current = Cursors.Default;
        }

        private void LoadApps()
        {
            // The previous cursor is restored rather than Default, because callers such as Connect
            // may already show the wait cursor.
            Cursor cur = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            // ApplicationList is read only after this call returns, so the combo shows whatever
            // the fetch left in it.
            this.m_settings.LoadApplicationsFromHost();
            // The data source is cleared first so that Items can be assigned. The combo stays
            // disabled while the host returns no applications.
            comboBoxApplication.DataSource = null;
            comboBoxApplication.Items = m_settings.ApplicationList.ToArray();
            comboBoxApplication.Enabled = m_settings.ApplicationList.Count > 0;
            Cursor.Current = cur;
        }

        /// <summary>
        /// Each property is set in its own try block, so a property this control rejects does not
        /// stop the remaining ones from being applied. Borders use the focused colour in both
        /// states.
        /// </summary>
        private void ApplyTheme(RoundTextBox tb)
        {
            // A null text box is skipped.
            if (null == tb)
                return;
            try { tb.BackColor = this.theme.BackColor; }
            catch { }
            try { tb.BackColorFocused = this.theme.FocusedBackColor; }
            catch { }
            try { tb.BorderColor = this.theme.FocusedBorderColor; }
            catch { }
            try { tb.BorderColorFocused = this.theme.FocusedBorderColor; }
            catch { }
            // Radius comes from the theme and replaces the value 3 set in InitializeComponent.
            try { tb.Radius = this.theme.Radius; }
            catch { }
        }

        /// <summary>
        /// The same per-property isolation as the text box overload applies here. A null control is
        /// ignored.
        /// </summary>
        private void ApplyTheme(RoundComboBox cb)
        {
            if (null == cb)
                return;
            try { cb.BackColor = this.theme.BackColor; }
            catch { }
            try { cb.BorderColor = this.theme.FocusedBorderColor; }
            catch { }
            try { cb.FocusedBorderColor = this.theme.FocusedBorderColor; }
            catch { }
            // As in the text box overload, this replaces the designer radius of 3.
            try { cb.Radius = this.theme.Radius; }
            catch { }
        }

        /// <summary>
        /// Fetches companies from the host and refills the combo. Returns true only when at least
        /// one company came back. The same result enables or disables the combo.
        /// </summary>
        bool LoadCompanies()
        {
            Cursor cur = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            m_settings.LoadCompaniesFromHost();
            // The data source is cleared first because a list-bound combo does not accept Items
            // assigned directly.
            comboBoxCompany.DataSource = null;
            comboBoxCompany.Items = m_settings.CompanyList.ToArray();
            comboBoxCompany.Enabled = m_settings.CompanyList.Count > 0;
            // The saved cursor is restored instead of Default, so Load keeps its wait cursor for
            // the LoadApps call that follows.
            Cursor.Current = cur;
            // Returning Enabled ties the result to CompanyList.Count > 0: two companies give true,
            // none give false.
            return comboBoxCompany.Enabled;
        }

        /// <summary>
        /// Pages are shown only after a successful company fetch. A failed fetch leaves the form as
        /// it was.
        /// </summary>
        private void Connect()
        {
            if (LoadCompanies())
            {
                // The wait cursor set here outlasts LoadApps, because LoadApps restores the cursor
                // it found. Default is set only after ShowPages.
                Cursor.Current = Cursors.WaitCursor;
                LoadApps();
                ShowPages();
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Every connection field handler rechecks completeness, so Connect is enabled only while
        /// m_settings holds a full set of connection values.
        /// </summary>
        private void txtBoxIPAddress_Validated(object sender, EventArgs e)
        {
            this.btnConnect.Enabled = this.m_settings.ConnectionSettingsComplete;
        }

        private void txtBoxPort_Validated(object sender, EventArgs e)
        {
            // ConnectionSettingsComplete reads m_settings, so this result reflects the value the
            // binding wrote during validation of this box.
            this.btnConnect.Enabled = this.m_settings.ConnectionSettingsComplete;
        }

        private void txtBoxServiceName_Validated(object sender, EventArgs e)
        {
            this.btnConnect.Enabled = this.m_settings.ConnectionSettingsComplete;
        }

        private void txtBoxUserName_Validated(object sender, EventArgs e)
        {
            this.btnConnect.Enabled = this.m_settings.ConnectionSettingsComplete;
        }

        private void txtBoxPassword_Validated(object sender, EventArgs e)
        {
            this.btnConnect.Enabled = this.m_settings.ConnectionSettingsComplete;
        }

        private void txtBoxDomain_Validated(object sender, EventArgs e)
        {
            this.btnConnect.Enabled = this.m_settings.ConnectionSettingsComplete;
        }

        private void comboBoxProtocol_Validated(object sender, EventArgs e)
        {
            this.btnConnect.Enabled = this.m_settings.ConnectionSettingsComplete;
        }

        /// <summary>
        /// Compares against savedSettings, which is a freshly constructed Settings. The result is true
        /// whenever any connection field differs from that instance's values.
        /// </summary>
        private bool ConnectionSettingsChanged
        {
            get
            {
                // Seven fields are compared. The strings compare ordinally with !=, so a user name
                // differing only in letter case counts as changed.
                return
                    m_settings.CredentialsUserName != savedSettings.CredentialsUserName ||
                    m_settings.CredentialsPassword != savedSettings.CredentialsPassword ||
                    m_settings.CredentialsDomain != savedSettings.CredentialsDomain ||
                    m_settings.ServerIPAddress != savedSettings.ServerIPAddress ||
                    m_settings.ServerPort != savedSettings.ServerPort ||
                    m_settings.ServiceName != savedSettings.ServiceName ||
                    m_settings.Protocol != savedSettings.Protocol;
            }
        }


        /// <summary>
        /// ShowPages runs here even when Connect failed, so the General and Device pages stay
        /// hidden until the connection settings are complete.
        /// </summary>
        private void btnConnect_Click(object sender, EventArgs e)
        {
            // After a successful fetch Connect already calls ShowPages, so on success it runs
            // twice with the same result.
            Connect();
            ShowPages();
        }

        private void txtBoxDomain_TextChanged(object sender, EventArgs e)
        {
            // Text typed here has not yet passed through the binding, so this check reads
            // m_settings as last written. The matching Validated handler checks again after the
            // write.
            this.btnConnect.Enabled = this.m_settings.ConnectionSettingsComplete;
        }

        private void txtBoxPassword_TextChanged(object sender, EventArgs e)
        {
            this.btnConnect.Enabled = this.m_settings.ConnectionSettingsComplete;
        }

        private void txtBoxUserName_TextChanged(object sender, EventArgs e)
        {
            this.btnConnect.Enabled = this.m_settings.ConnectionSettingsComplete;
        }

        private void txtBoxServiceName_TextChanged(object sender, EventArgs e)
        {
            this.btnConnect.Enabled = this.m_settings.ConnectionSettingsComplete;
        }

        private void comboBoxProtocol_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.btnConnect.Enabled = this.m_settings.ConnectionSettingsComplete;
        }

        private void txtBoxIPAddress_TextChanged(object sender, EventArgs e)
        {
            this.btnConnect.Enabled = this.m_settings.ConnectionSettingsComplete;
        }

        private void txtBoxPort_TextChanged(object sender, EventArgs e)
        {
            this.btnConnect.Enabled = this.m_settings.ConnectionSettingsComplete;
        }

        private void comboBoxApplication_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The combo text is parsed case-insensitively into Themes. The theme object and the shared
        /// background image are rebuilt, and Invalidate repaints the form with the new background.
        /// </summary>
        private void comboBoxTheme_SelectedItemChanged(object sender, EventArgs e)
        {
            // The theme goes straight into m_settings rather than waiting for the Text binding, so
            // the background changes as soon as the selection does.
            this.m_settings.Theme = (Themes)Enum.Parse(typeof(Themes), this.comboBoxTheme.Text, true);
            this.theme = new Theme(this.m_settings.Theme);

            TForm.StaticBackgroundImage = this.theme.BackgroundImage;
            Invalidate();
        }

        /// <summary>
        /// SelectedValue that is not a string gives a null company name. Applications are reloaded
        /// for the chosen company.
        /// </summary>
        private void comboBoxCompany_SelectedItemChanged(object sender, EventArgs e)
        {
            m_settings.CompanyName = comboBoxCompany.SelectedValue as string;
            // Every selection change costs one host fetch, with the wait cursor shown while it
            // runs.
            LoadApps();
        }

        /// <summary>
        /// Mouse coordinates are relative to the combo box. Adding its Bounds origin moves the
        /// point into parent coordinates, the same space as r. The rectangle is then narrowed to
        /// the arrow strip at the right edge. For example, with X=5, Width=225 and
        /// ArrowRegionWidth=20, r covers x 210 to 230.
        /// </summary>
        private void _AssistBox_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                RoundComboBox cb = sender as RoundComboBox;
                Rectangle r = cb.Bounds;
                Point pt = new Point(e.X, e.Y);
                pt.Offset(r.X, r.Y);

                r.Width = cb.ArrowRegionWidth;
                r.X += cb.Width - cb.ArrowRegionWidth;

                if (r.Contains(pt))
                {
                    // Only a left-button release inside the arrow strip fetches applications
                    // again. Releases elsewhere on the combo do nothing.
                    LoadApps();
                }
            }
        }

        /// <summary>
        /// An empty string is passed as the configuration argument to DownloadConfig. The focus
        /// moves to the tab control first, so that the box edited last writes its value (see
        /// menuItemOK_Click); the pages follow the downloaded settings, and the bindings are read
        /// again to show the downloaded values.
        /// </summary>
        private void menuItemQuickConfig_Click(object sender, EventArgs e)
        {
            this.tabControl1.Focus();
            this.m_settings.DownloadConfig("");
            ShowPages();
            // Only controls placed directly on a page now in tabControl1 are reread. ShowPages has
            // just decided which pages those are, and ReadValue pushes each Settings value back
            // into its control.
            foreach (Control page in this.tabControl1.Controls)
                foreach (Control c in page.Controls)
                    foreach (Binding b in c.DataBindings)
                        b.ReadValue();
        }


        #endregion
    }

}
