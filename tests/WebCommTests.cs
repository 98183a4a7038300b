using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using QuanoRex.Util;
using Xunit;

namespace Tests
{
	public class WebCommTests
	{
		[Fact]
		public async Task EveryAddOnCounterCallReachesTheServer()
		{
			// The constructor reads the base url from the settings through MainWindow (WPF): the test sets it instead.
			QuanoRexWebComm comm = (QuanoRexWebComm)FormatterServices.GetUninitializedObject(typeof(QuanoRexWebComm));
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			string url = "http://localhost:" + ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			comm.BaseWebPage = url;
			using (HttpListener listener = new HttpListener())
			{
				listener.Prefixes.Add(url + "/");
				listener.Start();
				int received = 0;
				Task server = Task.Run(() =>
				{
					for (int i = 0; i < 3; i++)
					{
						HttpListenerContext ctx = listener.GetContext();
						received++;
						byte[] ok = System.Text.Encoding.ASCII.GetBytes("OK");
						ctx.Response.OutputStream.Write(ok, 0, ok.Length);
						ctx.Response.Close();
					}
				});

				for (int i = 0; i < 3; i++)
				{
					Assert.True(comm.IncreaseAddonWebCounter("C Dictionary"));
				}
				Assert.Same(server, await Task.WhenAny(server, Task.Delay(10000)));
				Assert.Equal(3, received);
			}
		}
	}
}
