/*
 * Keeps server-wide settings (connection string, paths, license, SQL instance, start time, storage
 * flags) in one XML file under the common application data folder. The constructor reads that file
 * into private fields, and every property setter rewrites the whole file through Save, so each
 * assignment is persisted at once. The ConnectionString getter can also derive a SQL Server string
 * from the instance name and persist it. ImportRegistrySettings copies values from
 * RegistryServerSettings into this file and then wipes the registry copy.
 */
using System;
using System.IO;
using System.Xml;
using GalraNex.FTP;

namespace GalraNex.FtpServer.Data
{
  public class XmlServerSettings : IServerSettings
  {
    /// <summary>
    /// Fixed path that Save writes, Load reads and Wipe deletes.
    /// </summary>
    private readonly string fileName = string.Concat(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "\\GalraNex\\FtpServer.Net\\Settings.xml");

    private string connectionString = "";
    private string programPath = "";
    private string logPath = "";
    private string license = "";
    private string sqlInstance = "";
    /// <summary>
    /// MaxValue marks "not set": Save leaves out the Started element while it holds this value.
    /// </summary>
    private DateTime started = DateTime.MaxValue;
    private bool sqLite = false;
    private bool usePipes = true;

    /// <summary>
    /// If the file is missing, every field keeps the default shown above.
    /// </summary>
    public XmlServerSettings()
    {
      Load();
    }

    public string ConnectionString
    {
      get
      {
        // An empty string is built from sqlInstance, e.g. "MSSQLSERVER" (any case) gives Data
        // Source=localhost, "HOST$SQLEXPRESS" gives .\SQLEXPRESS, and a name with no '$' after its
        // first character leaves Data Source empty; the result is cached and saved, so this getter
        // can write the file.
        if (connectionString == "")
        {
          // These names mean no SQL Server; nothing is cached, so later calls check again.
          if (sqlInstance == "XML" || sqlInstance == "SLT" || sqlInstance == "")
            return "";

          const string csFormat =
            "Data Source={0};Initial Catalog=FtpServerData;Integrated Security=True;User Instance=False";

          var source = "";
          if (string.Compare(sqlInstance, "MSSQLSERVER", true) == 0)
            source = "localhost";
          else
          {
            var pos = sqlInstance.IndexOf('$');
            if (pos > 0)
              source = @".\" + sqlInstance.Substring(pos + 1);
          }
          connectionString = string.Format(csFormat, source);
          Save();
          return connectionString;
        }
        // A non-empty string for SQLite, or one already naming FtpServerData in any case, is
        // returned untouched.
        if (SqLite) return connectionString;
        if (connectionString.ToLower().Contains("ftpserverdata")) return connectionString;

        // The builder throws on a malformed string; one without Initial Catalog gets FtpServerData
        // added and is saved.
        var csb = new System.Data.SqlClient.SqlConnectionStringBuilder(connectionString);
        if (string.IsNullOrEmpty(csb.InitialCatalog))
        {
          csb.InitialCatalog = "FtpServerData";
          connectionString = csb.ToString();
          Save();
        }
        return connectionString;
      }
      set
      {
        connectionString = value;
        Save();
      }
    }

    public string ProgramPath
    {
      get { return programPath; }
      set
      {
        programPath = value;
        Save();
      }
    }

    public string LogPath
    {
      get
      {
        var dp = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                 "\\GalraNex\\FtpServer.Net\\";
        // The default is cached but not saved here; it reaches the file at the next Save.
        if (logPath == "")
          logPath = dp + "_logs\\";
        return logPath;
      }
      set
      {
        logPath = value;
        Save();
      }
    }

    public string License
    {
      get { return license; }
      set
      {
        license = value;
        Save();
      }
    }

    public string SqlInstance
    {
      get { return sqlInstance; }
      set
      {
        sqlInstance = value;
        Save();
      }
    }

    public DateTime Started
    {
      get { return started; }
      set
      {
        started = value;
        Save();
      }
    }

    public DateTime Expires
    {
      get
      {
        // Without a license the expiry is MinValue.
        if (license != "")
        {
          return Security.GetExpires(license);
        }
        return DateTime.MinValue;
      }
    }

    public bool SqLite
    {
      get { return sqLite; }
      set
      {
        sqLite = value;
        Save();
      }
    }

