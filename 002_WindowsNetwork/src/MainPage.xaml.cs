/*
 * Plays a fixed list of packaged audio tracks and lets named messages from a NetworkIt client
 * drive playback. The constructor creates the client, subscribes the connect and message handlers,
 * and starts the first track. Each handler hands its work to the page's dispatcher before touching
 * controls. NextSong, PreviousSong and the volume commands share iSongIndex and SongPlayer, and
 * UpdateVisuals then mirrors both into the labels.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Networking;
using Windows.Networking.Connectivity;
using Windows.Networking.Sockets;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Shapes;
using NetworkIt;
using Windows.UI.Xaml.Navigation;
using Windows.Networking.Proximity;
using Windows.Security.Cryptography;

namespace WindowsNetwork
{
    public sealed partial class MainPage : Page
    {
        string user = "Jordan";

        /// <summary>
        /// Position in SongList of the current track; NextSong and PreviousSong wrap it so it stays
        /// between 0 and SongList.Length - 1.
        /// </summary>
        int iSongIndex = 0;
        string[] SongList = { "Michael Jackson - Beat It.mp3", "Michael Jackson - Smooth Criminal.mp3", "Michael Jackson - Thriller.mp3" };

        //This is the object that allows us to use the library
        Client client;

        //This function performs all the logic when we are connected to the server
        async void client_Connected(object sender, EventArgs e)
        {
            // Marshals the log update onto the UI dispatcher, as the connect handler touches a
            // control.
            await MyTextBox.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, (() =>
            {
                MyTextBox.Text += user + " Connected to server";
            }
                ));
        }

        //All the logic for when a message is received from the server
        async void client_MessageReceived(object sender, NetworkItMessageEventArgs e)
        {
            await MyTextBox.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, (() =>
            {
                // Names are matched exactly; an unrecognised name changes no playback but is still
                // logged and still refreshes the labels.
                if (e.ReceivedMessage.Name == "NextSong")
                {
                    NextSong();
                }
                else if (e.ReceivedMessage.Name == "PreviousSong")
                {
                    PreviousSong();
                }
                else if (e.ReceivedMessage.Name == "VolUp")
                {
                    // Clamps at the top: a volume of 0.95 becomes 1 rather than 1.05, and 0.9 also
                    // jumps straight to 1.
                    if (SongPlayer.Volume >= .9)
                        SongPlayer.Volume = 1;
                    else
                        SongPlayer.Volume += .1;
                }
                else if (e.ReceivedMessage.Name == "VolDown")
                {
                    // Clamps at the bottom: 0.05 becomes 0 rather than -0.05.
                    if (SongPlayer.Volume <= .1)
                        SongPlayer.Volume = 0;
                    else
                        SongPlayer.Volume -= .1;
                }
                else if (e.ReceivedMessage.Name == "PauseSong")
                {
                    SongPlayer.Pause();
                }
                else if (e.ReceivedMessage.Name == "PlaySong")
                {
                    SongPlayer.Play();
                }

                // UpdateVisuals queues its own dispatcher callback and is not awaited here, so the
                // labels are refreshed in a separate step.
                UpdateVisuals();
                MyTextBox.Text += "\n Command: " + e.ReceivedMessage.Name;

            }));

        }

        //Used to update the GUI
        async void UpdateVisuals()
        {
            await MyTextBox.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, (() =>
            {
                SongName.Text = SongList[iSongIndex];
                Volume.Text = SongPlayer.Volume.ToString();
            }));
        }

        //Play next song
        void NextSong()
        {
            SongPlayer.Pause();
            // Wraps forward: with three songs, index 2 becomes 3 and resets to 0.
            iSongIndex++;
            if (iSongIndex >= SongList.Length)
                iSongIndex = 0;
            // Builds a package URI under the Audio folder from the file name at the new index.
            SongPlayer.Source = new Uri("ms-appx:///Audio/" + SongList[iSongIndex]);
            SongPlayer.Play();
        }

        //Play previous song
        void PreviousSong()
        {
            SongPlayer.Pause();
            // Wraps backward: index 0 becomes -1 and resets to 2, the last song.
            iSongIndex--;
            if (iSongIndex < 0)
                iSongIndex = SongList.Length - 1;
            SongPlayer.Source = new Uri("ms-appx:///Audio/" + SongList[iSongIndex]);
            SongPlayer.Play();
        }

        public MainPage()
        {
            this.InitializeComponent();
            //Start listing for messages

            this.NavigationCacheMode = NavigationCacheMode.Required;

            // Client identified by the user name, pointed at the host and port given here; both
            // handlers are attached right after construction.
            client = new Client(user, "music-relay.example", 8000);
            client.Connected += client_Connected;
            client.MessageReceived += client_MessageReceived;

            // Starts playback of SongList[0], since iSongIndex begins at 0.
            SongPlayer.Source = new Uri("ms-appx:///Audio/" + SongList[iSongIndex]);
            SongPlayer.Play();
            UpdateVisuals();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
        }
    }
}
