/*
 * Runs Net.Net.Run in the background with scripted console input and captured console output,
 * talking to it over loopback TCP. In one test the program listens and the test sends to it; in
 * the other the test listens. A third test checks ConsoleIO parsing through the PABCSystem calls.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

// The tests share the process console.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class NetTests
{
	static StringWriter Redirect(string input)
	{
		Net.Net.Initialize();
		// Each test installs its own reader and writer, so output from earlier tests does not
		// appear in the assertions.
		Console.SetIn(new StringReader(input));
		var output = new StringWriter();
		Console.SetOut(output);
		return output;
	}
	
	static int FreePort()
	{
		// Binding to port 0 lets the system pick a free port, which is noted and then released for
		// the program to listen on.
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}
	
	// Returns the sender's address once the receiver has printed the message and closed.
	static string Send(int port, string message)
	{
		// The program may not be listening yet, so connection failures are retried 100 times, 100
		// ms apart. After that the SocketException propagates.
		for (int tries = 0; ; tries++)
		{
			try
			{
				using var client = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 10000 };
				var stream = client.GetStream();
				stream.Write(Encoding.UTF8.GetBytes(message));
				// Reading zero bytes means the receiver closed the connection. The 10-second
				// timeout makes this throw instead of hanging.
				Assert.Equal(0, stream.Read(new byte[1]));
				// Returns the client's local endpoint, which the receiver is expected to print
				// before " --> ".
				return "127.0.0.1:" + ((IPEndPoint)client.Client.LocalEndPoint).Port;
			}
			catch (SocketException) when (tries < 100) { Thread.Sleep(100); }
		}
	}
	
	[Fact]
	public void Receiver_prints_each_message_with_its_sender()
	{
		int port = FreePort();
		var output = Redirect("c\n" + port + "\n");
		Task.Run(Net.Net.Run);
		string first = Send(port, "Привет, мир! A longer message");
		string second = Send(port, "hi");
		string nl = Environment.NewLine;
		Assert.Contains(first + " --> Привет, мир! A longer message" + nl, output.ToString());
		Assert.Contains(second + " --> hi" + nl, output.ToString());
		Assert.Contains("SERVER IN (" + Dns.GetHostName(), output.ToString());
	}
	
	[Fact(Timeout = 20000)]
	public async Task Sender_sends_each_line_on_its_own_connection()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		var output = Redirect("C\n127.0.0.1\n" + port + "\nhello\n");
		var run = Task.Run(Net.Net.Run);
		// ReadToEnd finishes only when the sender closes its connection, so equality shows that
		// the line came alone on one connection.
		using (var client = await listener.AcceptTcpClientAsync())
			Assert.Equal("hello", new StreamReader(client.GetStream(), Encoding.UTF8).ReadToEnd());
		// At the end of its input the sender stops instead of sending empty messages.
		await Assert.ThrowsAsync<EndOfStreamException>(() => run);
		listener.Stop();
		Assert.Contains("Sended!", output.ToString());
	}
	
	[Fact]
	public void Reads_take_numbers_lines_and_characters()
	{
		Redirect("  42 -7\nhello world\nX\n");
		int a = 0, b = 0;
		string s = "";
		char c = ' ';
		PABCSystem.PABCSystem.Read(ref a);
		PABCSystem.PABCSystem.Read(ref b);
		PABCSystem.PABCSystem.Readln();
		PABCSystem.PABCSystem.Read(ref s);
		PABCSystem.PABCSystem.Readln();
		PABCSystem.PABCSystem.Read(ref c);
		Assert.Equal((42, -7, "hello world", 'X'), (a, b, s, c));
		// After 'X' only the buffered newline remains. ReadLexem skips it, reaches end of input
		// and throws.
		Assert.Throws<EndOfStreamException>(() => PABCSystem.PABCSystem.Read(ref a));
	}
}