    public bool UsePipes
    {
      get { return usePipes; }
      set
      {
        usePipes = value;
        Save();
      }
    }

    /// <summary>
    /// Rewrites the whole file: text values only when non-empty, and SqLite and UsePipes always, as
    /// "True" or "False".
    /// </summary>
    private void Save()
    {
      var xws = new XmlWriterSettings();
      xws.Indent = true;
      xws.IndentChars = "    ";

      using (var writer = XmlWriter.Create(fileName, xws))
      {
        writer.WriteStartElement("ServerSettings");
        writer.WriteAttributeString("version", "1.0");

        if (connectionString != "")
          writer.WriteElementString("ConnectionString", connectionString);

        if (programPath != "")
          writer.WriteElementString("ProgramPath", programPath);

        if (logPath != "")
          writer.WriteElementString("LogPath", logPath);

        if (license != "")
          writer.WriteElementString("License", license);

        if (sqlInstance != "")
          writer.WriteElementString("SqlInstance", sqlInstance);

        if (started != DateTime.MaxValue)
          writer.WriteElementString("Started", started.ToString(new System.Globalization.CultureInfo("en-US")));

        writer.WriteElementString("SqLite", sqLite.ToString());
        writer.WriteElementString("UsePipes", usePipes.ToString());

        writer.WriteEndElement();
      }
    }

    private void Load()
    {
      if (!File.Exists(fileName)) return;

      var xd = new XmlDocument();
      // A null resolver stops the document from fetching external resources while loading.
      xd.XmlResolver = null;
      xd.Load(fileName);

      var xmlNode = xd.SelectSingleNode("ServerSettings");
      // A file without a ServerSettings root leaves all defaults in place.
      if (xmlNode == null) return;


      var xn = xmlNode.SelectSingleNode("ConnectionString");
      if (xn != null) connectionString = xn.InnerText;

      xn = xmlNode.SelectSingleNode("ProgramPath");
      if (xn != null) programPath = xn.InnerText;

      xn = xmlNode.SelectSingleNode("LogPath");
      if (xn != null) logPath = xn.InnerText;

      xn = xmlNode.SelectSingleNode("License");
      if (xn != null) license = xn.InnerText;

      xn = xmlNode.SelectSingleNode("SqlInstance");
      if (xn != null) sqlInstance = xn.InnerText;

      xn = xmlNode.SelectSingleNode("Started");
      if (xn != null)
      {
        try
        {
          started = Convert.ToDateTime(xn.InnerText, new System.Globalization.CultureInfo("en-US"));
        }
        catch (FormatException)
        {
          // An unreadable date becomes the current time, in memory only until the next Save.
          started = DateTime.Now;
        }
      }

      xn = xmlNode.SelectSingleNode("SqLite");
      // Text other than true or false (any case) makes Convert.ToBoolean throw a FormatException,
      // which is not caught here.
      if (xn != null) sqLite = Convert.ToBoolean(xn.InnerText);

      xn = xmlNode.SelectSingleNode("UsePipes");
      if (xn != null)
      {
        usePipes = Convert.ToBoolean(xn.InnerText);
      }
    }

    /// <summary>
    /// Deletes the file and ignores any error; the values in memory stay as they were.
    /// </summary>
    public void Wipe()
    {
      try
      {
        if (File.Exists(fileName))
          File.Delete(fileName);
      }
      catch
      {
      }
    }

    public static void ImportRegistrySettings()
    {
      if (!RegistryServerSettings.DataExists()) return;

      // Building the object loads any existing XML first, so only non-empty registry values
      // replace it.
      var x = new XmlServerSettings();
      var r = new RegistryServerSettings();

      // Assigning fields directly avoids one Save per value; the single Save below writes them
      // all.
      if (r.ConnectionString != "")
        x.connectionString = r.ConnectionString;

      if (r.ProgramPath != "")
        x.programPath = r.ProgramPath;

      if (r.License != "")
        x.license = r.License;

      if (r.SqlInstance != "")
        x.sqlInstance = r.SqlInstance;

      // Started and SqLite go through their setters, so each also saves the file.
      if (r.Started != DateTime.MaxValue)
        x.Started = r.Started;

      x.SqLite = r.SqLite;
      x.Save();

      // The registry copy is removed only after the XML file has been written; LogPath and
      // UsePipes keep their XML values.
      r.Wipe();
    }
  }
}
