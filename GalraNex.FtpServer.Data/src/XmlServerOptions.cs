/*
 * Holds the FTP server's settings as properties with built-in defaults and stores them in
 * ServerOptions.xml under the common application data folder. Load lays values from the file over
 * the properties, leaving any setting whose element is missing at its current value. Update writes
 * every property back, so a Load followed by an Update fills in any missing elements. The
 * overloads that take a string ignore it and forward to the parameterless versions. The
 * certificate password appears in the file only in the form EncDec.Encrypt produces and goes
 * through EncDec.Decrypt when read.
 */
using System;
using GalraNex.FTP;
using System.Xml;

namespace GalraNex.FtpServer.Data
{
    public class XmlServerOptions : IServerOptions
    {
        /// <summary>
        /// These initial values apply when no file exists or an element is absent; Port starts at
        /// 21, the standard FTP control port.
        /// </summary>
        public int SystemType { get; set; } = 0;
        public int Port { get; set;  } = 21;
        public bool LogFtpCommands { get; set; } = true;
        public bool LogToScreen { get; set; } = true;
        public bool HidePasswords { get; set; } = true;
        public int FtpTimeout { get; set; } = 30;
        public bool UsePortRanges { get; set; } = false;
        public int LowPort { get; set; } = 0;
        public int HighPort { get; set; } = 0;
        public string RouterAddress { get; set; } = "";
        public string IpHome { get; set; } = "All Available";
        public string Greeting { get; set; } = "";
        public int BufSize { get; set; } = 32;
        public bool AllowTls { get; set; } = false;
        public bool UseTls10 { get; set; } = true;
        public bool UseTls11 { get; set; } = true;
        public bool UseTls12 { get; set; } = true;
        public string CertFileName { get; set; } = "";
        public string CertFilePassword { get; set; } = "";
        public string CertSerialNumber { get; set; } = "";
        /// <summary>
        /// Set once by the constructor; Load reads this file and Update overwrites it.
        /// </summary>
        private readonly string fileName = "";

        public XmlServerOptions()
        {
            // Only the path is built; the folder must already exist for XmlWriter.Create in Update
            // to succeed.
            string absPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                                    + "\\GalraNex\\FtpServer.Net\\";
            fileName = absPath + @"\ServerOptions.xml";
        }

        /// <summary>
        /// Just calls Load
        /// </summary>
        /// <param name="param"></param>
        public void TryLoad(string param)
        {
            // The argument is not used, and exceptions from Load are not caught here, so a
            // malformed file still throws to the caller.
            Load();
        }

        /// <summary>
        /// Loads the data from an XML file
        /// </summary>
        public void Load(string param)
        {
            // The argument is not used.
            Load();
        }

