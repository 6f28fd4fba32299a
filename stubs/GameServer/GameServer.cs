// Stand-in for the game's PHP server, not a rebuild of it: answers the three calls in Main.cs from a
// data folder. CheckConfigVersion.php gives the number in version.txt, UpdateMissionConfig.php gives
// MissionConfig.json, UploadPlayerInfo.php (POST Id, Value) keeps Value in players/<Id>.json and
// answers OK.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

public class GameServer
{
    HttpListener listener = new HttpListener();
    string dataDir;

    public GameServer(int _port, string _dataDir)
    {
        dataDir = _dataDir;
        listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", _port));
    }

    public static int Main(string[] _args)
    {
        int port = 8080;
        string data = Path.Combine(AppContext.BaseDirectory, "data");
        for (int i = 0; i + 1 < _args.Length; i += 2)
        {
            if (_args[i] == "--port") port = int.Parse(_args[i + 1]);
            else if (_args[i] == "--data") data = _args[i + 1];
        }
        GameServer server = new GameServer(port, data);
        server.Start();
        Console.WriteLine("Game server stand-in on http://127.0.0.1:{0}/ with data in {1}", port, Path.GetFullPath(data));
        Task.Delay(-1).Wait();
        return 0;
    }

    public void Start()
    {
        listener.Start();
        Task.Run(Serve);
    }

    public void Stop() { listener.Close(); }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            int status = 200;
            string body;
            try
            {
                body = Answer(ctx.Request);
            }
            catch (Exception e)
            {
                status = e is FileNotFoundException || e is KeyNotFoundException ? 404 : 400;
                body = e.Message;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
    }

    string Answer(HttpListenerRequest _request)
    {
        switch (_request.Url.AbsolutePath)
        {
            case "/CheckConfigVersion.php":
                return File.ReadAllText(Path.Combine(dataDir, "version.txt")).Trim();
            case "/UpdateMissionConfig.php":
                return File.ReadAllText(Path.Combine(dataDir, "MissionConfig.json"));
            case "/UploadPlayerInfo.php":
                string form = new StreamReader(_request.InputStream, Encoding.UTF8).ReadToEnd();
                Dictionary<string, string> fields = new Dictionary<string, string>();
                foreach (string pair in form.Split('&'))
                {
                    string[] kv = pair.Split('=', 2);
                    fields[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : string.Empty;
                }
                string id = fields["Id"];
                if (!Regex.IsMatch(id, "^[A-Za-z0-9_-]+$"))
                {
                    throw new ArgumentException("bad Id");
                }
                Directory.CreateDirectory(Path.Combine(dataDir, "players"));
                File.WriteAllText(Path.Combine(dataDir, "players", id + ".json"), fields["Value"]);
                return "OK";
            default:
                throw new FileNotFoundException("no such call");
        }
    }
}
