/*
 * Round-trips a folder and a single file through Compress, first with an empty password and then
 * with "pw". It checks reading an entry as a stream and full extraction, and that extracting
 * without a password works only when the archive has none.
 */
using System.IO;
using System.Linq;
using Lannera.Script;
using Xunit;

public class CompressTests
{
    [Fact]
    public void CompressZipsAddsAndUnzipsWithAndWithoutAPassword()
    {
        string d = Directory.CreateTempSubdirectory("zip-").FullName, src = Path.Combine(d, "src"), b = Path.Combine(d, "b.txt");
        Directory.CreateDirectory(src);
        File.WriteAllText(Path.Combine(src, "a.txt"), "甲");
        File.WriteAllText(b, "乙");
        foreach (string pw in new[] { "", "pw" })
        {
            string zip = Path.Combine(d, "x" + pw + ".zip"), zip2 = Path.Combine(d, "y" + pw + ".zip"), to = Path.Combine(d, "out" + pw);
            Assert.True(Compress.ZipFile(zip, src, pw));
            Assert.True(Compress.AddZipFile(b, zip, pw));
            Assert.Equal("甲", new StreamReader(Compress.UnZipFileStream("a.txt", zip, pw)).ReadToEnd());
            Assert.True(Compress.UnZipFile(to, zip, pw));
            // The single-file AddZipFile keeps b's directory path inside the archive, so b is read
            // back under the output folder joined with that path; the array overloads below store
            // it as b.txt.
            Assert.Equal("乙", File.ReadAllText(to + "/" + b));
            Assert.Equal(pw == "", Compress.UnZipFile(to + "2", zip));

            Assert.True(Compress.ZipFile(zip2, new[] { b }, pw));
            Assert.True(Compress.AddZipFile(new[] { Path.Combine(src, "a.txt") }, zip2, pw));
            using (var z = Ionic.Zip.ZipFile.Read(zip2)) Assert.Equal(pw != "", z.Entries.All(e => e.UsesEncryption));
            Assert.True(Compress.UnZipFile(to + "3", zip2, pw));
            Assert.Equal("乙", File.ReadAllText(Path.Combine(to + "3", "b.txt")));
            Assert.Equal(pw == "", Compress.UnZipFile(to + "4", zip2));
        }
    }
}
