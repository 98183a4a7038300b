/*
 * Support contact form: it validates the customer's name, email and message, gathers the user's
 * chosen file and, when the checkbox is on, four diagnostic files from the application data
 * folder, and posts them as multipart form data to a support script. The XML reply's status
 * decides success. Text and file contents pass between methods through the private fields, so
 * beforeSend, addAttachments and addUserAttachment must run before the request is built.
 * Separately, supportLogOn writes a system report to the support log on a background thread, and
 * supportLogStatus switches that logging off.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using QuanoRex.Util;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace BelleNex
{
    /// <summary>
    /// Interaction logic for SupportEmail.xaml
    /// </summary>
    public partial class SupportEmail : System.Windows.Controls.UserControl
    {
        private string name = "";
        private string emailCustomer = "";
        private string message = "";
        /// <summary>
        /// Check value derived from the customer email in beforeSend and posted as the chk field.
        /// </summary>
        private string chk = "";
        /// <summary>
        /// attachment1 to attachment4 hold the contents of the four diagnostic files as strings,
        /// decoded with Encoding.Default by addAttachments; a file that is absent leaves its field
        /// unchanged.
        /// </summary>
        private string attachment1 = "";
        private string attachment2 = "";
        private string attachment3 = "";
        private string attachment4 = "";
        /// <summary>
        /// attachment5 first holds the full path picked in browse_Click; addUserAttachment then
        /// replaces that path with the file's content, so what it holds depends on whether a send
        /// has started.
        /// </summary>
        private string attachment5 = "";
        /// <summary>
        /// File name without its folder, sent as the file name of the attachment5 part.
        /// </summary>
        private string attachment5_safeName = "";
        /// <summary>
        /// Set from the checkbox on each send; when false, attachments 1 to 4 are left out of the
        /// request.
        /// </summary>
        private bool attach;

        public SupportEmail()
        {
            InitializeComponent();
            // Diagnostic files are included by default; the user must clear the box to send only
            // the form and their own file.
            checkBox1.IsChecked = true;
        }
        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            // When offline, only a message box appears, and the status text and fields stay as
            // they are.
            if (ConnectionExists().Equals(true)) //Check connection to be able to generate a key
            {
                textResult.Text = "";
                textResult.Refresh();

                //VALIDATE EMAIL INPUT
                if (isEmailValid(txtEmail.Text) && isEmailValid(txtConfirmEmail.Text))
                {
                    if (txtEmail.Text != txtConfirmEmail.Text)
                    {
                        System.Windows.MessageBox.Show("Email addresses don't match! Please try again!");
                        txtConfirmEmail.Focus();
                        txtConfirmEmail.SelectAll();
                        return;
                    }
                    name = txtEmail.Text;
                }
                else
                {

                    // Either address failing the pattern lands here, and focus goes to the first
                    // box even if only the confirm box was wrong.
                    System.Windows.MessageBox.Show("Please enter a valid email address!");
                    txtEmail.Focus();
                    txtEmail.SelectAll();
                    return;
                }
                // Only an empty box is rejected; a name of spaces alone passes, and the same holds
                // for the message below.
                if (txtName.Text == "")
                {
                    System.Windows.MessageBox.Show("Please fill in your Name");
                    txtName.Focus();
                    txtName.SelectAll();
                    return;
                }
                if (txtMessage.Text == "")
                {
                    System.Windows.MessageBox.Show("Please fill in a message");
                    txtMessage.Focus();
                    txtMessage.SelectAll();
                    return;
                }
                // beforeSend fills name, emailCustomer, message and chk from the form, so it must
                // run before the request parameters are added.
                beforeSend(); //Collect data to send with email
                if (checkBox1.IsChecked.Equals(true))//Collect support files
                {
                    // Diagnostic files are read before the user file; both write into fields that
                    // the request building below reads.
                    addAttachments();
                    addUserAttachment();
                    attach = true;
                }
                else
                {
                    // The user file is read in both branches; with no file chosen attachment5 is
                    // empty, File.Exists returns false and nothing is read.
                    addUserAttachment(); //include only the user attached
                    attach = false;
                }


                textResult.Text = "Sending message...";
                textResult.Refresh();
                // The wait cursor is set back to the arrow on every exit below, on error and on
                // success.
                this.Cursor = System.Windows.Input.Cursors.Wait;
                Thread.Sleep(500);
                // The request goes through the system default proxy, using the current user's
                // default network credentials.
                WebProxy theProxy = WebProxy.GetDefaultProxy();
                theProxy.Credentials = System.Net.CredentialCache.DefaultCredentials;

                // webserver/file.php --> Name of php file in webserver to Post data
                HttpWebRequest req = null;
                req = (HttpWebRequest)WebRequest.Create("http://northwind-devices.example/webif/SendEmail.php");
                req.Proxy = theProxy;
                // The header names PostData.boundary as the part separator, and both bodies built
                // below are written one after the other under this single header.
                req.ContentType = "multipart/form-data; boundary=" + PostData.boundary;

                req.Method = "POST";
                PostData pd = new PostData();
                PostData rawPostData = new PostData();
                // Form fields and the two text logs go out as UTF-8. The raw data, bitmap and user
                // file had their bytes turned into strings with Encoding.Default, so they are
                // turned back into bytes with that same encoding.
                Encoding encoding = Encoding.UTF8;	// extra encoding for UC strings!
                Encoding encodingRaw = Encoding.Default;
                Stream stream = null;
                // Parameters to send with post
                pd.Params.Add(new PostDataParam("chk", chk, PostDataParamType.Field));
                pd.Params.Add(new PostDataParam("name", name, PostDataParamType.Field));
                pd.Params.Add(new PostDataParam("email", emailCustomer, PostDataParamType.Field));
                pd.Params.Add(new PostDataParam("message", message, PostDataParamType.Field));

                // Attachments 3 and 4 join the UTF-8 body and attachments 1 and 2 the raw body;
                // with attach false, only the user file part is added.
                if (attach.Equals(true))
                {
                    rawPostData.Params.Add(new PostDataParam("attachment1", "raw.dat", attachment1, PostDataParamType.File));
                    rawPostData.Params.Add(new PostDataParam("attachment2", "btmp.bmp", attachment2, PostDataParamType.File));
                    pd.Params.Add(new PostDataParam("attachment3", "SupportPrisaRex.log", attachment3, PostDataParamType.File));
                    pd.Params.Add(new PostDataParam("attachment4", "PrisaRex_unexerr.txt", attachment4, PostDataParamType.File));
                }
                // The user file part is added on every send, with empty content when no file was
                // read.
                rawPostData.Params.Add(new PostDataParam("attachment5", attachment5_safeName, attachment5, PostDataParamType.File));

                byte[] buffer = encoding.GetBytes(pd.GetPostData());
                byte[] rawBuffer = encodingRaw.GetBytes(rawPostData.GetPostData());

                // The declared length must equal the bytes written, the UTF-8 body first and then
                // the raw body; for example, 1200 plus 50000 bytes gives 51200.
                req.ContentLength = buffer.Length + (long)rawBuffer.Length;
                XmlDocument xmlReply = new System.Xml.XmlDocument();
                try
                {
                    // Any failure while connecting, writing, waiting for the response or parsing
                    // it as XML lands in the catch, which reports an error and keeps the form
                    // filled for another try.
                    stream = req.GetRequestStream();
                    stream.Write(buffer, 0, buffer.Length);
                    stream.Write(rawBuffer, 0, rawBuffer.Length);
                    stream.Close();
                    HttpWebResponse webResponse = (HttpWebResponse)req.GetResponse();
                    using (Stream responseStream = webResponse.GetResponseStream())
                    using (System.IO.StreamReader readStream = new System.IO.StreamReader(responseStream, GetEncoding()))
                    {
                        // The reply is read as ISO-8859-1 via GetEncoding and must be well-formed
                        // XML, or Load throws into the catch.
                        xmlReply.Load(readStream);
                    }
                }
                catch (Exception)
                {
                    textResult.Text = "Error sending message to Quanorex Support";
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                    return;
                }

                // Success needs a root reply element with a status child; a missing or empty
                // status counts as an error.
                XmlNode receivedStatus = xmlReply.SelectSingleNode("/reply/status");
                if (receivedStatus != null && receivedStatus.InnerText != null && receivedStatus.InnerText.Length > 0)
                {
                    // The status is upper-cased before the comparison, so ok, Ok and OK all count
                    // as success.
                    if ("OK".Equals(receivedStatus.InnerText.ToUpperInvariant()))
                    {
                        textResult.Text = "Your message has been sent to C-Pen support. We will send our answer to the email address you provided.";
                        this.Cursor = System.Windows.Input.Cursors.Arrow;
                    }
                    else
                    {
                        textResult.Text = "Error sending message to Quanorex Support";
                        this.Cursor = System.Windows.Input.Cursors.Arrow;
                        return;
                    }
                }
                else
                {
                    textResult.Text = "Error sending message to Quanorex Support";
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                    return;
                }
            }

            else
            {
                System.Windows.MessageBox.Show("Please check your Internet connection!");
                return;
            }
            // Reached only after an OK status, so the form is cleared only when the message went
            // through.
            clearFields();
        }

        /// <summary>
        /// Returns the system default proxy, attaching default credentials only when that proxy has
        /// an address.
        /// </summary>
        private static WebProxy setProxy()
        {

            WebProxy theProxy = WebProxy.GetDefaultProxy();
            if (theProxy.Address != null)
            {
                theProxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
            }
            return theProxy;
        }           

        private void beforeSend()
        {
            // The fields are read from the form at send time, after validation has passed.
            name = txtName.Text;
            emailCustomer = txtEmail.Text;
            message = txtMessage.Text;
            // The check value is computed from the customer email alone; the web helper is
            // constructed with a null argument.
            QuanoRex.Util.QuanoRexWebComm comm = new QuanoRex.Util.QuanoRexWebComm(null);

            //Generat the key
            chk = comm.GenerateChkParameter(emailCustomer);        
        }

		/// <summary>
		/// Reads four fixed files from a folder under the user's application data, each with one
		/// Read call into a buffer sized to the file, and stores each as a string through
		/// Encoding.Default; missing files are skipped.
		/// </summary>
		private void addAttachments()
		{
			//File 1: RawDataFile
			if (System.IO.File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Northwind Devices\\JalriNix\\raw.dat"))
			{

				FileStream File1 = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Northwind Devices\\JalriNix\\raw.dat", FileMode.Open, FileAccess.Read);
				byte[] buffer1 = new byte[File1.Length];
				File1.Read(buffer1, 0, buffer1.Length);
				File1.Close();
				attachment1 = Encoding.Default.GetString(buffer1, 0, buffer1.Length);
			}

			//File 2: Bitmap
			if (System.IO.File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Northwind Devices\\JalriNix\\btmp.bmp"))
			{
				FileStream File2 = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Northwind Devices\\JalriNix\\btmp.bmp", FileMode.Open, FileAccess.Read);
				byte[] buffer2 = new byte[File2.Length];
				File2.Read(buffer2, 0, buffer2.Length);
				File2.Close();
				attachment2 = Encoding.Default.GetString(buffer2, 0, buffer2.Length);
			}

			//File 3: Supportlogg
			if (System.IO.File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Northwind Devices\\JalriNix\\SupportPrisaRex.log"))
			{
				FileStream File3 = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Northwind Devices\\JalriNix\\SupportPrisaRex.log", FileMode.Open, FileAccess.Read);
				byte[] buffer3 = new byte[File3.Length];
				File3.Read(buffer3, 0, buffer3.Length);
				File3.Close();
				attachment3 = Encoding.Default.GetString(buffer3, 0, buffer3.Length);
			}
			if (System.IO.File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Northwind Devices\\JalriNix\\PrisaRex_unexerr.txt"))
			{
				FileStream File4 = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Northwind Devices\\JalriNix\\PrisaRex_unexerr.txt", FileMode.Open, FileAccess.Read);
				byte[] buffer4 = new byte[File4.Length];
				File4.Read(buffer4, 0, buffer4.Length);
				File4.Close();
				attachment4 = Encoding.Default.GetString(buffer4, 0, buffer4.Length);
			}
		}

		/// <summary>
		/// Turns attachment5 from a path into the file's content when the path names an existing
		/// file; an empty or nonexistent path leaves the field untouched.
		/// </summary>
		private void addUserAttachment()
		{
			//File 5: User file
			if (System.IO.File.Exists(attachment5))
			{
				FileStream File5 = new FileStream(attachment5, FileMode.Open, FileAccess.Read);
				byte[] buffer5 = new byte[File5.Length];
				File5.Read(buffer5, 0, buffer5.Length);
				File5.Close();
				attachment5 = Encoding.Default.GetString(buffer5, 0, buffer5.Length);
			}
		}

        private bool isEmailValid(string inputEmail)
        {
            Regex re = new Regex(@"^[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,4}$", RegexOptions.IgnoreCase);
            return re.IsMatch(inputEmail);
        }

        /// <summary>
        /// ISO-8859-1 maps each byte from 0 to 255 to one character, so every reply byte decodes to
        /// exactly one character.
        /// </summary>
        private Encoding GetEncoding()
        {
            //here we do ISO 8859-1, which also handles all characters 0..255, decoding might be not required - byte stream is ANSI
            return System.Text.Encoding.GetEncoding("ISO-8859-1");
        }

        /// <summary>
        /// A successful DNS lookup of a well-known host name counts as being online; any exception,
        /// such as a failed name resolution, yields false.
        /// </summary>
        private bool ConnectionExists()
        {
            try
            {
                System.Net.Dns.GetHostEntry("www.google.com");
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Disables the same eight input controls that EmailIsEnabled enables, so the two lists
        /// must be changed together.
        /// </summary>
        public void EmailIsNotEnabled()
        {
            this.txtName.IsEnabled = false;
            this.txtEmail.IsEnabled = false;
            this.txtMessage.IsEnabled = false;
            this.checkBox1.IsEnabled = false;
            this.btnSend.IsEnabled = false;
            this.txtConfirmEmail.IsEnabled = false;
            this.txtattachment.IsEnabled = false;
            this.btnBrowse.IsEnabled = false;
        }
        public void EmailIsEnabled()
        {
            this.txtName.IsEnabled = true;
            this.txtEmail.IsEnabled = true;
            this.txtMessage.IsEnabled = true;
            this.checkBox1.IsEnabled = true;
            this.btnSend.IsEnabled = true;
            this.txtConfirmEmail.IsEnabled = true;
            this.txtattachment.IsEnabled = true;
            this.btnBrowse.IsEnabled = true;
        }

        /// <summary>
        /// Empties the inputs and the user attachment, so a later send does not include the
        /// previous file; the checkbox keeps its state.
        /// </summary>
        public void clearFields()
        {
            txtName.Text = "";
            txtEmail.Text = "";
            txtMessage.Text = "";
            txtConfirmEmail.Text = "";
            txtattachment.Text = "";
            attachment5 = "";
        }

        /// <summary>
        /// Lets the user pick a file of the listed types; only files under 2,000,000 bytes are
        /// kept, so a file of exactly 2,000,000 bytes is refused.
        /// </summary>
        private void browse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = "Files|*.jpg;*.jpeg;*.bmp;*.png;*.txt;*.doc;*.docx;*.xls;*.xlsx;*.pdf";
            openFileDialog.InitialDirectory = "C:\\";
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                FileInfo fInfo = new FileInfo(openFileDialog.FileName);
                if (fInfo.Length < 2000000)
                {
                    attachment5 = openFileDialog.FileName;
                    attachment5_safeName = openFileDialog.SafeFileName;
                    txtattachment.Text = openFileDialog.SafeFileName;
                }
                else
                {
                    System.Windows.MessageBox.Show("Filesize is limited to 2 MB. Please choose a smaller file!");
                    txtattachment.Text = "";
                    // Raises Click on btnBrowse again, so the button's handler runs once more
                    // after a refused file.
                    btnBrowse.RaiseEvent(new System.Windows.RoutedEventArgs
              (System.Windows.Controls.Primitives.ButtonBase.ClickEvent, btnBrowse));
                }
            }
        }

        /// <summary>
        /// Runs on a new thread. Host settings are applied first. Then, only if support logging is
        /// enabled, it writes a series of labels, each followed by the SupportLog call for that
        /// section, so the log shows each heading just before its data.
        /// </summary>
        public void supportLogOn()
        {
            Thread supportLogThread = new Thread(new ThreadStart(() =>
            {
                PrisaRex.PrisaRexWrapper.SetPrisaRexHostSettings();
                if (MainWindow.CurAppSettings.EnableSupportLog == true)
                {
                    QuanoRex.Util.SupportLog Sup_log = new QuanoRex.Util.SupportLog();
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog(Environment.NewLine);
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog("Supportlog on................................................................................");
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog(Environment.NewLine);
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog("Time and date: ");
                    Sup_log.getTimeAndDate();
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog(Environment.NewLine);
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog("Windows version: ");
                    Sup_log.getWindowsVersion();
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog(Environment.NewLine);
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog("Windows 64/32 bit: ");
                    Sup_log.printIs64BitWindows();
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog(Environment.NewLine);
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog("CPU info: ");
                    Sup_log.getCPUInfo();
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog(Environment.NewLine);
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog("RAM usage: ");
                    Sup_log.TotalPhysicalRam();
                    Sup_log.PrintAvailableRam();
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog(Environment.NewLine);
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog("Port info: ");
                    Sup_log.getPorts();
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog(Environment.NewLine);
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog("Pen info: ");
                    PrisaRex.PenBTStatus status = PrisaRex.PenBTStatus.PRISAREX_NO_BT;
                    // Only the returned bool decides which Bluetooth message is written.
                    if (App.TheWindow.GetPenBTStatus(out status) == true)
                        PrisaRex.PrisaRexWrapper.writeStringToSupportLog("Bluetooth connected");
                    else PrisaRex.PrisaRexWrapper.writeStringToSupportLog("Bluetooth not connected");
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog("QuanoRex model: " + App.TheWindow.GetPenModel());
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog("Quanorex serialnr: " + App.TheWindow.GetPenSerialNr());
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog("QuanoRex FW version: " + App.TheWindow.GetPenVersion());
                    // Version of the executing assembly, written after the pen details.
                    String PrisaRex_ver = System.Convert.ToString(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog("PrisaRex Version installed: " + PrisaRex_ver);
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog(Environment.NewLine);
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog("Running appications:");
                    Sup_log.RunningApplications();
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog(Environment.NewLine);
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog("Running processes:");
                    Sup_log.RunningProcesses();
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog(Environment.NewLine);
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog(".Net versions installed:");
                    Sup_log.getDotNetVersions();
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog(Environment.NewLine);
                    PrisaRex.PrisaRexWrapper.writeStringToSupportLog("Antivirus installed:");
                    Sup_log.printAntiVirus();
              }
            }));
            supportLogThread.Start();
        }

        /// <summary>
        /// Turns support logging off and pushes the changed setting with SetPrisaRexHostSettings;
        /// when logging is already off, nothing is done.
        /// </summary>
        public void supportLogStatus()
        {
            if (MainWindow.CurAppSettings.EnableSupportLog == true)
            {
                MainWindow.CurAppSettings.EnableSupportLog =false;
                PrisaRex.PrisaRexWrapper.SetPrisaRexHostSettings();
            }
        }

        /// <summary>
        /// Opens the FAQ page by appending a path to the base URL from the application settings.
        /// </summary>
        private void SupportLink_Click(object sender, RoutedEventArgs e)
        {
            BelleNex.MainWindow.OpenBrowser(BelleNex.MainWindow.CurAppSettings.QuanoRexBaseUrl + "/support/faq");
        }
    }
}
