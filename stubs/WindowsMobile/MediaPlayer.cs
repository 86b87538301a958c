// Stand-in for the Windows Media Player control (AxWMPLib.AxWindowsMediaPlayer, its
// _WMPOCXEvents_* event types and the WMPLib state enums): state and events only, no playback.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace WMPLib
{
    public enum WMPPlayState
    {
        wmppsUndefined, wmppsStopped, wmppsPaused, wmppsPlaying, wmppsScanForward, wmppsScanReverse,
        wmppsBuffering, wmppsWaiting, wmppsMediaEnded, wmppsTransitioning, wmppsReady, wmppsReconnecting
    }

    public enum WMPOpenState
    {
        wmposUndefined, wmposPlaylistChanging, wmposPlaylistLocating, wmposPlaylistConnecting,
        wmposPlaylistLoading, wmposPlaylistOpening, wmposPlaylistOpenNoMedia, wmposPlaylistChanged,
        wmposMediaChanging, wmposMediaLocating, wmposMediaConnecting, wmposMediaLoading,
        wmposMediaOpening, wmposMediaOpen, wmposBeginCodecAcquisition, wmposEndCodecAcquisition,
        wmposBeginLicenseAcquisition, wmposEndLicenseAcquisition, wmposBeginIndividualization,
        wmposEndIndividualization, wmposMediaWaiting, wmposOpeningUnknownURL
    }
}

namespace AxWMPLib
{
    using WMPLib;

    public class _WMPOCXEvents_PlayStateChangeEvent { public int newState; public _WMPOCXEvents_PlayStateChangeEvent(int newState) { this.newState = newState; } }
    public class _WMPOCXEvents_OpenStateChangeEvent { public int newState; public _WMPOCXEvents_OpenStateChangeEvent(int newState) { this.newState = newState; } }
    public class _WMPOCXEvents_BufferingEvent { public bool start; public _WMPOCXEvents_BufferingEvent(bool start) { this.start = start; } }
    public class _WMPOCXEvents_MediaChangeEvent { public object item; public _WMPOCXEvents_MediaChangeEvent(object item) { this.item = item; } }
    public class _WMPOCXEvents_MediaErrorEvent { public object pMediaObject; public _WMPOCXEvents_MediaErrorEvent(object pMediaObject) { this.pMediaObject = pMediaObject; } }

