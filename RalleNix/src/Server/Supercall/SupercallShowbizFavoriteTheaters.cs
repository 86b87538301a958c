/*
 * Requests the theater list for one location and parses it into ShowbizTheater objects.
 * ConstructURL writes three parameters, each preceded by a SupercallProxyServer element, and the
 * fields set on this object decide the second one. ProcessResponse then reads pipe-delimited
 * tokens from the returned stream in a fixed order and appends each theater to Theaters.
 */
using System.IO;
using System.Text;

using RalleNix;
using RalleNix.Data;
using RalleNix.Interfaces;
using RalleNix.util.logging;
using Utility = RalleNix.Miscellaneous.Utility;

namespace RalleNix.Server.Supercall
{
  #region Show times data
  /// <summary>
  /// Takes care of downloading Show times data.
  /// </summary>
  public class SupercallShowbizFavoriteTheaters : ISupportSupercall
  {
    protected string Delimiter = "|";
    protected string ProductID = "MOV";
    protected string FeedID = "m_sl";

    public string ID = string.Empty;
    public string Name = string.Empty;
    public string City = string.Empty;
    public string State = string.Empty;
    public string ZIP = string.Empty;

    public double Latitude = 0.0;
    public double Longitude = 0.0;

    /// <summary>
    /// ProcessResponse appends to this list and nothing here clears it, so repeated responses
    /// accumulate.
    /// </summary>
    public System.Collections.Generic.List<ShowbizTheater> Theaters = new System.Collections.Generic.List<ShowbizTheater>();

    protected void ConstructP1(StringBuilder sbURL)
    {
      sbURL.Append("ti");
    }

    /// <summary>
    /// Nonzero coordinates take precedence and suppress every other field. Otherwise each non-empty
    /// field is written as key=value, joined by ':'. With ID "7" and Name "Main" this yields
    /// "t=7:n=Main".
    /// </summary>
    protected void ConstructP2(StringBuilder sbURL)
    {
      bool bAppendedTerminator = false;

      if (Latitude != 0.0 || Longitude != 0.0)
      {
        sbURL.Append("lbs=");
        sbURL.Append(Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
        sbURL.Append(",");
        sbURL.Append(Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
        return;
      }

      if (ID.Length > 0)
      {
        sbURL.Append("t=");
        sbURL.Append(ID);
        sbURL.Append(":");
        bAppendedTerminator = true;
      }

      if (Name.Length > 0)
      {
        sbURL.Append("n=");
        sbURL.Append(Name);
        sbURL.Append(":");
        bAppendedTerminator = true;
      }

      if (City.Length > 0)
      {
        sbURL.Append("c=");
        sbURL.Append(City);
        sbURL.Append(":");
        bAppendedTerminator = true;
      }

      if (State.Length > 0)
      {
        sbURL.Append("s=");
        sbURL.Append(State);
        sbURL.Append(":");
        bAppendedTerminator = true;
      }
  
      if (ZIP.Length > 0)
      {
        sbURL.Append("z=");
        sbURL.Append(ZIP);
        sbURL.Append(":");
        bAppendedTerminator = true;
      }

      // Drops only the trailing colon; with no field set, nothing is written for this parameter.
      if (bAppendedTerminator)
        sbURL.Remove(sbURL.Length-1, 1);

      return;
    }

    protected void ConstructP3(StringBuilder sbURL)
    {
      sbURL.Append("null");
    }


    public string GetDesc()
    {
      return  "Entertain Favorite Theaters";
    }

    public string GetCommand()
    {
      // Gives "MOV_m_sl" with the default field values.
      return string.Format("{0}_{1}", ProductID, FeedID);
    }

    public void ConstructURL(int id, StringBuilder sbURL)
    {
      SupercallProxyServer.SupercallURLElement(ProductID, id, 1, sbURL);
      this.ConstructP1(sbURL);

      SupercallProxyServer.SupercallURLElement(ProductID, id, 2, sbURL);
      this.ConstructP2(sbURL);

      SupercallProxyServer.SupercallURLElement(ProductID, id, 3, sbURL);
      this.ConstructP3(sbURL);
    }


    /// <summary>
    /// Returns false only for an error token; a response without a start token returns true and
    /// adds nothing.
    /// </summary>
    public bool ProcessResponse(Stream dataStream, ProxyServerBase psBase)
    {
      psBase.delimiter = this.Delimiter;
      string token = psBase.ParseToken(dataStream);
      if (token.IndexOf("error") >= 0)
      {
        Utility.HandleInvalidLogin(token, psBase);
        return false;
      }

      if (token.IndexOf("start") >= 0)
      {
        token = psBase.ParseToken(dataStream);

        string toLookFor = "theaters-";
        int idx = token.IndexOf(toLookFor);
        if (idx >= 0)
        {
          idx += toLookFor.Length;
          // "theaters-3" yields a count of 3.
          int nTheaters = RalleNix.Miscellaneous.Utility.ParseInteger(token.Substring(idx));
          for (int i = 0; i < nTheaters; i++)
          {
            // One token before each record is read and discarded.
            token = psBase.ParseToken(dataStream);

            ShowbizTheater s = new ShowbizTheater();
            // These 19 fields must be read in exactly this order to stay aligned with the stream.
            s.ID = psBase.ParseToken(dataStream);
            s.Name = psBase.ParseToken(dataStream);
            s.Location = psBase.ParseToken(dataStream);
            s.City = psBase.ParseToken(dataStream);
            s.State = psBase.ParseToken(dataStream);
            s.ZIP = psBase.ParseToken(dataStream);
            s.County = psBase.ParseToken(dataStream);
            s.Market = psBase.ParseToken(dataStream);
            s.MovieLine = psBase.ParseToken(dataStream);
            s.Listening = psBase.ParseToken(dataStream);
            s.Disabled = psBase.ParseToken(dataStream);
            s.Seating = psBase.ParseToken(dataStream);
            s.Closed = psBase.ParseToken(dataStream);
            s.Adult = psBase.ParseToken(dataStream);
            s.Senior = psBase.ParseToken(dataStream);
            s.Child = psBase.ParseToken(dataStream);
            s.Address = psBase.ParseToken(dataStream);
            s.NumScreens = psBase.ParseToken(dataStream);
            s.Ticketing = psBase.ParseToken(dataStream);
            // Coordinate requests carry one extra token per record, skipped here so the next
            // record stays aligned.
            if (Latitude != 0.0 || Longitude != 0.0)
            {
              token = psBase.ParseToken(dataStream);
            }
            Theaters.Add(s);
          }
        }
      }

      return true;
    }
  }
  #endregion
}
