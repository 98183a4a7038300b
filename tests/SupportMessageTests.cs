using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BelleNex;
using Xunit;

namespace Tests
{
	public class SupportMessageTests
	{
		[Fact]
		public async Task PostedBodyParsesBackIntoItsFieldsAndFiles()
		{
			// Built and sent as SupportEmail.btnSend_Click does: a first body in UTF-8, then a second one in the default encoding.
			PostData pd = new PostData();
			PostData pd2 = new PostData();
			pd.Params.Add(new PostDataParam("name", "Åsa Berg", PostDataParamType.Field));
			pd.Params.Add(new PostDataParam("email", "asa@example.com", PostDataParamType.Field));
			pd.Params.Add(new PostDataParam("attachment3", "SupportPrisaRex.log", "line 1\r\nline 2", PostDataParamType.File));
			pd2.Params.Add(new PostDataParam("attachment5", "note.txt", "user file", PostDataParamType.File));
			byte[] buffer = Encoding.UTF8.GetBytes(pd.GetPostData());
			byte[] buffer2 = Encoding.Default.GetBytes(pd2.GetPostData());

			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			string url = "http://localhost:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
			free.Stop();
			using (HttpListener listener = new HttpListener())
			{
				listener.Prefixes.Add(url);
				listener.Start();
				HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url + "webif/SendEmail.php");
				req.Method = "POST";
				req.ContentType = "multipart/form-data; boundary=" + PostData.boundary;
				req.ContentLength = buffer.Length + (long)buffer2.Length;
				Task<WebResponse> sent = Task.Run(() =>
				{
					using (Stream stream = req.GetRequestStream())
					{
						stream.Write(buffer, 0, buffer.Length);
						stream.Write(buffer2, 0, buffer2.Length);
					}
					return req.GetResponse();
				});

				HttpListenerContext ctx = listener.GetContext();
				string body;
				using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
				{
					body = reader.ReadToEnd();
				}
				string contentType = ctx.Request.ContentType;
				ctx.Response.Close();
				(await sent).Close();

				Dictionary<string, string[]> parts = Parse(body, contentType);
				Assert.Equal("Åsa Berg", parts["name"][1]);
				Assert.Equal("asa@example.com", parts["email"][1]);
				Assert.Equal(new[] { "SupportPrisaRex.log", "line 1\r\nline 2" }, parts["attachment3"]);
				Assert.Equal(new[] { "note.txt", "user file" }, parts["attachment5"]);
				Assert.EndsWith("--" + PostData.boundary + "--\r\n", body);
			}
		}

		// Reads form-data parts as the web script's PHP does: every boundary line starts a part, also after a closing one.
		private static Dictionary<string, string[]> Parse(string body, string contentType)
		{
			string boundary = Regex.Match(contentType, "boundary=(.+)").Groups[1].Value;
			Dictionary<string, string[]> parts = new Dictionary<string, string[]>();
			foreach (Match m in Regex.Matches(body, "--" + Regex.Escape(boundary) + "\r\nContent-Disposition: form-data; name=\"([^\"]*)\"(?:; filename=\"([^\"]*)\")?\r\n(?:Content-Type: [^\r]*\r\n)?\r\n(.*?)\r\n(?=--" + Regex.Escape(boundary) + ")", RegexOptions.Singleline))
			{
				parts[m.Groups[1].Value] = new[] { m.Groups[2].Success ? m.Groups[2].Value : null, m.Groups[3].Value };
			}
			return parts;
		}
	}
}
