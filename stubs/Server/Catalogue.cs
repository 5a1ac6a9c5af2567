// Stand-in for the app's server: the book catalogue, its covers and its lesson archives.
using ZLibStream = System.IO.Compression.ZLibStream;
using CompressionLevel = System.IO.Compression.CompressionLevel;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Ionic.Zip;

public record Lesson(string Name, string Py, string Game, string Zi);
public record Volume(string Name, string Price, Lesson[] Lessons);
public record Book(string Name, string Intro, Volume[] Volumes);

public static class Catalogue
{
    public const string Password = "ZIP_PASSWORD";
    public static readonly string[] Parts = { "认字", "游戏", "阅读" };
    public static Book[] Books;
    public static string CoverDir, BundleDir;
    // Name as the app sends it ("book|volume", "book|volume|lesson|认字", ...) -> file.
    public static readonly Dictionary<string, string> Covers = new(), Bundles = new();

    public static void Load(string data)
    {
        byte[] json = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "catalogue.json"));
        Books = JsonSerializer.Deserialize<Book[]>(json);
        CoverDir = Path.Combine(data, "covers");
        BundleDir = Path.Combine(data, "bundles");
        string stamp = Path.Combine(BundleDir, "catalogue.md5"), hash = Md5(json);
        if (File.Exists(stamp) && File.ReadAllText(stamp) != hash) Directory.Delete(BundleDir, true);
        Directory.CreateDirectory(BundleDir);
        foreach (var b in Books)
            foreach (var v in b.Volumes)
            {
                string vn = b.Name + "|" + v.Name;
                Cover(vn, Path.Combine(b.Name, v.Name + ".png"));
                foreach (var l in v.Lessons)
                {
                    string ln = vn + "|" + l.Name, dir = Path.Combine(b.Name, v.Name, l.Name);
                    Cover(ln, dir + ".png");
                    Cover(ln + "|认字", Path.Combine(dir, "认字.png"));
                    Cover(ln + "|游戏", Path.Combine(dir, "游戏.png"));
                    for (int i = 0; i < 3; i++)
                    {
                        string f = Path.Combine(BundleDir, dir, Parts[i] + ".zip");
                        Bundles[ln + "|" + Parts[i]] = f;
                        if (!File.Exists(f)) Write(f, Zip(Entries(l, i)));
                    }
                }
            }
        File.WriteAllText(stamp, hash);
    }

    static void Cover(string name, string rel)
    {
        string f = Covers[name] = Path.Combine(CoverDir, rel);
        if (!File.Exists(f)) Write(f, Png(Colour(name)));
    }

    // Archive layout read by ThreadManager: 认字 and 阅读 hold Num/<n> entries, one per part, and
    // parts RenZi<n>/ or YueDu<n>/ that unpack into RenZi/ or YueDu/; 游戏 holds YouXi/game.scene, the
    // game bundle: the game manager's name, then the lesson's characters, one a line.
    static IEnumerable<(string, byte[])> Entries(Lesson l, int part)
    {
        var zi = l.Zi.Split('|');
        var vids = zi.Select(z => z.Substring(1)).ToArray();
        if (part == 0)
        {
            for (int n = 1; n <= 3; n++) yield return ("Num/" + n, Utf("RenZi" + n));
            yield return ("RenZi1/ZiData.txt", Utf(string.Join("|", zi.Select(z => z.Substring(0, 1)))));
            yield return ("RenZi1/VideoData.txt", Utf(string.Join("|", vids)));
            yield return ("RenZi1/clips", Utf(string.Concat(vids.Select(v => v + "Clip\n"))));
            foreach (var v in vids)
            {
                yield return ("RenZi2/" + v + ".mp4", Utf("60"));
                yield return ("RenZi3/" + v + "IconC.png", Png(Colour(v)));
                yield return ("RenZi3/" + v + "IconH.png", Png(new byte[] { 160, 160, 160 }));
            }
        }
        else if (part == 1) yield return ("YouXi/game.scene", Utf(l.Game + "\n" + string.Concat(zi.Select(z => z[0] + "\n"))));
        else
        {
            for (int n = 1; n <= 2; n++) yield return ("Num/" + n, Utf("YueDu" + n));
            yield return ("YueDu1/" + l.Py + "K.mp4", Utf("90"));
            yield return ("YueDu2/" + l.Py + "M.mp4", Utf("150"));
        }
    }

    static byte[] Zip(IEnumerable<(string Name, byte[] Data)> entries)
    {
        using var zip = new ZipFile(Encoding.UTF8) { Password = Password };
        foreach (var e in entries) zip.AddEntry(e.Name, e.Data);
        var ms = new MemoryStream();
        zip.Save(ms);
        return ms.ToArray();
    }

    static byte[] Utf(string s) => Encoding.UTF8.GetBytes(s);

    static void Write(string f, byte[] data)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(f));
        File.WriteAllBytes(f, data);
    }

    public static string Md5(byte[] data) => Convert.ToHexStringLower(MD5.HashData(data));

    static byte[] Colour(string name) => MD5.HashData(Utf(name))[..3].Select(c => (byte)(c / 2 + 96)).ToArray();

    // A 4x4 single-colour RGB PNG.
    static byte[] Png(byte[] rgb)
    {
        var raw = new byte[4 * 13];
        for (int i = 0; i < raw.Length; i++) raw[i] = i % 13 == 0 ? (byte)0 : rgb[(i % 13 - 1) % 3];
        var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        Chunk(png, "IHDR", new byte[] { 0, 0, 0, 4, 0, 0, 0, 4, 8, 2, 0, 0, 0 });
        Chunk(png, "IDAT", z.ToArray());
        Chunk(png, "IEND", Array.Empty<byte>());
        return png.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        byte[] body = [.. Encoding.ASCII.GetBytes(type), .. data];
        uint crc = 0xFFFFFFFF;
        foreach (byte b in body)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
        }
        Be(s, (uint)data.Length);
        s.Write(body);
        Be(s, ~crc);
    }

    static void Be(Stream s, uint v) => s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
}
