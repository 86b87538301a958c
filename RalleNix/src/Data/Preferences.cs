/*
 * Holds user preferences as static fields and persists them through the ISerializable pair, where
 * each Serialize writes fields in the same order its Deserialize reads them back. AutoUpdateCustom
 * keeps a weekday mask and a time of day for scheduled updates. HomeSettings records which home
 * panels to show and where they go. It saves them through CacheFileTool under the "home"
 * preferences file, using a lazily created instance. It also edits the shell's home scheme XML, or
 * the Today item registry value, to add or remove its plugin entries. AccountSettings holds
 * account, payment and shipping strings, with small checks on whether enough of them are filled
 * in.
 */
using System;
using System.IO;

using RalleNix.Interfaces;
using RalleNix.Data;
using RalleNix.Miscellaneous;

using Microsoft.Win32;

using Logging = RalleNix.util.logging;


namespace RalleNix.Data
{
  #region class AutoUpdateCustom
  ///////////////////////////////////////////////////////////////////////////
  /// 
  /// Implements user-defined rules for auto updating ones channels.

  public class AutoUpdateCustom: ISerializable
  {
    /// <summary>
    /// Index 0 is Sunday, so index 6 is Saturday; the fixed length of 7 also bounds how many days
    /// Deserialize can accept.
    /// </summary>
    public bool[] DayOfWeek = new bool[7];       // Gather update on weekday 'N' (0 == sunday)
    public System.TimeSpan StartTime = new System.TimeSpan();  // Gather update at specified time of day

    /// <summary>
    /// Clears every weekday, so a new rule starts with no day selected.
    /// </summary>
    public AutoUpdateCustom()
    {
      for (int i = 0; i < DayOfWeek.Length; ++i)
        DayOfWeek[i] = false;
    }

    /// <summary>
    /// Writes the time as text, then the day count, then one bool per day; Deserialize must read in
    /// this same order.
    /// </summary>
    public bool Serialize(BinaryWriter writer)
    {
      writer.Write(StartTime.ToString());
      writer.Write(DayOfWeek.Length);
      foreach (bool b in DayOfWeek)
        writer.Write(b);
      return true;
    }

    public bool Deserialize(BinaryReader reader, string version)
    {
      try
      {
        // Parses the text that Serialize wrote with TimeSpan.ToString; a malformed string throws
        // and lands in the catch.
        StartTime = TimeSpan.Parse(reader.ReadString());
        int n = reader.ReadInt32();
        // A stored count above 7 throws IndexOutOfRangeException on the eighth day, which the
        // catch turns into a false result; StartTime and the days already read stay set.
        for (int i = 0; i < n; ++i)
          DayOfWeek[i] = reader.ReadBoolean();
      }
      catch
      {
        Logging.Logger.global.warning( "AutoUpdateCustom.Deserialize exception");
        return false;
      }
      return true;
    }
  }
  #endregion class AutoUpdateCustom


  #region HomeSettings
  /// <summary>
  /// A single instance exists so CacheFileTool has an ISerializable object to load into and save
  /// from; every setting itself is a static field.
  /// </summary>
  public class HomeSettings: ISerializable
  {
    public static bool   ShowNews = true;
    public static bool   ShowStocks = true;
    public static bool   ShowWeather = true;
    public static string WeatherLocation = String.Empty;
    /// <summary>
    /// File-time value taken by CheckChannelStatus from the MONEY channel's purchase or trial
    /// expiry; 0 when neither is set.
    /// </summary>
    public static long   StocksExpiration = 0;

    /// <summary>
    /// Upper bound for Priority; AddExpressPlugins divides by 20, so 19 keeps the computed index
    /// below the plugin count.
    /// </summary>
    public const int MaxPriority = 19;
    protected static int _Priority = 5;
    public static int Priority
    {
      get { return _Priority; }
      // Clamps instead of rejecting: -3 becomes 0 and 25 becomes 19, so an out-of-range stored
      // value is corrected on Deserialize.
      set
      {
        if (value < 0)
        {
          _Priority = 0;
        }
        else if (value > MaxPriority)
        {
          _Priority = MaxPriority;
        }
        else
        {
          _Priority = value;
        }
      }
    }


    /// <summary>
    /// Protected so callers go through Instance.
    /// </summary>
    protected HomeSettings() {}

