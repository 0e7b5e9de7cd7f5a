// Stands in for TheTVDB's XML API, which can't be reached from here. TVScout sends its requests
// for www.thetvdb.com and thetvdb.com here as to an HTTP proxy; each is answered by its path from
// series.xml beside this file: the search, a series' full record and, for any banner, blank.jpg.
using System.Net;
using System.Text;
using System.Xml;

string port = args.Length > 0 ? args[0] : "8080";
XmlDocument data = new XmlDocument();
data.Load(Path.Combine(AppContext.BaseDirectory, "series.xml"));
byte[] blank = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "blank.jpg"));

HttpListener listener = new HttpListener();
// "+" takes the proxied requests whatever host they name; a 127.0.0.1 prefix would refuse them.
listener.Prefixes.Add("http://+:" + port + "/");
listener.Start();
Console.WriteLine("TheTVDB stand-in listening on port " + port);
while (true)
{
	HttpListenerContext context = listener.GetContext();
	Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url);
	try
	{
		Answer(context.Request, context.Response);
	}
	catch (Exception ex)
	{
		Console.WriteLine(ex.Message);
		context.Response.StatusCode = 500;
	}
	context.Response.Close();
}

void Answer(HttpListenerRequest request, HttpListenerResponse response)
{
	string[] parts = request.Url!.AbsolutePath.Trim('/').Split('/');
	if (request.Url.AbsolutePath == "/api/GetSeries.php")
	{
		//search: id and name of each series whose name holds the one asked for
		string name = request.QueryString["seriesname"] ?? "";
		XmlDocument reply = NewReply();
		foreach (XmlElement series in data.SelectNodes("/Data/Series")!)
		{
			if (!series["SeriesName"]!.InnerText.Contains(name, StringComparison.OrdinalIgnoreCase))
				continue;
			XmlElement found = reply.CreateElement("Series");
			found.AppendChild(reply.ImportNode(series["id"]!, true));
			found.AppendChild(reply.ImportNode(series["SeriesName"]!, true));
			reply.DocumentElement!.AppendChild(found);
		}
		Send(response, reply);
	}
	else if (parts.Length == 5 && parts[0] == "api" && parts[2] == "series" && parts[4] == "all" && int.TryParse(parts[3], out int id))
	{
		//full record: the Series first, then its episodes; any API key is taken
		XmlNode? series = data.SelectSingleNode("/Data/Series[id=" + id + "]");
		if (series == null)
		{
			response.StatusCode = 404;
			return;
		}
		XmlDocument reply = NewReply();
		reply.DocumentElement!.AppendChild(reply.ImportNode(series, true));
		foreach (XmlNode episode in data.SelectNodes("/Data/Episode[seriesid=" + id + "]")!)
			reply.DocumentElement.AppendChild(reply.ImportNode(episode, true));
		Send(response, reply);
	}
	else if (parts.Length > 1 && parts[0] == "banners")
	{
		response.ContentType = "image/jpeg";
		response.OutputStream.Write(blank);
	}
	else
		response.StatusCode = 404;
}

static XmlDocument NewReply()
{
	XmlDocument reply = new XmlDocument();
	reply.AppendChild(reply.CreateXmlDeclaration("1.0", "UTF-8", null));
	reply.AppendChild(reply.CreateElement("Data"));
	return reply;
}

static void Send(HttpListenerResponse response, XmlDocument reply)
{
	response.ContentType = "text/xml; charset=utf-8";
	using (XmlWriter writer = XmlWriter.Create(response.OutputStream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
		reply.Save(writer);
}