        /// <summary>
        /// Properties are not reset first, so a second call keeps earlier values for elements the
        /// file no longer has. A missing file or a missing ServerOptions root leaves every property
        /// as it was.
        /// </summary>
        public void Load()
        {
            if (System.IO.File.Exists(fileName))
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver set, loading does not fetch external resources that the file
                // refers to.
                doc.XmlResolver = null;
                doc.Load(fileName);
                XmlNode node = doc.SelectSingleNode("ServerOptions");

                if (node == null) return;

                // Numeric elements go through Convert.ToInt32, which throws on non-numeric text.
                // No range check is made, so values such as LowPort and HighPort load exactly as
                // written.
                XmlNode fldNode = node.SelectSingleNode("SystemType");
                if (fldNode != null)
                    SystemType = Convert.ToInt32(fldNode.InnerText);

                fldNode = node.SelectSingleNode("Port");
                if (fldNode != null)
                    Port = Convert.ToInt32(fldNode.InnerText);

                fldNode = node.SelectSingleNode("LogFtpCommands");
                if (fldNode != null)
                    LogFtpCommands = Convert.ToBoolean(fldNode.InnerText);

                fldNode = node.SelectSingleNode("LogToScreen");
                if (fldNode != null)
                    LogToScreen = Convert.ToBoolean(fldNode.InnerText);

                fldNode = node.SelectSingleNode("HidePasswords");
                if (fldNode != null)
                    HidePasswords = Convert.ToBoolean(fldNode.InnerText);

                fldNode = node.SelectSingleNode("FtpTimeout");
                if (fldNode != null)
                    FtpTimeout = Convert.ToInt32(fldNode.InnerText);

                fldNode = node.SelectSingleNode("UsePortRanges");
                if (fldNode != null)
                    UsePortRanges = Convert.ToBoolean(fldNode.InnerText);

                fldNode = node.SelectSingleNode("LowPort");
                if (fldNode != null)
                    LowPort = Convert.ToInt32(fldNode.InnerText);

                fldNode = node.SelectSingleNode("HighPort");
                if (fldNode != null)
                    HighPort = Convert.ToInt32(fldNode.InnerText);

                fldNode = node.SelectSingleNode("RouterAddress");
                // String settings are trimmed here, so leading or trailing spaces in a saved
                // address or greeting are lost on the next read.
                if (fldNode != null)
                    RouterAddress = fldNode.InnerText.Trim();

                fldNode = node.SelectSingleNode("IpHome");
                if (fldNode != null)
                    IpHome = fldNode.InnerText.Trim();

                fldNode = node.SelectSingleNode("Greeting");
                if (fldNode != null)
                    Greeting = fldNode.InnerText.Trim();

                fldNode = node.SelectSingleNode("BufSize");
                if (fldNode != null)
                    BufSize = Convert.ToInt32(fldNode.InnerText);

                fldNode = node.SelectSingleNode("AllowTls");
                if (fldNode != null)
                    AllowTls = Convert.ToBoolean(fldNode.InnerText);


                fldNode = node.SelectSingleNode("UseTls10");
                if (fldNode != null)
                    UseTls10 = Convert.ToBoolean(fldNode.InnerText);

                fldNode = node.SelectSingleNode("UseTls11");
                if (fldNode != null)
                    UseTls11 = Convert.ToBoolean(fldNode.InnerText);

                fldNode = node.SelectSingleNode("UseTls12");
                if (fldNode != null)
                    UseTls12 = Convert.ToBoolean(fldNode.InnerText);

                fldNode = node.SelectSingleNode("CertFileName");
                if (fldNode != null)
                    CertFileName = fldNode.InnerText.Trim();

                fldNode = node.SelectSingleNode("CertFilePassword");
                // The stored text is trimmed and then decrypted. Update writes EncDec.Encrypt
                // output, so the two calls must stay matched for the password to come back
                // unchanged.
                if (fldNode != null)
                    CertFilePassword = EncDec.Decrypt(fldNode.InnerText.Trim());

                fldNode = node.SelectSingleNode("CertSerialNumber");
                if (fldNode != null)
                    CertSerialNumber = fldNode.InnerText.Trim();
            }
        }

        /// <summary>
        /// Just calls Update
        /// </summary>
        /// <param name="param"></param>
        public void Update(string param)
        {
            // The argument is not used.
            Update();
        }

        /// <summary>
        /// Writes the options to the XML file
        /// </summary>
        public void Update()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "    ";
            
            // Overwrites the file with all twenty properties inside one ServerOptions element.
            // Booleans are written as True or False and numbers in ToString form, the formats Load
            // converts back.
            using (XmlWriter writer = XmlWriter.Create(fileName, settings))
            {
                writer.WriteStartElement("ServerOptions");
                writer.WriteElementString("SystemType", this.SystemType.ToString());
                writer.WriteElementString("Port", this.Port.ToString());
                writer.WriteElementString("LogFtpCommands", this.LogFtpCommands.ToString());
                writer.WriteElementString("LogToScreen", this.LogToScreen.ToString());
                writer.WriteElementString("HidePasswords", this.HidePasswords.ToString());
                writer.WriteElementString("FtpTimeout", this.FtpTimeout.ToString());
                writer.WriteElementString("UsePortRanges", this.UsePortRanges.ToString());
                writer.WriteElementString("LowPort", this.LowPort.ToString());
                writer.WriteElementString("HighPort", this.HighPort.ToString());
                writer.WriteElementString("RouterAddress", this.RouterAddress);
                writer.WriteElementString("IpHome", this.IpHome);
                writer.WriteElementString("Greeting", this.Greeting);
                writer.WriteElementString("BufSize", this.BufSize.ToString());
                writer.WriteElementString("AllowTls", this.AllowTls.ToString());
                writer.WriteElementString("UseTls10", this.UseTls10.ToString());
                writer.WriteElementString("UseTls11", this.UseTls11.ToString());
                writer.WriteElementString("UseTls12", this.UseTls12.ToString());
                writer.WriteElementString("CertFileName", this.CertFileName);
                writer.WriteElementString("CertFilePassword", EncDec.Encrypt(this.CertFilePassword));
                writer.WriteElementString("CertSerialNumber", this.CertSerialNumber);
                writer.WriteEndElement();
            }
        }
    }
}