    protected static HomeSettings _Instance = null;
    /// <summary>
    /// Created on first access, with no locking.
    /// </summary>
    public static HomeSettings Instance
    {
      get
      {
        if (_Instance == null)
          _Instance = new HomeSettings();
        return _Instance;
      }
    }

    /// <summary>
    /// Reads the "home" preferences file into the static fields through the singleton; the result
    /// comes straight from CacheFileTool.Load.
    /// </summary>
    public static bool LoadFromCache()
    {
      Logging.Logger.global.info("HomeSettings.LoadFromCache()");
      CacheFileTool cft;
      cft = new CacheFileTool(CacheFileTool.CalcPreferencesFileName("home"));
      return cft.Load(HomeSettings.Instance);
    }

    /// <summary>
    /// Writes the static fields to the same file LoadFromCache reads.
    /// </summary>
    public static bool SaveToCache()
    {
      Logging.Logger.global.info("HomeSettings.SaveToCache()");
      CacheFileTool cft;
      cft = new CacheFileTool(CacheFileTool.CalcPreferencesFileName("home"));
      return cft.Save(HomeSettings.Instance);
    }

    /// <summary>
    /// Mirrors the MONEY channel's expiry into StocksExpiration and saves only when the value
    /// changed and a home preferences file already exists, so no file is created here.
    /// </summary>
    public static void CheckChannelStatus()
    {
      ChannelItem c = ChannelManagement.Instance.GetChannel("MONEY");
      if (c != null)
      {
        long LastCheckDate = 0;
        // Purchase expiry wins over trial expiry; both are read as DateTime ticks and converted to
        // a file time, so the stored value uses a different unit than the channel's.
        if (c.PurchaseExpiration > 0)
        {
          System.DateTime dt = new System.DateTime(c.PurchaseExpiration);
          LastCheckDate = dt.ToFileTime();
        }
        else if (c.TrialExpiration > 0)
        {
          System.DateTime dt = new System.DateTime(c.TrialExpiration);
          LastCheckDate = dt.ToFileTime();
        }

        if (LastCheckDate != HomeSettings.StocksExpiration)
        {
          HomeSettings.StocksExpiration = LastCheckDate;
          if (File.Exists(CacheFileTool.CalcPreferencesFileName("home")))
            HomeSettings.SaveToCache();
        }
      }
    }

    /// <summary>
    /// Turns off any shown panel whose feature is no longer enabled and saves once if anything
    /// changed; it never turns a panel back on.
    /// </summary>
    public static void ProcessChanges()
    {
      bool bReload = false;

      if (ShowNews && !HomeSettings.IsNewsEnabled())
      {
        HomeSettings.ShowNews = false;
        bReload = true;
      }

      if (ShowStocks && !HomeSettings.IsStocksEnabled())
      {
        HomeSettings.ShowStocks = false;
        bReload = true;
      }

      if (ShowWeather && !HomeSettings.IsWeatherEnabled())
      {
        HomeSettings.ShowWeather = false;
        bReload = true;
      }

      if (bReload)
        HomeSettings.SaveToCache();
    }

    /// <summary>
    /// News needs both its top news category enabled and a NEWS plugin registered with Update set;
    /// stocks and weather need only their plugin.
    /// </summary>
    public static bool IsNewsEnabled()
    {
      if (!RalleNix.Data.NewsSettings.Instance.IsCategoryEnabled(NewsSettings.Instance.TopNewsCategoryID))
        return false;

      RegisteredPlugin rp = ExpressSettings.Instance.GetPlugin("NEWS");
      if (rp == null || !rp.Update)
        return false;

      return true;
    }

    public static bool IsStocksEnabled()
    {
      RegisteredPlugin rp = ExpressSettings.Instance.GetPlugin("STOCKS");
      if (rp == null || !rp.Update)
        return false;

      return true;
    }

    public static bool IsWeatherEnabled()
    {
      RegisteredPlugin rp = ExpressSettings.Instance.GetPlugin("WEATHER");
      if (rp == null || !rp.Update)
        return false;

      return true;
    }


