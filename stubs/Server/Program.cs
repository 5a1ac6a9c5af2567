// Stand-in for the app's server: accounts, sessions, catalogue, purchases and downloads.
// Settings: SERVER_PORT (default 8780), SERVER_DATA (default ./server-data), SERVER_BUNDLE_RATE
// (bytes a second for lesson archives, as on a slow network; unset: at once).
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;

string port = Environment.GetEnvironmentVariable("SERVER_PORT") ?? "8780";
string data = Path.GetFullPath(Environment.GetEnvironmentVariable("SERVER_DATA") ?? "server-data");
string userDir = Path.Combine(data, "users");
Directory.CreateDirectory(userDir);
Catalogue.Load(data);

var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, IncludeFields = true };
var gate = new object();

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseUrls("http://127.0.0.1:" + port);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();

string UserFile(string phone) => Regex.IsMatch(phone ?? "", @"^\d{1,20}$") ? Path.Combine(userDir, phone + ".json") : null;

User Get(string phone)
{
    string f = UserFile(phone);
    return f != null && File.Exists(f) ? JsonSerializer.Deserialize<User>(File.ReadAllText(f), json) : null;
}

void Put(string phone, User u)
{
    string f = UserFile(phone);
    File.WriteAllText(f + ".tmp", JsonSerializer.Serialize(u, json));
    File.Move(f + ".tmp", f, true);
}

object State(bool ok, string info) => new { State = ok ? "Gen" : "Err", Info = info };

// Every form endpoint: read the form, run the handler under one lock, answer JSON unless it
// already made a result.
void Form(string path, Func<IFormCollection, object> handler) => app.Map(path, async (HttpRequest r) =>
{
    var f = r.HasFormContentType ? await r.ReadFormAsync() : FormCollection.Empty;
    object o;
    lock (gate) o = handler(f);
    return o as IResult ?? Results.Text(JsonSerializer.Serialize(o, json), "application/json; charset=utf-8");
});

Form("/register", f =>
{
    string phone = f["PhoneNumber"], pw = f["PassWord"];
    if (UserFile(phone) == null || string.IsNullOrEmpty(pw)) return State(false, "手机号或密码无效");
    if (Get(phone) != null) return State(false, "该手机号已注册");
    Put(phone, new User { PassWord = pw, Province = f["Province"], City = f["City"], County = f["County"], Distributor = f["Distributor"] });
    return State(true, "注册成功");
});

Form("/login", f =>
{
    var u = Get(f["PhoneNumber"]);
    if (u == null) return State(false, "账号不存在，请先注册");
    return string.Equals(u.PassWord, f["PassWord"], StringComparison.OrdinalIgnoreCase) ? State(true, "登录成功") : State(false, "密码错误");
});

Form("/changepw", f =>
{
    string phone = f["PhoneNumber"], old = f["OldOne"], pw = f["NewOne"];
    var u = Get(phone);
    if (u == null) return State(false, "账号不存在");
    if (old != null && !string.Equals(u.PassWord, old, StringComparison.OrdinalIgnoreCase)) return State(false, "旧密码不正确");
    if (string.IsNullOrEmpty(pw)) return State(false, "新密码为空");
    u.PassWord = pw;
    Put(phone, u);
    return State(true, "密码修改成功");
});

Form("/userinfo", f =>
{
    var u = Get(f["PhoneNumber"]) ?? new User();
    return new { u.Province, u.City, u.County };
});

Form("/overridelogincheck", f =>
{
    string phone = f["PhoneNumber"];
    var u = Get(phone);
    if (u == null) return State(false, "账号不存在");
    u.Session = f["LoginChars"];
    Put(phone, u);
    return State(true, "已登录");
});

Form("/duallogincheck", f =>
{
    string phone = f["PhoneNumber"], device = f["LoginChars"];
    var u = Get(phone);
    if (u == null) return State(false, "账号不存在");
    if (string.IsNullOrEmpty(u.Session))
    {
        u.Session = device;
        Put(phone, u);
    }
    return u.Session == device ? State(true, "已登录") : State(false, "账号在其他设备登录");
});

// The catalogue's update stamp: changes whenever a cover file is added, removed or changed.
app.Map("/checkclassindex", () =>
{
    var files = Directory.GetFiles(Catalogue.CoverDir, "*", SearchOption.AllDirectories).Order(StringComparer.Ordinal);
    string list = string.Concat(files.Select(p => $"{Path.GetRelativePath(Catalogue.CoverDir, p)}|{new FileInfo(p).Length}|{File.GetLastWriteTimeUtc(p).Ticks}\n"));
    return Results.Text(Catalogue.Md5(System.Text.Encoding.UTF8.GetBytes(list)));
});

