/*
 * Wraps one plugin's XML description and exposes its attributes as lazily cached properties. When
 * the app language is not English, descriptions come from a matching Locale child instead. Images
 * load from an embedded resource in a named assembly or, without one, from a file in an Images
 * folder. Reset drops the cached values, so the next read goes back to the XML.
 */
using System;

using Logging = RalleNix.util.logging;

namespace RalleNix.Data
{
  #region class RegisteredPlugin
  /// <summary>
  /// A cached string left empty is looked up again on every access, so an attribute absent from the
  /// XML is reread each time.
  /// </summary>
  public class RegisteredPlugin
  {
    private System.Xml.XmlNode ComponentXml;
    private System.Xml.XmlNode LocaleXml;
    private System.Reflection.Assembly ComponentAssembly;

    protected System.Drawing.Image _SmallImage;
    protected System.Drawing.Image _LargeImage;

    private string activeLocale = String.Empty;
    protected string _Alias = String.Empty;
    protected string _Shortdesc = String.Empty;
    protected string _Cache = String.Empty;
    protected string _FormType = String.Empty;
    protected string _Longdesc1 = String.Empty;
    protected string _Longdesc2 = String.Empty;

    public bool Update = true;

    /// <summary>
    /// Reading Alias here fills _Alias at construction, and Reset never clears it.
    /// </summary>
    public RegisteredPlugin(System.Xml.XmlNode node)
    {
      ComponentXml = node;
      Logging.Logger.global.log(Logging.Level.INFO,
                                "RegisteredPlugin ctor({0})",
                                this.Alias);
    }

    /// <summary>
    /// Caches only the last matched locale. Asking again for the same language returns LocaleXml
    /// without a search. A different language triggers a new scan and, if nothing matches, returns
    /// null and leaves the cache unchanged.
    /// </summary>
    private System.Xml.XmlNode GetLocale(string lang)
    {
      if (activeLocale.Equals(lang))
        return LocaleXml;

      if (ComponentXml != null)
      {
        System.Xml.XmlElement e = (System.Xml.XmlElement)ComponentXml["Locales"];
        if (e != null)
        {
          System.Xml.XmlNodeList nodes = e.GetElementsByTagName("Locale");
          if (nodes != null)
            for (int i = 0; i < nodes.Count; ++i)
            {
              System.Xml.XmlNode n = nodes[i];
              if (attribute(n, "lang").Equals(lang))
              {
                activeLocale = lang;
                LocaleXml = n;
                return n;
              }
            }
        }
      }
      return null;
    }

    private string attribute(System.Xml.XmlNode node, string name)
    {
      if (node != null)
      {
        System.Xml.XmlAttribute a = node.Attributes[name];
        if (a != null)
          return a.Value;
      }
      return String.Empty;
    }

    /// <summary>
    /// The three assembly metadata names give empty, and AssemblyFullName comes from the assembly
    /// named by FormType. Any other name reads that attribute from the component node.
    /// </summary>
    private string attribute(string name)
    {
      switch (name)
      {
        case "AssemblyCompany":
        case "AssemblyDescription":
        case "AssemblyProduct":
          return String.Empty;
        case "AssemblyFullName":
          if (ComponentAssembly == null)
          {
            char[] sep = { '.' };
            // "Foo.Bar.Form" loads assembly "Foo"; a failed load is swallowed and retried on the
            // next call, because ComponentAssembly stays null.
            string[] substr = FormType.Split(sep);
            try {
              ComponentAssembly = System.Reflection.Assembly.Load(substr[0]);
            } catch {
            }
          }
          if (ComponentAssembly != null)
            return ComponentAssembly.FullName;
          return String.Empty;
      }

      if (ComponentXml != null)
      {
        System.Xml.XmlAttribute a = ComponentXml.Attributes[name];
        if (a != null)
          return a.Value;
      }
      return String.Empty;
    }


    /// <summary>
    /// res names the attribute that holds the image name, not the name itself; any failure is
    /// logged and yields null, which makes the image properties try again next time.
    /// </summary>
    private System.Drawing.Bitmap LoadImage(string res)
    {
      string name = this.attribute(res);
      string assm = this.attribute("resources");
      System.Drawing.Bitmap bmp = null;

      try
      {
        if (assm != String.Empty)
        {
          System.Reflection.Assembly a = System.Reflection.Assembly.Load(assm);
          bmp = new System.Drawing.Bitmap(a.GetManifestResourceStream(name));
        }
        else
        {
          string fname = RalleNix.Miscellaneous.Utility.MakeLocalFilename("Images\\" + name);
          bmp = new System.Drawing.Bitmap(fname);
        }
      }
      catch (System.Exception e)
      {
        Logging.Logger.global.log(Logging.Level.WARNING,
                                  "LoadImage({0}) failed: {1}",
                                  res,
                                  e.Message);
      }

      return bmp;
    }