    /// <summary>
    /// Replaces every title element with a new one carrying a lang attribute. The new title goes
    /// after the first version element, else after the first contacturl, else after the first
    /// author, else as the first child.
    /// </summary>
    private static void ChangeSchemeName(System.Xml.XmlDocument doc)
    {
      System.Xml.XmlElement elem = doc.DocumentElement;

      System.Xml.XmlNodeList nodes = elem.GetElementsByTagName("title");
      for (int i = nodes.Count-1; i >= 0; --i)
        elem.RemoveChild(nodes[i]);

      System.Xml.XmlNode n = doc.CreateElement("title");
      n.InnerText = "Pocket Express";
      System.Xml.XmlAttribute a = doc.CreateAttribute("lang");
      a.Value = "0x0409";
      n.Attributes.Append(a);

      nodes = elem.GetElementsByTagName("version");
      if (nodes == null || nodes.Count == 0)
        nodes = elem.GetElementsByTagName("contacturl");
      if (nodes == null || nodes.Count == 0)
        nodes = elem.GetElementsByTagName("author");
      if (nodes == null || nodes.Count == 0)
        elem.PrependChild(n);
      else
        elem.InsertAfter(n, nodes.Item(0));
    }


    /// <summary>
    /// Deletes plugin elements whose clsid matches one of the three identifiers AddExpressPlugins
    /// inserts; it walks backwards because the node list is live and shrinks as nodes are removed.
    /// </summary>
    private static void RemoveExpressPlugins(System.Xml.XmlDocument doc)
    {
      System.Xml.XmlElement elem = doc.DocumentElement;

      System.Xml.XmlNodeList nodes = elem.GetElementsByTagName("plugin");
      for (int i = nodes.Count-1; i >= 0; --i)
      {
        System.Xml.XmlNode n = nodes[i];
        System.Xml.XmlAttribute a = n.Attributes["clsid"];
        string id = null;
        if (a != null)
          id = a.Value;
        if (id != null)
          if ((id.CompareTo("{8783A169-A7C9-426d-8EC6-F189A2026714}") == 0) ||
              (id.CompareTo("{12FD7EDF-E232-4bd2-A036-72D525B11522}") == 0) ||
              (id.CompareTo("{B3332592-A7F3-41cc-991C-753AF8247882}") == 0))
            elem.RemoveChild(n);
      }
    }

    /// <summary>
    /// Builds one plugin element with clsid, name and a fixed height of 25, plus a
    /// background/format child that sets the background color for the selected state.
    /// </summary>
    private static System.Xml.XmlElement CreatePluginElement(System.Xml.XmlDocument doc,
                                                             string strCLSID,
                                                             string strName)
    {
      System.Xml.XmlElement e = doc.CreateElement("plugin");

      System.Xml.XmlAttribute a = doc.CreateAttribute("clsid");
      a.Value = strCLSID;
      e.Attributes.Append(a);

      a = doc.CreateAttribute("name");
      a.Value = strName;
      e.Attributes.Append(a);

      a = doc.CreateAttribute("height");
      a.Value = "25";
      e.Attributes.Append(a);

      // write out the background

      System.Xml.XmlElement b = doc.CreateElement("background");
      e.AppendChild(b);

      System.Xml.XmlElement f = doc.CreateElement("format");
      b.AppendChild(f);

      a = doc.CreateAttribute("state");
      a.Value = "selected";
      f.Attributes.Append(a);

      a = doc.CreateAttribute("bgcolor");
      a.Value = "COLOR_HOMEHIGHLIGHT";
      f.Attributes.Append(a);

      return e;
    }

    /// <summary>
    /// Inserts the enabled panels as one consecutive run after a plugin chosen by Priority: with
    /// Priority 5 and 8 plugins, 5*8/20 = 2, so the run follows the third plugin.
    /// </summary>
    private static void AddExpressPlugins(System.Xml.XmlDocument doc)
    {
      System.Xml.XmlElement elem = doc.DocumentElement;

      System.Xml.XmlNodeList nodes = elem.GetElementsByTagName("plugin");
      int cnt = ((Priority * nodes.Count) / 20);
      // The indexer gives null when the list is empty, and the run then goes after the document
      // element's first child.
      System.Xml.XmlNode node = nodes[cnt];

      if (node == null)
        node = elem.FirstChild;

      if (ShowNews)
      {
        System.Xml.XmlElement e = CreatePluginElement(doc, "{8783A169-A7C9-426d-8EC6-F189A2026714}", "Express News");
        if (e != null)
        {
          elem.InsertAfter(e, node);
          // Advancing node keeps news, stocks and weather in that order within the run.
          node = e;
        }
      }

      if (ShowStocks)
      {
        System.Xml.XmlElement e = CreatePluginElement(doc, "{12FD7EDF-E232-4bd2-A036-72D525B11522}", "Express Stocks");
        if (e != null)
        {
          elem.InsertAfter(e, node);
          node = e;
        }
      }

      if (ShowWeather)
      {
        System.Xml.XmlElement e = CreatePluginElement(doc, "{B3332592-A7F3-41cc-991C-753AF8247882}", "Express Weather");
        if (e != null)
        {
          elem.InsertAfter(e, node);
          node = e;
        }
      }
    }



