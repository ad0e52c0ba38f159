/*
 * A console program that asks for server or client mode and passes text over TCP. The server
 * listens on the entered port, takes one connection at a time, reads a single block of up to 256
 * bytes, prints the sender's endpoint and the UTF-8 text, then closes that connection. The client
 * opens a new connection for every message it sends, which matches the server's
 * one-read-per-connection loop. Main calls Initialize before Run so the runtime is configured
 * before any console input.
 */
using System;
using System.Numerics;
using PABCSystem;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Net
{
  public class ProgramAttribute : System.Attribute
  { }

  [ProgramAttribute]
  public class Net
  {
    public static bool Initialized;
    public static void Start_server()
    {
      PABCSystem.PABCSystem.Write("PORT --> ");
      int port = 0;
      PABCSystem.PABCSystem.Read(ref port);
      PABCSystem.PABCSystem.Readln();
      // IPAddress.Any accepts connections on every local interface.
      var server = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Any, port);
      server.Start();
      PABCSystem.PABCSystem.writeln(
        "SERVER IN ",
        System.Net.Dns.GetHostByName(System.Net.Dns.GetHostName())
      );
      
      byte[] buff_dyn_array = null;
      while (true)
      {
        string message = "";
        System.Net.Sockets.TcpClient Client = server.AcceptTcpClient();
        PABCSystem.PABCSystem.Write(Client.Client.RemoteEndPoint.ToString());
        System.Net.Sockets.NetworkStream stream = Client.GetStream();
        int blocksize = 256;
        // The first pass grows the null array to 256 bytes, and later passes keep that size.
        System.Array.Resize(ref buff_dyn_array, blocksize);
        // One Read returns only what has arrived so far, up to 256 bytes, so a longer message
        // shows only its first chunk. A client that closes without sending gives 0 and an empty
        // message.
        int amount = stream.Read(buff_dyn_array, 0, blocksize);
        // Decoding only the first amount bytes keeps bytes left over from an earlier, longer
        // message out of the text.
        message = Encoding.UTF8.GetString(buff_dyn_array, 0, amount);
        PABCSystem.PABCSystem.writeln(
          " --> ",
          message
        );
        stream.Close();
        Client.Close();
      }
      
    }
    
    public static void Start_client()
    {
      
      string host = "";
      int port = 0;
      PABCSystem.PABCSystem.Write("HOST -->");
      PABCSystem.PABCSystem.Read(ref host);
      PABCSystem.PABCSystem.Readln();
      PABCSystem.PABCSystem.Write("PORT -->");
      PABCSystem.PABCSystem.Read(ref port);
      PABCSystem.PABCSystem.Readln();
      System.Net.Sockets.TcpClient Client;
      string message = "";
      
      while (true)
      {
        Client = new System.Net.Sockets.TcpClient(host, port);
        PABCSystem.PABCSystem.Write("MESSAGE --> ");
        PABCSystem.PABCSystem.Read(ref message);
        PABCSystem.PABCSystem.Readln();
        
        System.Net.Sockets.NetworkStream stream = Client.GetStream();
        byte[] data = System.Text.Encoding.UTF8.GetBytes(message);
        stream.Write(data, 0, PABCSystem.PABCSystem.Length(data));
        PABCSystem.PABCSystem.writeln("Sended!");
        stream.Close();
        Client.Close();
      }
      
    }
    public static void Run()
    {
      PABCSystem.PABCSystem.Write("Net 0.1; Server (S), Client (C) --> ");
      char mode = default(char);
      PABCSystem.PABCSystem.Read(ref mode);
      PABCSystem.PABCSystem.Readln();
      // Only an uppercase 'C' selects the client, so any other character, including 'c', starts
      // the server.
      if (mode == 'C') Start_client(); else
      Start_server();
    }
    
    public static void Initialize()
    {
      // The flag makes repeat calls skip the setup.
      if (!Net.Initialized)
      {
        Net.Initialized = true;
        PABCSystem.PABCSystem.IsConsoleApplication = true;
        PABCSystem.PABCSystem.__CONFIG__.Add("locale", "ru");
        PABCSystem.PABCSystem.__CONFIG__.Add("full_locale", "ru-RU");
        PABCSystem_implementation______.PABCSystem_implementation______.Initialize();
        PABCExtensions_implementation______.PABCExtensions_implementation______.Initialize();
      }
    }
    
    public static void Main()
    {
      Initialize();
      Run();
    }
    
    public static void DoNothing()
    {
    }

  }


}
