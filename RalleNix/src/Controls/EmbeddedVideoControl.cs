/*
 * Hosts the Windows Media Player ActiveX control with a status strip docked at the bottom. The
 * constructor subscribes to six player events, fills the control with the player and hides the
 * player's own controls. Play-state changes, open-state changes and the start of buffering become
 * text on the status strip and are also logged at CONFIG level. Reconnect, media error and media
 * change events are only logged. The properties and Play/Pause/Stop pass straight through to the
 * player, and every ISupportTabbing member returns false.
 */
using System;
using System.Windows.Forms;
using AxWMPLib;
using RalleNix.Interfaces;
using RalleNix.util.logging;

namespace RalleNix.Controls
{
    public class EmbeddedVideoControl : UserControl, ISupportTabbing
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Created when the field is initialised, before the constructor runs. The constructor then
        /// wires its events and adds it to Controls.
        /// </summary>
        private AxWindowsMediaPlayer Player = new AxWindowsMediaPlayer();
        /// <summary>
        /// A 20-pixel strip that shows the most recent state message from the player handlers.
        /// </summary>
        private VideoStatusControl Status = new VideoStatusControl();

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The player and the status strip are not disposed here; they are child controls, so
            // base.Dispose handles them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
        }
        #endregion

        public string URL
        {
            get { return Player.URL; }
            // Setting this hands the location straight to the player. Whether it starts playing
            // depends on the player's own settings.
            set { Player.URL = value; }
        }

        public string UIMode
        {
            get { return Player.uiMode; }
            // The constructor sets this to "none"; ControlsVisible treats only "full" as showing
            // the controls.
            set { Player.uiMode = value; }
        }

        public bool FullScreen
        {
            get { return Player.fullScreen;  }
            set { Player.fullScreen = value; }
        }

        public bool ControlsVisible
        {
            // A case-sensitive comparison, so any mode other than exactly "full" (including
            // "none", the starting value) reports false.
            get { return (Player.uiMode.Equals("full")); }
        }

        public bool IsPaused
        {
            // IsPaused, IsPlaying and IsStopped each check for one state. During states such as
            // buffering or transitioning, all three are false.
            get { return (Player.playState == WMPLib.WMPPlayState.wmppsPaused); }
        }

        public bool IsPlaying
        {
            get { return (Player.playState == WMPLib.WMPPlayState.wmppsPlaying); }
        }

        public bool IsStopped
        {
            get { return (Player.playState == WMPLib.WMPPlayState.wmppsStopped); }
        }

        public EmbeddedVideoControl()
        {
            InitializeComponent();

            // Event handlers are attached before the player joins Controls, so no early
            // notification is missed.
            Player.MediaChange += new AxWMPLib._WMPOCXEvents_MediaChangeEventHandler(OnMediaChange);
            Player.MediaError += new AxWMPLib._WMPOCXEvents_MediaErrorEventHandler(OnMediaError);
            Player.OpenStateChange += new AxWMPLib._WMPOCXEvents_OpenStateChangeEventHandler(OnOpenStateChange);
            Player.PlayerReconnect += new EventHandler(OnPlayerReconnect);
            Player.PlayStateChange += new AxWMPLib._WMPOCXEvents_PlayStateChangeEventHandler(OnPlayStateChange);
            Player.Buffering += new AxWMPLib._WMPOCXEvents_BufferingEventHandler(OnBuffering);

            // Fill takes whatever space is left after the 20-pixel Status strip docks along the
            // bottom.
            Player.Dock = DockStyle.Fill;
            // Hides the player's own transport controls, so the control starts with
            // ControlsVisible false.
            Player.uiMode = "none";
            Controls.Add(Player);

            this.Status.Height = 20;
            this.Status.Dock = DockStyle.Bottom;
            Controls.Add(this.Status);
        }

        public void Play()
        {
            // Play, Pause and Stop forward to the player's control interface. The resulting state
            // changes come back through OnPlayStateChange.
            Player.Ctlcontrols.play();
        }

        public void Pause()
        {
            Player.Ctlcontrols.pause();
        }

        public void Stop()
        {
            Player.Ctlcontrols.stop();
        }

        /// <summary>
        /// newState arrives as an int and is compared with the WMPPlayState values cast to int. A
        /// value that matches no case leaves pszState empty, and that empty text is still logged
        /// and shown, which clears the status strip.
        /// </summary>
        private void OnPlayStateChange(object sender, AxWMPLib._WMPOCXEvents_PlayStateChangeEvent e)
        {
            string pszState = string.Empty;

            switch (e.newState)
            {
                case ( int)WMPLib.WMPPlayState.wmppsUndefined:
                    pszState = "Windows Media Player is in an undefined state.";
                    break;

                case ( int)WMPLib.WMPPlayState.wmppsStopped:
                    pszState = "Playback of the current media item is stopped.";
                    break;

                case ( int)WMPLib.WMPPlayState.wmppsPaused:
                    pszState = "Playback of the current media item is paused.";
                    break;

                case ( int)WMPLib.WMPPlayState.wmppsPlaying:
                    pszState = "The current media item is playing.";
                    break;

                case ( int)WMPLib.WMPPlayState.wmppsScanForward:
                    pszState = "he current media item is fast forwarding.";
                    break;

                case ( int)WMPLib.WMPPlayState.wmppsScanReverse:
                    pszState = "The current media item is fast rewinding.";
                    break;

                case ( int)WMPLib.WMPPlayState.wmppsBuffering:
                    pszState = "The current media item is getting additional data from the server.";
                    break;

                case ( int)WMPLib.WMPPlayState.wmppsWaiting:
                    pszState = "Waiting for session to begin.";
                    break;

                case ( int)WMPLib.WMPPlayState.wmppsMediaEnded:
                    pszState = "Media item has completed playback.";
                    break;

                case ( int)WMPLib.WMPPlayState.wmppsTransitioning:
                    pszState = "Preparing new media item.";
                    break;

                case ( int)WMPLib.WMPPlayState.wmppsReady:
                    pszState = "Ready to begin playing.";
                    break;

                case ( int)WMPLib.WMPPlayState.wmppsReconnecting:
                    pszState = "Reconnecting to stream.";
                    break;
            }

            // Logs the event object, the raw state number and the message text at CONFIG level.
            Logger.global.log(Level.CONFIG, "Player_PlayStateChange - {0}\tnewState={1}, {2}", 
                e, e.newState, pszState);

            // The play-state and open-state handlers share the status strip, so whichever event
            // fired last decides the text.
            this.Status.DisplayStatus = pszState;
        }

        /// <summary>
        /// Works the same way as OnPlayStateChange, but for the player's open states. An unlisted
        /// value also shows an empty status.
        /// </summary>
        private void OnOpenStateChange(object sender, AxWMPLib._WMPOCXEvents_OpenStateChangeEvent e)
        {
            string pszState = string.Empty;

            switch (e.newState)
            {
                case ( int)WMPLib.WMPOpenState.wmposUndefined:
                    pszState =  "Windows Media Player is in an undefined state.";
                    break;

                case ( int)WMPLib.WMPOpenState.wmposPlaylistChanging:
                    pszState =  "New playlist is about to be loaded.";
                    break;

                case ( int)WMPLib.WMPOpenState.wmposPlaylistLocating:
                    pszState =  "Windows Media Player is attempting to locate the playlist.";
                    break;

                case ( int)WMPLib.WMPOpenState.wmposPlaylistConnecting:
                    pszState =  "Connecting to the playlist.";
                    break;

                case ( int)WMPLib.WMPOpenState.wmposPlaylistLoading:
                    pszState =  "Playlist has been found and is now being retrieved.";
                    break;

                case ( int)WMPLib.WMPOpenState.wmposPlaylistOpening:
                    pszState =  "Playlist has been retrieved and is now being parsed and loaded.";
                    break;

                case ( int)WMPLib.WMPOpenState.wmposPlaylistOpenNoMedia:
                    pszState =  "Playlist is open.";
                    break;

                case ( int)WMPLib.WMPOpenState.wmposPlaylistChanged:
                    pszState =  "A new playlist has been assigned to currentPlaylist.";
                    break;

                case ( int)WMPLib.WMPOpenState.wmposMediaChanging:
                    pszState =  "A new media item is about to be loaded.";
                    break;

                case ( int)WMPLib.WMPOpenState.wmposMediaLocating:
                    pszState =  "Windows Media Player is locating the media item.";
                    break;

                case ( int)WMPLib.WMPOpenState.wmposMediaConnecting:
                    pszState =  "Connecting to the server that holds the media item.";
                    break;

                case ( int)WMPLib.WMPOpenState.wmposMediaLoading:
                    pszState =  "Media item has been located and is now being retrieved.";
                    break;

                case ( int)WMPLib.WMPOpenState.wmposMediaOpening:
                    pszState =  "Media item has been retrieved and is now being opened.";
                    break;

                case ( int)WMPLib.WMPOpenState.wmposMediaOpen:
                    pszState =  "Media item is now open.";
                    break;

                case ( int)WMPLib.WMPOpenState.wmposBeginCodecAcquisition:
                    pszState =  "Starting codec acquisition.";
                    break;

                case ( int)WMPLib.WMPOpenState.wmposEndCodecAcquisition:
                    pszState =  "Codec acquisition is complete.";
                    break;

                case ( int)WMPLib.WMPOpenState.wmposBeginLicenseAcquisition:
                    pszState =  "Acquiring a license to play DRM protected content.";
                    break;

                case ( int)WMPLib.WMPOpenState.wmposEndLicenseAcquisition:
                    pszState =  "License to play DRM protected content has been acquired. ";
                    break;

                case ( int)WMPLib.WMPOpenState.wmposBeginIndividualization:
                    pszState =  "Begin DRM Individualization.";
                    break;

                case ( int)WMPLib.WMPOpenState.wmposEndIndividualization:
                    pszState =  "DRM individualization has been completed.";
                    break;

                case ( int)WMPLib.WMPOpenState.wmposMediaWaiting:
                    pszState =  "Waiting for media item.";
                    break;

                case ( int)WMPLib.WMPOpenState.wmposOpeningUnknownURL:
                    pszState =  "Opening a URL with an unknown type.";
                    break;
            }

            Logger.global.log(Level.CONFIG, "Player_OpenStateChange - {0}\tnewState={1}, {2}", e, e.newState, pszState);

            this.Status.DisplayStatus = pszState;
        }

        private void OnBuffering(object sender, AxWMPLib._WMPOCXEvents_BufferingEvent e)
        {
            // This text is only used for logging.
            string pszStart = (e.start) ? "buffering has started" : "buffering has ended";

            Logger.global.log(Level.CONFIG, "Player_Buffering - {0}\tstart={1}, {2}", e, e.start, pszStart);

            // Only the start of buffering changes the status strip. When buffering ends,
            // "Buffering data..." stays until a later play-state or open-state event replaces it.
            if (e.start)
            {
                this.Status.DisplayStatus = "Buffering data...";
            }
        }

        /// <summary>
        /// Reconnect, media error and media change are only logged; the status strip does not
        /// change.
        /// </summary>
        void OnPlayerReconnect(object sender, EventArgs e)
        {
            Logger.global.log(Level.CONFIG, "Player_PlayerReconnect - {0}", e);
        }

        void OnMediaError(object sender, _WMPOCXEvents_MediaErrorEvent e)
        {
            Logger.global.log(Level.CONFIG, "Player_MediaError - {0}", e);
        }

        void OnMediaChange(object sender, _WMPOCXEvents_MediaChangeEvent e)
        {
            Logger.global.log(Level.CONFIG, "Player_MediaChange - {0}", e);
        }

        #region ISupportTabbing Members

        /// <summary>
        /// Every ISupportTabbing member below returns false, reporting that the control handled no
        /// move, action, focus change or key.
        /// </summary>
        public bool MoveDown()
        {
            return false;
        }

        public bool MoveUp()
        {
            return false;
        }

        public bool MoveLeft(bool bRocker)
        {
            return false;
        }

        public bool MoveRight(bool bRocker)
        {
            return false;
        }

        public bool Action()
        {
            return false;
        }

        public bool SetFocus()
        {
            return false;
        }

        public bool LoseFocus()
        {
            return false;
        }

        public bool HandleKey(KeyEventArgs e)
        {
            return false;
        }

        #endregion
    }
}