    /// <summary>
    /// Rewrites the current home scheme into a sibling file with the panels removed and, when
    /// enabling, added back. It then points the registry at the new file, deletes the old file if
    /// it was a generated one, and posts a message so the shell reloads.
    /// </summary>
    static public void EnableHomeScreen(bool bEnable)
    {
      System.Xml.XmlDocument doc;
      FileInfo fi;
      RegistryKey hKey;
      string strOldScheme;

      try
      {
        hKey = Registry.CurrentUser.OpenSubKey(@"ControlPanel\Home", true);
        if (hKey == null)
          return;

        strOldScheme = (string)hKey.GetValue("Scheme");
        if (strOldScheme == null)
          return;
      }
      catch
      {
        Logging.Logger.global.warning( "HomeSettings.EnableHomeScreen exception");
        return;
      }

      // Disabling does nothing when the current scheme is not one of the generated files.
      if (!bEnable && strOldScheme.IndexOf("express", StringComparison.OrdinalIgnoreCase) == -1)
        return;

      // figure out the name of the new scheme
      string strNewScheme;
      // Alternates between two file names, so the output never overwrites the file being read.
      // express.home.xml becomes express2.home.xml and back, and any other scheme gets
      // express.home.xml in its own folder.
      if (strOldScheme.IndexOf("express.home.xml", StringComparison.OrdinalIgnoreCase) != -1)
        strNewScheme = strOldScheme.Replace("express.home.xml", "express2.home.xml");
      else if (strOldScheme.IndexOf("express2.home.xml", StringComparison.OrdinalIgnoreCase) != -1)
        strNewScheme = strOldScheme.Replace("express2.home.xml", "express.home.xml");
      else
        strNewScheme = strOldScheme.Substring(0, strOldScheme.LastIndexOf('\\')+1) + "express.home.xml";

      // make any existing new scheme file writable
      if (File.Exists(strNewScheme))
      {
        // Resets the attributes so the Save below can overwrite a leftover read-only file.
        fi = new FileInfo(strNewScheme);
        fi.Attributes = FileAttributes.Normal;
      }

      // write out the new XML for it
      if (File.Exists(strOldScheme))
      {
        doc = new System.Xml.XmlDocument();
        doc.Load(strOldScheme);

        // Only a scheme that is not already generated gets a new title; a generated one keeps the
        // title it already has.
        if (strOldScheme.IndexOf("express", StringComparison.OrdinalIgnoreCase) == -1)
           ChangeSchemeName(doc);
        // Removing first keeps repeated enables from stacking duplicate panel entries.
        RemoveExpressPlugins(doc);
        if (bEnable)
          AddExpressPlugins(doc);

        doc.Save(strNewScheme);
      }

      // Runs even when the old scheme file was missing, in which case the registry points at a
      // file that was not written.
      hKey.SetValue("Scheme", strNewScheme);

      // see if we need to delete the current scheme file
      if (strOldScheme.IndexOf("express", StringComparison.OrdinalIgnoreCase) != -1)
      {
        // Deleted only after the registry has switched to the new file.
        fi = new FileInfo(strOldScheme);
        fi.Attributes = FileAttributes.Normal;
        fi.Delete();
      }

      // Tell home screen to reload the scheme
      Microsoft.WindowsCE.Forms.Message msg =
      Microsoft.WindowsCE.Forms.Message.Create((IntPtr)0xFFFF,
                                               26, 
                                               (IntPtr)0xF2,
                                               IntPtr.Zero);

      Microsoft.WindowsCE.Forms.MessageWindow.PostMessage(ref msg);

      return;
    }

