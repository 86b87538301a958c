/*
 * Keeps the per-channel licence state (trial and purchase expirations stored as DateTime tick
 * counts, last update and last trial warning) plus day-by-day usage counters, and decides whether
 * a channel may be launched or updated. CanLaunch reads the expirations, may ask the server for
 * fresh status through CheckForUpdatedPurchaseInfo, and shows a TrialForm whose chosen action sets
 * the result. Each ChannelTrackingData holds action counts for one calendar day; TrackAction finds
 * or creates today's record, and GetTrackingData turns a day's counts into a "!@~"-delimited
 * record. Both classes persist through Serialize/Deserialize, which must read fields in exactly
 * the order they were written.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using RalleNix.Miscellaneous;
using RalleNix.Interfaces;
using RalleNix.Server;
using RalleNix.Forms;
using RalleNix.util.logging;

namespace RalleNix.Data
{
    
    public class ChannelItem:ISerializable
    {
        public enum ShowTrialFormEnum
        {
            None = 0,
            StartTrial = 1,
            TrialExpired = 2,
            TrialWarning = 3,
            PurchaseExpired = 4
        }


        /// <summary>
        /// A zero expiration means no trial has ever been started; any non-zero tick value counts
        /// as started, even if it is already in the past.
        /// </summary>
        public bool TrialStarted 
        {
            get {return _trial_expiration != 0; }
        }
        private long _trial_expiration = 0;
        public long TrialExpiration
        {
            get { return _trial_expiration; }
            set { _trial_expiration = value; }
        }

        /// <summary>
        /// Like TrialStarted, this only tests for a non-zero purchase expiration; an expired
        /// purchase still reports true.
        /// </summary>
        public bool Purchased
        {
            get { return _purchase_expiration != 0; }
        }
        private long _purchase_expiration = 0;
        public long PurchaseExpiration
        {
            get { return _purchase_expiration; }
            set { _purchase_expiration = value; }
        }

        private string _alias = string.Empty;
        public string Alias
        {
            get { return _alias; }
        }

        private long _last_updated = 0;

        private long _last_trial_warning = 0;

        #region constructors
        public ChannelItem()
        {
            
        }
       
        public ChannelItem(string alias)
        {
            _alias = alias;
        }
        #endregion

        /// <summary>
        /// Shows the start-trial dialog modally and then raises the one-shot flag read by
        /// NewTrialStarted, whatever the user did in the dialog.
        /// </summary>
        public void StartTrial()
        {
            TrialForm form = new TrialForm();

            form.Alias = _alias;
                        
            form.EntryType = TrialForm.ViewTypes.StartTrial;
            form.ShowDialog();
            _trial_stated = true;
            
        }
        private bool _trial_stated = false;
        public bool NewTrialStarted
        {
            // Reading this property clears the flag, so only the first caller after StartTrial
            // sees true; a second read returns false.
            get 
            {
                bool b = _trial_stated;
                _trial_stated = false;//make sure to reset
                return b;
            }
        }
        /// <summary>
        /// True only when the purchase dialog for this alias closes with DialogResult.OK.
        /// </summary>
        public bool Purchase()
        {
            return Helper.ShowFenbenixPurchaseForm(null, _alias) == DialogResult.OK;
        }


        /// <summary>
        /// One entry per calendar day on which an action was tracked; TrackAction keeps at most one
        /// entry per date.
        /// </summary>
        private List<ChannelTrackingData> trackingData = new List<ChannelTrackingData>();
      

        /// <summary>
        /// Increments the counter for the action in today's record, creating that record first if
        /// no entry's date matches today's date.
        /// </summary>
        public void TrackAction(string action)
        {
            
            ChannelTrackingData tracker = null;
            for (int i = 0; i < trackingData.Count; i++)
            {
                
                ChannelTrackingData temp = trackingData[i];
                DateTime date = temp.date.Date;
                // Only the date part is compared, so any earlier call on the same day reuses that
                // day's tracker.
                if(date.Equals(System.DateTime.Now.Date))
                {
                    tracker = temp;
                    break;
                }

            }
            if (tracker == null)
            {
                tracker = new ChannelTrackingData();
                tracker.date = DateTime.Now;
                this.trackingData.Add(tracker);
            }

            tracker.TrackAction(action);

            
        }

        public int DaysInCache
        {
            // Counts calendar days from the oldest tracked day to today, inclusive. If the oldest
            // record is three days before today, ts.Days is 3 and 4 is returned; with no records,
            // leastRecent stays at MaxValue and 0 is returned.
            get
            {
                DateTime leastRecent = DateTime.MaxValue;
                for (int i = 0; i < trackingData.Count; i++)
                {
                    ChannelTrackingData tracker = trackingData[i];
                    if(tracker.date < leastRecent)
                    {
                        leastRecent = tracker.date;
                    }
                }
                if (!leastRecent.Equals(DateTime.MaxValue))
                {
                    TimeSpan ts = DateTime.Now.Date - leastRecent.Date;
                    return ts.Days + 1;
                }
                return 0;
            }
        }
      
        public void ResetTrackingData()
        {
            this.trackingData.Clear();
        }
        /// <summary>
        /// Returns the formatted record for the first tracker on the same date as dt, or an empty
        /// string if none exists or that day has no OPEN_CHANNEL count.
        /// </summary>
        public string GetTrackingData(DateTime dt)
        {
            string strData = string.Empty;
            for (int i = 0; i < trackingData.Count; i++)
            {
                ChannelTrackingData tracker = trackingData[i];
                if (tracker.date.Date.Equals(dt.Date))
                {
                    strData = tracker.GetTrackingData(_alias);
                    break;
                }

            }
            return strData;

        }
        /// <summary>
        /// Returns false when neither a trial nor a purchase was ever recorded. A recorded purchase
        /// takes precedence: if a purchase expiration is set, the trial expiration is not looked
        /// at, so an expired purchase blocks updates even while a trial is still running.
        /// </summary>
        public bool CanUpdate()
        {
            if (_trial_expiration == 0 && _purchase_expiration == 0)
            {
                //no trial start or no purchase
                return false;
            }

            DateTime now = DateTime.Now;
            bool bCanUpdate = true;
            if (_purchase_expiration > 0)
            {
                DateTime dtPurchase = new DateTime(_purchase_expiration);
                if (now > dtPurchase)
                    bCanUpdate = false;
            }
            else if(_trial_expiration > 0)
            {
                DateTime dtTrial = new DateTime(_trial_expiration);
                if (now > dtTrial)
                    bCanUpdate = false;
            }
            return bCanUpdate;
        }
        
        static private Logger logger = LogManager.getLogManager().getLogger("ChannelItem");

        /// <summary>
        /// returns true if ok to view channel, false is stop
        /// </summary>
        public bool CanLaunch()
        {
            // Diagnostic mode: a message box lists the trial flag, both expirations and the last
            // update time before the normal checks run. The trial line reflects _trial_stated,
            // which NewTrialStarted may already have cleared.
            if (Constants.DisplayPremiumInfo == 1)
            {
                DateTime purchaseExpDate = new DateTime(_purchase_expiration);
                DateTime trialExpDate = new DateTime(_trial_expiration);
                DateTime lastUpdate = new DateTime(_last_updated);
                DateTime lastWarning = new DateTime(_last_trial_warning);

                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                
                if(_trial_stated)
                    sb.Append("Trial started");
                else
                    sb.Append("Trial has not been started");
                sb.Append("\r\n");
                if (_trial_expiration == 0)
                    sb.Append("No trial expiration date");
                else
                    sb.Append("Trial Expiration: ").Append(trialExpDate);
                sb.Append("\r\n");
                if (_purchase_expiration == 0)
                    sb.Append("No purchase expiration date");
                else
                    sb.Append("Purchase Expiration: ").Append(purchaseExpDate);
                sb.Append("\r\n");
                if (_last_updated == 0)
                    sb.Append("No last update date");
                else
                    sb.Append("Last Update:").Append(lastUpdate);
                sb.Append("\r\n");
                MessageBox.Show(sb.ToString(),this._alias);
            }

            // A channel with no licence state at all starts a trial and is allowed to launch at
            // once, skipping every check below.
            if (_trial_expiration == 0 && _purchase_expiration == 0)
            {
                //no trial start or no purchase, may just be a new channel
                this.StartTrial();
                return true;
            }
            

            DateTime now = DateTime.Now;
            
            
            TrialForm.ViewTypes showForm = TrialForm.ViewTypes.None;
            
            bool doAction = true;
            
            // A non-empty "canlaunch" setting is parsed as an integer and cast to a form type, so
            // that form is shown even when the expirations would not call for one; the checks
            // below can still replace it.
            string sPossibleExpiredValue = Configuration.GetProperty("canlaunch");
            if (sPossibleExpiredValue != string.Empty)
            {
                showForm = (TrialForm.ViewTypes)Utility.ParseInteger(sPossibleExpiredValue);
            }

            // As in CanUpdate, a purchase expiration overrides the trial: the trial branch runs
            // only when no purchase was ever recorded.
            if (_purchase_expiration > 0)
            {
                //purchase expired ?
                DateTime expDate = new DateTime(_purchase_expiration);
                // An apparently expired purchase is checked against the server once more before
                // launch is refused.
                if (now > expDate)
                {
                    //need to get update on latest purchase expiration date
                    if (!this.CheckForUpdatedPurchaseInfo())
                    {
                        showForm = TrialForm.ViewTypes.PurchaseExpired;
                        doAction = false;
                    }
                }
            }
            else if (_trial_expiration > 0)
            {
                //trial expired?
                DateTime expDate = new DateTime(_trial_expiration);
                
                //if within 7 days of expriation them display warning message
                DateTime warningStart = new DateTime(_trial_expiration);
                // The warning window opens seven days before trial expiry. For example, with
                // expiry on the 10th, warnings may appear from the 3rd on.
                warningStart = warningStart.Add(new TimeSpan(-7, 0, 0, 0));//subtract 7 days out of the expiration date

                DateTime warningSkip = new DateTime(_last_trial_warning);
                // A warning is shown at most once per 24 hours after the previous one. With
                // _last_trial_warning still 0, warningSkip falls in the year 1, so the first
                // warning in the window always passes this test.
                warningSkip = warningSkip.Add(new TimeSpan(1,0,0,0));

                if (now > expDate)
                {

                    //double check, need to get update expiration date
                    if (!this.CheckForUpdatedPurchaseInfo())
                    {
                        //need to purchase
                        showForm = TrialForm.ViewTypes.TrialExpired;
                        doAction = false;
                    }
                }
                else if (now > warningStart && now > warningSkip)
                {                   
                    showForm = TrialForm.ViewTypes.TrialWarning;
                    // Recording the warning time here is what throttles the next warning; it
                    // persists through Serialize.
                    _last_trial_warning = now.Ticks;
                }
            }
          
            
            // The form's action overrides doAction. Continue allows launch even after expiry,
            // Purchase or Renew depend on the purchase dialog's OK, Options depends on the common
            // service reporting success, and any other action refuses launch.
            if (showForm != TrialForm.ViewTypes.None)
            {
        
                TrialForm form = new TrialForm();
                form.Alias = this._alias;
                form.EntryType = showForm;
                form.ShowDialog();
                if (form.Action == TrialForm.CMDBAR_CONTINUE)
                {
                    // Continue allows launch even from an expired form, so the form's buttons decide
                    // whether this can happen.
                    doAction = true;
                }
                else if(form.Action == TrialForm.CMDBAR_PURCHASE 
                    || form.Action == TrialForm.CMDBAR_RENEW)
                {
                    doAction = Purchase();
                }
                else if (form.Action == TrialForm.CMDBAR_OPTIONS)
                {
                    // If no common service is available, doAction keeps the value it had before
                    // the form was shown.
                    IProvideCommonService serv = Utility.CommonService;
                    if (serv != null)
                    {
                        bool success = false;
                        serv.DisplayCategory(this, "24", out success);
                        doAction = success;
                    }
                }
                else
                {
                    doAction = false;
                }    
            }
            return doAction;
        }

        /// <summary>
        /// Requests the latest channel status from the server and
        /// returns true if the purchase or trial has not expired
        /// </summary>
        protected bool CheckForUpdatedPurchaseInfo()
        {
            // The wait cursor covers the synchronous server round trip and is reset to the default
            // once the response has been processed.
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            Server.Supercall.SupercallProxyServer server = new Server.Supercall.SupercallProxyServer(true);
            server.Items.Add(new Server.Supercall.SupercallChannelStatus());
            server.Process();
            server.ProcessResponse();
            System.Windows.Forms.Cursor.Current = Cursors.Default;

            // The fields are read again after the request. Either expiration being in the future
            // is enough, so a running trial also returns true for an expired purchase.
            DateTime purchaseExpDate = new DateTime(_purchase_expiration);
            if (purchaseExpDate > DateTime.Now)
                return true;

            DateTime trialExpDate = new DateTime(_trial_expiration);
            if (trialExpDate > DateTime.Now)
                return true;

            return false;

        }
        #region ISerializable Members
       
        /// <summary>
        /// Write order: alias, purchase, trial, last update and last warning ticks, then the
        /// tracker count followed by each tracker. Deserialize reads them back in the same
        /// sequence.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            
            writer.Write(_alias);
            writer.Write(_purchase_expiration);
            writer.Write(_trial_expiration);
            writer.Write(_last_updated);
            writer.Write(_last_trial_warning);
            writer.Write(trackingData.Count);
            for (int i = 0; i < trackingData.Count; i++)
            {
                ChannelTrackingData data = trackingData[i];
                data.Serialize(writer);
            }

            return true;
        }

        public bool Deserialize(BinaryReader reader,string version)
        {
            // The tracker list is read only when the version parses to 4.0 or more, so streams
            // with a lower version end after the last warning ticks.
            double dVer = Utility.ParseDouble(version);
            bool success = true;
            
            this._alias = reader.ReadString();
            this._purchase_expiration = reader.ReadInt64();
            this._trial_expiration = reader.ReadInt64();
            this._last_updated = reader.ReadInt64();
            this._last_trial_warning = reader.ReadInt64();
            if (dVer >= 4.0)
            {
                int nCount = reader.ReadInt32();
                for (int i = 0; i < nCount; i++)
                {
                    ChannelTrackingData data = new ChannelTrackingData();
                    data.Deserialize(reader, version);
                    // Trackers are appended to any already in the list, so this is meant to be
                    // called on a fresh instance.
                    this.trackingData.Add(data);
                }
            }
            
            return success;
        }
        #endregion

    }


    /// <summary>
    /// Holds one day's action counters (name to count) and formats them into the delimited usage
    /// record that ChannelItem.GetTrackingData returns.
    /// </summary>
    class ChannelTrackingData : ISerializable
    {
        public ChannelTrackingData()
        {

        }
        static private Logger logger = LogManager.getLogManager().getLogger("ChannelTrackingData");
        /// <summary>
        /// The first call for an action adds it at 0 and then increments it, so its count becomes
        /// 1.
        /// </summary>
        public void TrackAction(string action)
        {
            if (!actionItems.ContainsKey(action))
            {
                actionItems.Add(action, 0);
            }
            actionItems[action] = actionItems[action] + 1;
        }

        /// <summary>
        /// Returns an empty string unless the channel was opened that day. Otherwise it returns the
        /// channel name, with MONEY reported as STOCKS and ENTERTAIN as ENTERTAINMENT, then the
        /// open count, the channel-specific fields and the category fields, each terminated by
        /// "!@~". For example, NEWS opened 3 times with OPEN_CATEGORY_WORLD=2 and
        /// OPEN_UNIQUE_WORLD=5 gives "NEWS!@~3!@~1!@~WORLD!@~2!@~5!@~".
        /// </summary>
        public string GetTrackingData(string _alias)
        {
            logger.entering("ChannelItem", "GetTrackingData", new object[] { _alias });
            string strData = string.Empty;
            if (actionItems.ContainsKey("OPEN_CHANNEL"))
            {
                StringBuilder sb = new StringBuilder();
                int numOpens = this.actionItems["OPEN_CHANNEL"];
                string channel = _alias;
                switch (channel)
                {
                    case "MONEY":
                        channel = "STOCKS";
                        break;
                    case "ENTERTAIN":
                        channel = "ENTERTAINMENT";
                        break;

                }
                sb.Append(channel);
                sb.Append("!@~");
                sb.Append(numOpens);
                sb.Append("!@~");

                sb.Append(GetChannelSpecificTrackingData(_alias));

                
               
                sb.Append(GetCategoryTrackingData(_alias));

                strData = sb.ToString();
            }
            logger.exiting("ChannelItem", "GetTrackingData", strData);
            return strData;
        }

        /// <summary>
        /// Only the five listed aliases get a category section; every other alias adds nothing. The
        /// section is the number of categories followed by name, opens and item opens for each one,
        /// in dictionary enumeration order, or "0!@~" when no category was opened.
        /// </summary>
        protected string GetCategoryTrackingData(string _alias)
        {
            string strData = string.Empty;

            if (_alias.Equals("NEWS") ||
                _alias.Equals("SPORTS") ||
                _alias.Equals("MONEY") ||
                _alias.Equals("ENTERTAIN") ||
                _alias.Equals("CATALOG"))
            {

                string categoryTrackingData = string.Empty;
                StringBuilder sbDetails = new StringBuilder();
                int nCategories = 0;
                foreach (string key in actionItems.Keys)
                {
                    //OPEN_CATEGORY_ is the general category selected
                    //OPEN_UNIQUE_ is for items within the category
                    int nOpens = actionItems[key];
                    if (key.IndexOf("OPEN_CATEGORY_") == 0)
                    {
                        string strCategory = key.Substring("OPEN_CATEGORY_".Length);
                        string uniqueKey = "OPEN_UNIQUE_"+strCategory;
                        int nDetail = 0;
                        // A category whose items were never opened reports 0 item opens.
                        if(actionItems.ContainsKey(uniqueKey))
                        {
                            nDetail = actionItems[uniqueKey];
                        }
                        sbDetails.Append(strCategory);
                        sbDetails.Append("!@~");
                        sbDetails.Append(nOpens);
                        sbDetails.Append("!@~");
                        sbDetails.Append(nDetail);
                        sbDetails.Append("!@~");
                        nCategories++;
                    }
                }
                if (nCategories > 0)
                {
                    strData = string.Format("{0}!@~{1}", nCategories, sbDetails.ToString());
                }
                else
                {
                    strData = "0!@~";
                }
            }

            return strData;
        }
        /// <summary>
        /// Builds fields that depend on the alias; aliases not listed return an empty string. MONEY
        /// and SPORTS add one count each, always present. ENTERTAIN adds four named counts. TRAVEL,
        /// ASSIST and EXTRAS add fixed fields, then a count of detail entries, then the entries
        /// themselves.
        /// </summary>
        protected string GetChannelSpecificTrackingData(string _alias)
        {
            StringBuilder sb = new StringBuilder();
            int nOpenDetails = 0;
            switch (_alias)
            {
                case "MONEY":
                    sb.Append(AppendActionItemsString("PORTFOLIO",false,true));
                    break;
                case "SPORTS":
                    sb.Append(AppendActionItemsString("SCOREBOARD", false,true));
                    break;
                case "ENTERTAIN":
                    sb.Append(AppendActionItemsString("MOVIES", true, true));
                    sb.Append(AppendActionItemsString("DEARABBY", true, true));
                    sb.Append(AppendActionItemsString("ASTROLOGY", true, true));
                    sb.Append(AppendActionItemsString("STRANGE", true, true));
                    break;
                case "TRAVEL":                    
                    StringBuilder sbTravelLink = new StringBuilder();
                    sb.Append(AppendActionItemsString("FLIGHTSTAT", true, true));
                    sb.Append(AppendActionItemsString("FLIGHTSCHED", true, true));
                    sb.Append(AppendActionItemsString("HOTELS", true, true));
                    sb.Append(AppendActionItemsString("PHONE", true, true));
                    for (int j = 0; j < TravelSettings.Instance.TravelLinkCatagories.Count; j++)
                    {
                        TravelLinkCatagoryItem item = TravelSettings.Instance.TravelLinkCatagories[j];
                        for (int i = 0; i < item.Items.Count; i++)
                        {

                            TravelLinkItem linkItem = item.Items[i];
                            // Travel links with no opens add nothing and are not counted, so the
                            // count matches the number of entries that follow.
                            string s = AppendActionItemsString(linkItem.PhoneNumberID, true, false);
                            if (s != string.Empty)
                            {
                                sbTravelLink.Append(s);
                                nOpenDetails++;
                            }
                        }
                    }
                    sb.Append(nOpenDetails);
                    sb.Append("!@~");
                    if (nOpenDetails > 0)
                    {
                        sb.Append(sbTravelLink);
                    }
                    break;
                case "ASSIST":             
                    StringBuilder sbCallNow = new StringBuilder();
                    // Every cached call-now item is listed and counted, with zero counts written
                    // for its info, call and product actions when those were never tracked.
                    foreach (CallNowItem item in CallNowCache.Instance.Items)
                    {
                        sbCallNow.Append(item.ListID);
                        sbCallNow.Append("!@~");
                        sbCallNow.Append(AppendActionItemsString("CNINFO_" + item.ListID, false, true));
                        sbCallNow.Append(AppendActionItemsString("CNCALL_" + item.ListID, false, true));
                        sbCallNow.Append(AppendActionItemsString("CNPRODUCT_" + item.ListID, false, true));
                        nOpenDetails++;
                    }
                    sb.Append(nOpenDetails);
                    sb.Append("!@~");
                    if (nOpenDetails > 0)
                    {
                        sb.Append(sbCallNow);
                    }
                    break;
                case "EXTRAS":
                    StringBuilder sbCatalog = new StringBuilder();
                    foreach (CatalogCategory cat in CatalogSettings.Instance.Categories)
                    {
                        // Catalog categories without opens are skipped. For listed ones the
                        // item-open count follows and is written as 0 when absent.
                        string tempData = AppendActionItemsString("CATEGORY_" + cat.ID, false, false);
                        if (tempData != string.Empty)
                        {
                            sbCatalog.Append(cat.ID);
                            sbCatalog.Append("!@~");
                            sbCatalog.Append(tempData);
                            sbCatalog.Append(AppendActionItemsString("CATEGORYITEM_" + cat.ID, false, true));
                            nOpenDetails++;
                        }
                    }
                    sb.Append(nOpenDetails);
                    sb.Append("!@~");
                    if (nOpenDetails > 0)
                    {
                        sb.Append(sbCatalog);
                    }
                    break;
            }
            return sb.ToString();

        }
  
        /// <summary>
        /// returns the tracked open count string for the given key, looked up as "OPEN_"+key
        /// </summary>
        /// <param name="key">the key string to look up for this channel</param>
        /// <param name="bIncKeyName">include the key name before the count</param>
        /// <param name="bAppendZeroActions">append a zero count when the key was never tracked</param>
        protected string AppendActionItemsString(string key, bool bIncKeyName, bool bAppendZeroActions)
        {
            // Example: key MOVIES with OPEN_MOVIES=2 and name included gives "MOVIES!@~2!@~". If
            // that key was never tracked, the result is "MOVIES!@~0!@~" when zero counts are
            // requested and an empty string when they are not.
            StringBuilder sb = new StringBuilder();
            string _key = "OPEN_" + key;
            if (actionItems.ContainsKey(_key))
            {
                int nOpens = actionItems[_key];
                if (bIncKeyName)
                {
                    sb.Append(key);
                    sb.Append("!@~");
                }
                sb.Append(nOpens);
                sb.Append("!@~");
            }
            else if(bAppendZeroActions)
            {
                //we may want to include zero occurrences of data
                if (bIncKeyName)
                {
                    sb.Append(key);
                    sb.Append("!@~");
                }
                sb.Append("0");
                sb.Append("!@~");
            }

            return sb.ToString();
        }

        #region ISerializable Members

        /// <summary>
        /// Format: date ticks, pair count, then each key string followed by its Int32 count.
        /// </summary>
        public bool Serialize(BinaryWriter writer)
        {
            writer.Write(date.Ticks);
            writer.Write(actionItems.Count);
            foreach (string key in actionItems.Keys)
            {
                writer.Write(key);
                writer.Write(actionItems[key]);
            }
            return true;
        }

        public bool Deserialize(BinaryReader reader,string version)
        {
            long ticks = reader.ReadInt64();
            this.date = new DateTime(ticks);
            int nCount = reader.ReadInt32();
            for (int i = 0; i < nCount; i++)
            {
                string key = reader.ReadString();
                int val = reader.ReadInt32();
                // Assigning through the indexer means a repeated key in the stream keeps its last
                // value instead of throwing.
                actionItems[key] = val;
            }
            return true;
        }
        public DateTime date = DateTime.MinValue;
        #endregion

        private Dictionary<string, int> actionItems = new Dictionary<string, int>();
        
    }

}