    public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);
    public delegate void _WMPOCXEvents_OpenStateChangeEventHandler(object sender, _WMPOCXEvents_OpenStateChangeEvent e);
    public delegate void _WMPOCXEvents_BufferingEventHandler(object sender, _WMPOCXEvents_BufferingEvent e);
    public delegate void _WMPOCXEvents_MediaChangeEventHandler(object sender, _WMPOCXEvents_MediaChangeEvent e);
    public delegate void _WMPOCXEvents_MediaErrorEventHandler(object sender, _WMPOCXEvents_MediaErrorEvent e);

    /// <summary>
    /// play, pause and stop of the player's Ctlcontrols.
    /// </summary>
    public class WindowsMediaPlayerControls
    {
        private AxWindowsMediaPlayer player;

        internal WindowsMediaPlayerControls(AxWindowsMediaPlayer player)
        {
            this.player = player;
        }

        /// <summary>
        /// Nothing without an open URL; from a stop the media is buffered first.
        /// </summary>
        public void play()
        {
            if (player.URL.Length == 0 || player.openState != WMPOpenState.wmposMediaOpen)
            {
                return;
            }
            if (player.playState != WMPPlayState.wmppsPaused)
            {
                player.RaiseBuffering(true);
                player.SetPlayState(WMPPlayState.wmppsBuffering);
                player.RaiseBuffering(false);
            }
            // Nothing is played, so the state stays Playing until pause or stop and never reaches
            // MediaEnded as it would at the end of real media.
            player.SetPlayState(WMPPlayState.wmppsPlaying);
        }

        public void pause()
        {
            if (player.playState == WMPPlayState.wmppsPlaying)
            {
                player.SetPlayState(WMPPlayState.wmppsPaused);
            }
        }

        public void stop()
        {
            if (player.playState == WMPPlayState.wmppsPlaying || player.playState == WMPPlayState.wmppsPaused)
            {
                player.SetPlayState(WMPPlayState.wmppsStopped);
            }
        }
    }

    /// <summary>
    /// Setting URL opens the media: a local file that does not exist raises MediaError, anything
    /// else is opened (MediaChange, open state MediaOpen) and left Ready.
    /// </summary>
    public class AxWindowsMediaPlayer : Control
    {
        private string url = string.Empty;
        /// <summary>
        /// Plain fields here that change nothing on screen; in the real control they set which
        /// controls show and switch to full-screen display.
        /// </summary>
        public string uiMode = "full";
        public bool fullScreen;
        private WMPPlayState state = WMPPlayState.wmppsUndefined;
        /// <summary>
        /// Internal here, so other assemblies cannot read it, unlike the real control, whose
        /// openState is public.
        /// </summary>
        internal WMPOpenState openState = WMPOpenState.wmposUndefined;
        public readonly WindowsMediaPlayerControls Ctlcontrols;

        public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;
        public event _WMPOCXEvents_OpenStateChangeEventHandler OpenStateChange;
        public event _WMPOCXEvents_BufferingEventHandler Buffering;
        public event _WMPOCXEvents_MediaChangeEventHandler MediaChange;
        public event _WMPOCXEvents_MediaErrorEventHandler MediaError;
        /// <summary>
        /// Never raised by this stub.
        /// </summary>
        public event EventHandler PlayerReconnect;

        public AxWindowsMediaPlayer()
        {
            Ctlcontrols = new WindowsMediaPlayerControls(this);
            BackColor = Color.Black;
        }

        public string URL
        {
            get { return url; }
            set
            {
                url = (value == null) ? string.Empty : value;
                if (playState == WMPPlayState.wmppsPlaying || playState == WMPPlayState.wmppsPaused)
                {
                    SetPlayState(WMPPlayState.wmppsStopped);
                }
                SetOpenState(WMPOpenState.wmposMediaChanging);
                if (url.Length == 0)
                {
                    SetOpenState(WMPOpenState.wmposUndefined);
                    SetPlayState(WMPPlayState.wmppsUndefined);
                }
                else if (url.IndexOf("://") < 0 && !File.Exists(url))
                {
                    // pMediaObject here is the URL string, not the media object Windows Media
                    // Player passes; MediaChange below passes the URL the same way.
                    if (MediaError != null) MediaError(this, new _WMPOCXEvents_MediaErrorEvent(url));
                    SetOpenState(WMPOpenState.wmposUndefined);
                    SetPlayState(WMPPlayState.wmppsUndefined);
                }
                else
                {
                    // Any URL containing "://" opens with no network access and never fails; it
                    // also does not start playing, though the real control's autoStart setting is
                    // true by default.
                    if (MediaChange != null) MediaChange(this, new _WMPOCXEvents_MediaChangeEvent(url));
                    SetOpenState(WMPOpenState.wmposMediaOpen);
                    SetPlayState(WMPPlayState.wmppsReady);
                }
            }
        }

        public WMPPlayState playState
        {
            get { return state; }
        }

        internal void SetPlayState(WMPPlayState newState)
        {
            if (state == newState)
            {
                return;
            }
            state = newState;
            if (PlayStateChange != null) PlayStateChange(this, new _WMPOCXEvents_PlayStateChangeEvent((int)newState));
        }

        internal void SetOpenState(WMPOpenState state)
        {
            openState = state;
            if (OpenStateChange != null) OpenStateChange(this, new _WMPOCXEvents_OpenStateChangeEvent((int)state));
        }

        internal void RaiseBuffering(bool start)
        {
            if (Buffering != null) Buffering(this, new _WMPOCXEvents_BufferingEvent(start));
        }
    }
}
