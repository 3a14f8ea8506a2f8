// Stand-in for the NetworkIt client library: a small replacement written from the calls that the
// two pages make, not the real library. It talks to stubs/xlisp.py over TCP, one message a line:
// the client's first line is its user, then every line is "<name> <key>=<value> ...", each part
// percent-encoded so that spaces, '=' and line breaks in a value survive.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace NetworkIt
{
    public class Client
    {
        private readonly object sendLock = new object();
        private StreamWriter writer;

        public event EventHandler Connected;
        public event EventHandler<NetworkItMessageEventArgs> MessageReceived;

        // Connects in the background, so the constructor neither blocks nor throws
        public Client(string user, string host, int port)
        {
            Task.Run(() => Run(user, host, port));
        }

        // Sends the message to the relay; before the connection is up, or after it is lost, it is dropped
        public void SendMessage(Message message)
        {
            lock (sendLock)
            {
                try
                {
                    writer?.WriteLine(message.ToLine());
                }
                catch (IOException)
                {
                    writer = null;
                }
            }
        }

        private async Task Run(string user, string host, int port)
        {
            try
            {
                TcpClient tcp = new TcpClient();
                await tcp.ConnectAsync(host, port);
                NetworkStream stream = tcp.GetStream();
                lock (sendLock)
                {
                    writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                    writer.WriteLine(user);
                }
                Connected?.Invoke(this, EventArgs.Empty);

                StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
                string line;
                while ((line = await reader.ReadLineAsync()) != null)
                {
                    Message message = Message.FromLine(line);
                    if (message != null)
                    {
                        MessageReceived?.Invoke(this, new NetworkItMessageEventArgs(message));
                    }
                }
            }
            catch (Exception e)
            {
                // The relay could not be reached or the connection broke: the client goes quiet
                System.Diagnostics.Debug.WriteLine("NetworkIt: " + e.Message);
            }
        }
    }

    public class Message
    {
        private readonly Dictionary<string, string> fields = new Dictionary<string, string>();

        public Message(string name)
        {
            Name = name;
        }

        public string Name { get; }

        // The value is kept as its text in the invariant culture, so peers of any culture read it alike
        public void AddField<T>(string key, T value)
        {
            fields[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        // The text of the field, or null where the message has none of that key
        public string GetField(string key)
        {
            fields.TryGetValue(key, out string value);
            return value;
        }

        // The name and then each field as key=value, unencoded, for showing the message to a user
        public override string ToString()
        {
            return Join(part => part);
        }

        internal string ToLine()
        {
            return Join(Uri.EscapeDataString);
        }

        private string Join(Func<string, string> encode)
        {
            StringBuilder line = new StringBuilder(encode(Name));
            foreach (KeyValuePair<string, string> field in fields)
            {
                line.Append(' ').Append(encode(field.Key)).Append('=').Append(encode(field.Value));
            }
            return line.ToString();
        }

        // Null for a blank line; a part without '=' is not a field and is passed over
        internal static Message FromLine(string line)
        {
            string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return null;
            }
            Message message = new Message(Uri.UnescapeDataString(parts[0]));
            for (int i = 1; i < parts.Length; i++)
            {
                int equals = parts[i].IndexOf('=');
                if (equals > 0)
                {
                    message.fields[Uri.UnescapeDataString(parts[i].Substring(0, equals))] = Uri.UnescapeDataString(parts[i].Substring(equals + 1));
                }
            }
            return message;
        }
    }

    public class NetworkItMessageEventArgs : EventArgs
    {
        public NetworkItMessageEventArgs(Message receivedMessage)
        {
            ReceivedMessage = receivedMessage;
        }

        public Message ReceivedMessage { get; }
    }
}