    public string AssemblyFullName
    {
      get
      {
        return this.attribute("AssemblyFullName");
      }
    }

    public string Alias
    {
      get
      {
        if (_Alias.Equals(String.Empty))
          _Alias = this.attribute("alias");
        return _Alias;
      }
    }

    public string Shortdesc
    {
      get
      {
        if (_Shortdesc.Equals(String.Empty))
        {
          // English reads sdesc from the component node; other languages read it from the matching
          // Locale and stay empty if none exists.
          if (ExpressSettings.Language.Equals("en", StringComparison.OrdinalIgnoreCase))
          {
            _Shortdesc = this.attribute("sdesc");
          }
          else
          {
            System.Xml.XmlNode n = this.GetLocale(ExpressSettings.Language);
            if (n != null)
              _Shortdesc = this.attribute(n, "sdesc");
          }
        }
        return _Shortdesc;
      }
    }

    public bool DeviceCache
    {
      get
      {
        if (_Cache.Equals(String.Empty))
        {
          _Cache = this.attribute("cache");
        }
        // A missing cache attribute counts as device storage; the setter changes only the cached
        // value, not the XML, and Reset reverts to the XML.
        return (_Cache == String.Empty) || (_Cache == "device");
      }
      set
      {
        _Cache = (value ? "device" : "card");
      }
    }

    public string FormType
    {
      get
      {
        if (_FormType.Equals(String.Empty))
        {
          _FormType = this.attribute("type");
        }
        return _FormType;
      }
    }

    public string Longdesc1
    {
      get
      {
        if (_Longdesc1.Equals(String.Empty))
        {
          // "First line|Second line" splits into Longdesc1 "First line" and Longdesc2 "Second
          // line"; without a pipe, Longdesc1 gets the whole text.
          char[] sep = { '|' };
          if (ExpressSettings.Language.Equals("en", StringComparison.OrdinalIgnoreCase))
          {
            string[] desc = this.attribute("ldesc").Split(sep);
            _Longdesc1 = desc[0];
          }
          else
          {
            System.Xml.XmlNode n = this.GetLocale(ExpressSettings.Language);
            if (n != null)
            {
              string[] desc = this.attribute(n, "ldesc").Split(sep);
              _Longdesc1 = desc[0];
            }
          }
        }
        return _Longdesc1;
      }
    }

    public string Longdesc2
    {
      get
      {
        if (_Longdesc2.Equals(String.Empty))
        {
          char[] sep = { '|' };
          if (ExpressSettings.Language.Equals("en", StringComparison.OrdinalIgnoreCase))
          {
            string[] desc = this.attribute("ldesc").Split(sep);
            // An upper bound above 0 means the split produced a second part; otherwise Longdesc2
            // stays empty.
            if (desc.GetUpperBound(0) > 0)
              _Longdesc2 = desc[1];
          }
          else
          {
            System.Xml.XmlNode n = this.GetLocale(ExpressSettings.Language);
            if (n != null)
            {
              string[] desc = this.attribute(n, "ldesc").Split(sep);
              if (desc.GetUpperBound(0) > 0)
                _Longdesc2 = desc[1];
            }
          }
        }
        return _Longdesc2;
      }
    }


    public System.Drawing.Image SmallImage
    {
      get
      {
        if (_SmallImage == null)
          _SmallImage = LoadImage("sicon");
        return _SmallImage;
      }
    }

    public System.Drawing.Image LargeImage
    {
      get
      {
        if (_LargeImage == null)
          _LargeImage = LoadImage("licon");
        return _LargeImage;
      }
    }

    public bool IsInstalled
    {
      get
      {
        return true;
      }
    }



    /// <summary>
    /// Leaves _Alias and the cached locale node in place.
    /// </summary>
    public void Reset()
    {
      _LargeImage = null;
      _SmallImage = null;
      _Cache = String.Empty;
      _FormType = String.Empty;
      _Shortdesc = String.Empty;
      _Longdesc1 = String.Empty;
      _Longdesc2 = String.Empty;
      return;
    }

    /// <summary>
    /// Uses the component's own sdesc, not the localized Shortdesc.
    /// </summary>
    public override string ToString()
    {
      return this.attribute("sdesc");
    }
  }
  #endregion
}