// isbought at every level is the date of the latest purchase covering it ("yyyy-M-d"), or "".
Form("/updaterecord", f =>
{
    var buys = Get(f["PhoneNumber"])?.Buys ?? new List<Buy>();
    string Date(string name, string parent)
    {
        var dates = buys.Where(b => b.Name == name).Select(b => b.Date).Append(parent).Where(d => d != "");
        return dates.OrderByDescending(d => DateTime.ParseExact(d, "yyyy-M-d", CultureInfo.InvariantCulture)).FirstOrDefault() ?? "";
    }
    return new
    {
        Intro = Catalogue.Books.Select(b => b.Intro),
        Content = Catalogue.Books.Select(b =>
        {
            string bd = Date(b.Name, "");
            return new
            {
                b.Name,
                Content = b.Volumes.Select(v =>
                {
                    string vd = Date(b.Name + "|" + v.Name, bd);
                    return new
                    {
                        v.Name,
                        Content = v.Lessons.Select(l =>
                        {
                            string ld = Date(b.Name + "|" + v.Name + "|" + l.Name, vd);
                            return new { l.Name, Content = Catalogue.Parts.Select(p => new { Name = p, isbought = ld }), isbought = ld };
                        }),
                        isbought = vd
                    };
                }),
                isbought = bd
            };
        })
    };
});

Form("/getprice", f =>
{
    var n = ((string)f["Name"] ?? "").Split('|');
    var v = Catalogue.Books.FirstOrDefault(b => b.Name == n[0])?.Volumes.FirstOrDefault(v => n.Length == 2 && v.Name == n[1]);
    return new { Price = v?.Price ?? "0" };
});

Form("/getcover", f =>
    Catalogue.Covers.TryGetValue(f["Name"].ToString(), out var p) && File.Exists(p) ? Results.File(p, "image/png") : Results.NotFound());

Form("/buy", f =>
{
    string phone = f["PhoneNumber"], name = f["Name"];
    var u = Get(phone);
    if (u == null) return State(false, "账号不存在");
    var n = (name ?? "").Split('|');
    var b = Catalogue.Books.FirstOrDefault(b => b.Name == n[0]);
    var v = n.Length > 1 ? b?.Volumes.FirstOrDefault(v => v.Name == n[1]) : null;
    bool known = n.Length == 1 ? b != null : n.Length == 2 ? v != null : n.Length == 3 && v != null && v.Lessons.Any(l => l.Name == n[2]);
    if (!known) return State(false, "没有这本书");
    u.Buys.Add(new Buy(name, f["Price"], DateTime.Now.ToString("yyyy-M-d", CultureInfo.InvariantCulture), f["DeviceID"]));
    Put(phone, u);
    return State(true, "购买成功");
});

Form("/getbundleinfo", f =>
{
    if (!Catalogue.Bundles.TryGetValue(f["Name"].ToString(), out var p)) return Results.NotFound();
    byte[] zip = File.ReadAllBytes(p);
    return new { Size = zip.Length.ToString(), Verify = Catalogue.Md5(zip) };
});

// The app posts to /getbundle<book>/<volume>/<lesson>/ (no slash after "getbundle"); Name picks
// the archive and StartPos the first byte sent, so a paused download resumes.
app.MapFallback(async (HttpContext c) =>
{
    if (!c.Request.Path.Value.StartsWith("/getbundle") || !c.Request.HasFormContentType) return Results.NotFound();
    var f = await c.Request.ReadFormAsync();
    if (!Catalogue.Bundles.TryGetValue(f["Name"].ToString(), out var p)) return Results.NotFound();
    byte[] zip = File.ReadAllBytes(p);
    long.TryParse(f["StartPos"], out long start);
    byte[] rest = zip[(int)Math.Clamp(start, 0, zip.Length)..];
    int.TryParse(Environment.GetEnvironmentVariable("SERVER_BUNDLE_RATE"), out int rate);
    if (rate <= 0) return Results.Bytes(rest, "application/octet-stream");
    c.Response.ContentLength = rest.Length;
    for (int i = 0, n = Math.Max(1, rate / 10); i < rest.Length; i += n)
    {
        await c.Response.Body.WriteAsync(rest.AsMemory(i, Math.Min(n, rest.Length - i)));
        await c.Response.Body.FlushAsync();
        await Task.Delay(100);
    }
    return Results.Empty;
});

Console.WriteLine($"Server stand-in on http://127.0.0.1:{port}, data in {data}");
app.Run();

public class User
{
    public string PassWord, Province, City, County, Distributor, Session;
    public List<Buy> Buys = new();
}

public record Buy(string Name, string Price, string Date, string DeviceID);