    /// <summary>
    /// Sets the Today item's Enabled DWORD to 1 or 0 and posts the reload message only when the
    /// value actually changes.
    /// </summary>
    public static void EnableTodayScreen(bool bEnable)
    {
      try
      {
        RegistryKey hKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Today\Items\Pocket Express", true);
        if (hKey == null)
          return;

        // A missing or non-integer value makes the cast throw, which the catch logs and ignores.
        int nEnabled = (int)hKey.GetValue("Enabled");
        if (nEnabled != (bEnable?1:0))
        {
          hKey.SetValue("Enabled", bEnable?1:0, RegistryValueKind.DWord);

          // Tell today screen to reload the regkeys
          Microsoft.WindowsCE.Forms.Message msg =
            Microsoft.WindowsCE.Forms.Message.Create((IntPtr)0xFFFF,
                                                     26, 
                                                     (IntPtr)0xF2,
                                                     IntPtr.Zero);

          Microsoft.WindowsCE.Forms.MessageWindow.PostMessage(ref msg);
        }

        return;
      }
      catch
      {
        Logging.Logger.global.warning( "HomeSettings.EnableTodayScreen exception");
      }
      return;
    }

    /// <summary>
    /// Pocket PC devices use the Today screen registry switch; others get the home scheme rewrite.
    /// </summary>
    public static void EnableShellScreen(bool bEnable)
    {
      if (Configuration.IsPocketPC)
      {
        HomeSettings.EnableTodayScreen(bEnable);
      }
      else
      {
        HomeSettings.EnableHomeScreen(bEnable);
      }
    }


    #region ISerializable members
    /// <summary>
    /// The field order here is the file format; Deserialize reads the same six values in the same
    /// order.
    /// </summary>
    public bool Serialize(BinaryWriter writer)
    {
      writer.Write(HomeSettings.ShowNews);
      writer.Write(HomeSettings.ShowStocks);
      writer.Write(HomeSettings.ShowWeather);
      writer.Write(HomeSettings.WeatherLocation);
      writer.Write(HomeSettings.Priority);
      writer.Write(HomeSettings.StocksExpiration);
      return true;
    }

    public bool Deserialize(BinaryReader reader, string version)
    {
      bool bStatus = true;

      try
      {
        HomeSettings.ShowNews = reader.ReadBoolean();
        HomeSettings.ShowStocks = reader.ReadBoolean();
        HomeSettings.ShowWeather = reader.ReadBoolean();
        HomeSettings.WeatherLocation = reader.ReadString();
        // Goes through the clamping setter, so an out-of-range stored priority is pulled into
        // 0..19.
        HomeSettings.Priority = reader.ReadInt32();
        HomeSettings.StocksExpiration = reader.ReadInt64();
      }
      catch
      {
        // A failure partway leaves the fields read before it already overwritten.
        Logging.Logger.global.warning("HomeSettings.Deserialize exception");
        bStatus = false;
      }
      return bStatus;
    }
    #endregion ISerializable members
  }
  #endregion HomeSettings


  /// <summary>
  /// Plain static store; nothing in this class persists it.
  /// </summary>
  public class AccountSettings
  {
    public static System.DateTime LastRead = System.DateTime.MinValue;
    public static string Email = String.Empty;
    public static string FirstName = String.Empty;
    public static string LastName = String.Empty;
    public static string Password = String.Empty;
    public static string Zip = String.Empty;
    public static string Vref = String.Empty;
    public static string Type = String.Empty;
    public static string _Last4 = String.Empty;
    /// <summary>
    /// Prefers the tail of the stored card number when it is longer than four characters, e.g.
    /// "1234567890123456" gives "3456". A number of four or fewer characters falls back to the
    /// value set directly.
    /// </summary>
    public static string Last4
    {
      get 
      {
        if (CCNumber.Length > 4)
          return CCNumber.Substring(CCNumber.Length - 4);
        return _Last4;
      }
      set
      {
        _Last4 = value;
      }
    }

    public static string MM = String.Empty;
    public static string YY = String.Empty;

    public static string CCNumber = String.Empty;
    public static string CCSecurityCode = String.Empty;

    public static string ShipAddress1 = String.Empty;
    public static string ShipAddress2 = String.Empty;
    public static string ShipCity = String.Empty;
    public static string ShipState = String.Empty;
    public static string ShipZip = String.Empty;
    public static string ShipPhone = String.Empty;

    public static bool HaveEmailInfo()
    {
      return (Email.Length > 0);
    }

    /// <summary>
    /// Needs at least one address line plus city, state and ZIP; phone is not checked.
    /// </summary>
    public static bool HaveShippingInfo()
    {
      if (ShipAddress1.Length > 0 || ShipAddress2.Length > 0)
        if (ShipCity.Length > 0 && ShipState.Length > 0 && ShipZip.Length > 0)
          return true;
      return false;
    }
  }
}
