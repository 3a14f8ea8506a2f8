using NetworkIt;
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Navigation;

namespace WindowsNetwork
{
    /// <summary>
    /// An empty page that can be used on its own or navigated to within a Frame.
    /// </summary>
    public sealed partial class MainPage : Page
    {
        // Main class variables, user is chosen when to program is ran, user is used to seperate between clients(Check xlisp)
        private Client client;
        private string user;

        // initializer, used to setup objects and methods
        public MainPage()
        {
            // The same user name is sent by every instance unless it is changed, and the client is
            // built with it below.
            user = "Robin";
            this.InitializeComponent();

            // cache the page into memory so when you navigate away from the page it doesn't dissapear
            this.NavigationCacheMode = NavigationCacheMode.Required;

            // Create a new client that connects to the xlisp.py server
            client = new NetworkIt.Client(user, "relay.example", 8000);

            // Use Xaml events to handle pointer movements on our canvas
            //
            // This differs from the console project as Xaml Pointer events can differentiate between multiple touches
            Container.PointerPressed += Container_PointerPressed; // Listen for a new touch (PointerID)
            // Released and Moved do not fire on the canvas while a touch is outside it, so a
            // finger that leaves the canvas may send no release.
            Container.PointerReleased += Container_PointerReleased; // Listen for a releasing touch (PointerID)
            Container.PointerMoved += Container_PointerMoved; // Listen for a moving touch (PointerID)

            // Register network events
            client.Connected += client_Connected;
            // Handlers are attached after the client is created, so anything the client raises
            // before this point is not shown.
            client.MessageReceived += client_MessageReceived;
        }

        // This event triggers when the client has successfully conncted to the server
        // Use dispatcher call to update the GUI with text that says connected to server
        private async void client_Connected(object sender, EventArgs e)
        {
            // The connected notice goes into both boxes so that the connection shows whichever box
            // the user is watching.
            await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () => {
                MyTextBox.Text += user + " Connected to server";
                ServerTextBox.Text += user + " Connected to server"; });
        }

        // This functon triggered when the client has received a message from the server
        // Use dispatcher call to update the GUI with updated from the events when the server sends out a message
        private async void client_MessageReceived(object sender, NetworkItMessageEventArgs e)
        {
                // Network events can arrive off the UI thread, so text box updates are marshalled
                // through the Dispatcher.
                await Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () => {
                    if (e.ReceivedMessage.Name == "PointerPressed")
                    {
                        // Fields are read in the invariant culture that Message.AddField writes them
                        // in; a pointer message with a missing or non-numeric x or y is passed over.
                        if (Double.TryParse(e.ReceivedMessage.GetField("x"), NumberStyles.Float, CultureInfo.InvariantCulture, out double xPos)
                            && Double.TryParse(e.ReceivedMessage.GetField("y"), NumberStyles.Float, CultureInfo.InvariantCulture, out double yPos))
                        {
                            // The cast to int truncates toward zero, so 12.9 shows as 12 and -0.5
                            // shows as 0.
                            MyTextBox.Text += "\n xPos = " + (int)xPos + ", yPos = " + (int)yPos;
                        }
                    }
                    else if (e.ReceivedMessage.Name == "PointerReleased")
                    {
                        if (Double.TryParse(e.ReceivedMessage.GetField("x"), NumberStyles.Float, CultureInfo.InvariantCulture, out double xPos)
                            && Double.TryParse(e.ReceivedMessage.GetField("y"), NumberStyles.Float, CultureInfo.InvariantCulture, out double yPos))
                        {
                            MyTextBox.Text += "\n xPos = " + (int)xPos + ", yPos = " + (int)yPos;
                        }
                    }
                    else if (e.ReceivedMessage.Name == "PointerMoved")
                    {
                        if (Double.TryParse(e.ReceivedMessage.GetField("x"), NumberStyles.Float, CultureInfo.InvariantCulture, out double xPos)
                            && Double.TryParse(e.ReceivedMessage.GetField("y"), NumberStyles.Float, CultureInfo.InvariantCulture, out double yPos))
                        {
                            MyTextBox.Text += "\n xPos = " + (int)xPos + ", yPos = " + (int)yPos;
                        }
                    }
                    else
                    {
                        // Any message that is not a pointer event ends up here, shown by its name and fields.
                        ServerTextBox.Text += "\n Server: " + e.ReceivedMessage.ToString(); // if the message received doesnt add text to server textbox
                    } });
        }

        private void Container_PointerMoved(object sender, PointerRoutedEventArgs e)
        {
            // Send the client XY coords for the movemenet for pointer and assign each touch an ID

            double xPos = e.GetCurrentPoint(Container).Position.X;
            // GetCurrentPoint(Container) gives coordinates relative to the canvas, so (0,0) is its
            // top-left corner and not the screen's.
            double yPos = e.GetCurrentPoint(Container).Position.Y;
            // PointerId stays the same from press through moves to release for one touch, which
            // lets receivers tell simultaneous fingers apart.
            uint ID = e.Pointer.PointerId;

            // The message name must match the names tested in client_MessageReceived, or receivers
            // treat it as a plain server message.
            Message message = new Message("PointerMoved");
            message.AddField<double>("x", xPos);
            message.AddField<double>("y", yPos);
            message.AddField<uint>("ID", ID);

            // This runs on every move event, so one dragging finger sends a steady stream of
            // messages.
            client.SendMessage(message);
        }

        private void Container_PointerReleased(object sender, PointerRoutedEventArgs e)
        {
            // Send the client XY and PointerID for the touch release from the screen

            double xPos = e.GetCurrentPoint(Container).Position.X;
            double yPos = e.GetCurrentPoint(Container).Position.Y;
            uint ID = e.Pointer.PointerId;

            Message message = new Message("PointerReleased");
            message.AddField<double>("x", xPos);
            message.AddField<double>("y", yPos);
            message.AddField<uint>("ID", ID);

            client.SendMessage(message);
        }

        private void Container_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            // Send the client the XY and PointerID for the point that was pressed

            double xPos = e.GetCurrentPoint(Container).Position.X;
            double yPos = e.GetCurrentPoint(Container).Position.Y;
            uint ID = e.Pointer.PointerId;

            Message message = new Message("PointerPressed");
            message.AddField<double>("x", xPos);
            message.AddField<double>("y", yPos);
            message.AddField<uint>("ID", ID);

            client.SendMessage(message);
        }

        /// <summary>
        /// Invoked when the Page is loaded and becomes the current source of a parent Frame.
        /// </summary>
        /// <param name="e">Event data that can be examined by overriding the OnNavigatedTo event handler.
        /// This parameter is typically used to configure the page.</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
        }
    }
}
