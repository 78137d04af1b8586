// Stand-in for the Windows Media Player COM interop (WMPLib), a host program that is not
// rebuilt here. It keeps the player's state the way UserControlRadio reads it and plays nothing.
namespace WMPLib
{
    public enum WMPPlayState
    {
        wmppsStopped,
        wmppsPaused,
        wmppsPlaying,
        wmppsTransitioning,
        wmppsReady
    }

    public class WindowsMediaPlayer
    {
        private string url;

        public WindowsMediaPlayer()
        {
            settings = new WindowsMediaPlayerSettings();
            controls = new WindowsMediaPlayerControls(this);
            playState = WMPPlayState.wmppsStopped;
        }

        public WindowsMediaPlayerSettings settings { get; }

        public WindowsMediaPlayerControls controls { get; }

        public WMPPlayState playState { get; internal set; }

        /// <summary>
        /// A new address makes the player ready to play it.
        /// </summary>
        public string URL
        {
            get { return url; }
            set
            {
                url = value;
                playState = WMPPlayState.wmppsReady;
            }
        }
    }

    public class WindowsMediaPlayerSettings
    {
        public int volume { get; set; }
    }

    public class WindowsMediaPlayerControls
    {
        private readonly WindowsMediaPlayer player;

        internal WindowsMediaPlayerControls(WindowsMediaPlayer player)
        {
            this.player = player;
        }

        public void play()
        {
            player.playState = WMPPlayState.wmppsPlaying;
        }

        public void pause()
        {
            player.playState = WMPPlayState.wmppsPaused;
        }

        public void stop()
        {
            player.playState = WMPPlayState.wmppsStopped;
        }
    }
}
