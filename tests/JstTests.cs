/*
 * Each test runs the built jst.exe as a separate Mono process and checks its standard output and
 * the files it writes. xUnit makes a new instance of the class for every test, so the constructor
 * gives each test an empty folder of its own and Dispose deletes it. Write puts template, data and
 * list files there, Jst runs the program in that folder, and Read fetches what it wrote.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Runs jst.exe as a user does, with Mono and MONO_IOMAP=all, in a new temporary folder.
public class JstTests : IDisposable {
    /// <summary>
    /// The "N" format gives the Guid as 32 hex digits with no hyphens, so each instance gets a
    /// folder name of its own.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), "jst-" + Guid.NewGuid().ToString("N"));

    public JstTests() {
        Directory.CreateDirectory(folder);
    }

    public void Dispose() {
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// Parent folders are made first, so names such as "files/report.final.txt" or "sub/gen/g.cs"
    /// can be written in one call.
    /// </summary>
    private void Write(string name, string text) {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, name)));
        File.WriteAllText(Path.Combine(folder, name), text);
    }

    private string Read(string name) {
        return File.ReadAllText(Path.Combine(folder, name));
    }

    /// <summary>
    /// Each argument is wrapped in double quotes so that it stays one argument even if it holds
    /// spaces. Only standard output is captured; it is read to the end before WaitForExit, so a
    /// full pipe cannot hold the child process up.
    /// </summary>
    private string Jst(params string[] args) {
        string arguments = "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "jst.exe") + "\"";
        foreach (string arg in args) arguments += " \"" + arg + "\"";
        ProcessStartInfo start = new ProcessStartInfo("mono", arguments) {
            WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true,
        };
        // MONO_IOMAP=all lets Mono accept backslashes and letter-case differences in paths, which
        // the "files\\*.txt" style specs below depend on.
        start.Environment["MONO_IOMAP"] = "all";
        using (Process process = Process.Start(start)) {
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }
    }

    [Fact]
    public void PrintsUsageWithoutTemplateOrForUnknownOption() {
        string usage = "Trimpath Javascript Tempates used as a code generator\nUsage: jst.exe\n  -t template_file\n"
            + "  {-d dir_spec,dir_spec,...}\n  {-i data_file,data_file,...}\n  -o out_file\n";
        Assert.Equal(usage, Jst());
        Assert.Equal(usage, Jst("-x", "a.xml"));
    }

    [Fact]
    public void RendersTemplateWithNestedIncludesIntoOutTxt() {
        Write("page.t", "#include \"part.t\"\n{for x in [\"a\",\"b\"]}${x|capitalize}{/for} {if 1 > 2}big{else}small{/if} ${\"<b>\"|escape}");
        Write("part.t", "Part #include \"inner.t\"!");
        Write("inner.t", "inner");
        // A successful run prints nothing, and with no -o the result goes to out.txt. The include
        // line is replaced by part.t's text, which includes inner.t in turn, and the newline after
        // the directive is kept.
        Assert.Equal("", Jst("-t", "page.t"));
        Assert.Equal("Part inner!\nAB small &lt;b&gt;", Read("out.txt"));
    }

    [Fact]
    public void StopsIncludingAtTheLimit() {
        // The template includes itself. The expected 101 x's mean that 100 includes were expanded
        // before the limit stopped it, and the last directive is left in the output as plain text.
        Write("self.t", "x#include \"self.t\"");
        Jst("-t", "self.t", "-o", "self.txt");
        Assert.Equal(new string('x', 101) + "#include \"self.t\"", Read("self.txt"));
    }

    [Fact]
    public void ReportsTemplateErrorsAndWritesNoOutput() {
        Write("open.t", "{if x}never closed");
        // Error messages go to standard output. Every failing run here names out.txt, and the
        // check at the end shows that none of them created it.
        Assert.Equal("Error parsing template: unclosed, unmatched statement(s): {if x}\n", Jst("-t", "open.t", "-o", "out.txt"));
        Write("quote.t", "#include \"part.t");
        Assert.Equal("Include is missing closing quote\n", Jst("-t", "quote.t", "-o", "out.txt"));
        Write("lost.t", "#include \"lost-part.t\"");
        Assert.Contains("lost-part.t", Jst("-t", "lost.t", "-o", "out.txt"));
        Assert.Contains("missing.t", Jst("-t", "missing.t", "-o", "out.txt"));
        Assert.False(File.Exists(Path.Combine(folder, "out.txt")));
    }

    [Fact]
    public void TemplatesCallTheHelperFunctions() {
        Write("files/report.final.txt", "12345");
        Write("files/myFile.cs", "x");
        // Fixed to a Monday at 15:04:09, so the expected line shows that h gives 3, hh 03, K 3 and
        // k 16, that d/M gives 7/3, and that the unknown yyy stays as it is. The 1999 and 2000
        // dates likewise show 0:05 giving h 12 and k 01, and noon giving K 0.
        File.SetLastWriteTime(Path.Combine(folder, "files/report.final.txt"), new DateTime(2005, 3, 7, 15, 4, 9));
        Write("page.t", "{var r = files1[0]}{var m = files2[0]}"
            + "${baseName(r)} ${baseNameUpperCase(r)} ${baseNameProperCase(m)} [${lpad(r.Length, 3)}][${rpad(m.Length, 3)}]\n"
            + "${formatDate(r.LastWriteTime, \"yyyy-MM-dd HH:mm:ss yy MMM NNN EE E h a hh K k d/M yyy--\")}\n"
            + "${formatDate(new Date(1999, 11, 31, 0, 5, 0), \"yy h a KK kk\")} ${formatDate(new Date(2000, 0, 1, 12, 0, 0), \"h a K\")}\n"
            + "${left(\"abcde\", 2)}[${left(\"abc\", 0)}]${right(\"abcde\", 2)} ${repeat(\"ab\", 3)}[${space(2)}]"
            + "[${lpad(\"ab\", 5)}][${lpad(\"abcdef\", 3)}][${rpad(\"ab\", 5)}][${rpad(\"abcdef\", 3)}]");
        Assert.Equal("", Jst("-t", "page.t", "-o", "page.txt", "-d", "files\\*.txt,files\\*.cs"));
        // "12345" makes r.Length 5, padded to "  5". baseName cuts report.final.txt at its first
        // dot. Too-long strings are cut: lpad keeps the right end (def) and rpad the left (abc).
        Assert.Equal("report REPORT MyFile [  5][1  ]\n"
            + "2005-03-07 15:04:09 05 March Mar Monday Mon 3 PM 03 3 16 7/3 yyy--\n"
            + "99 12 AM 00 01 12 PM 0\n"
            + "ab[]de ababab[  ][   ab][def][ab   ][abc]", Read("page.txt"));
    }

    [Fact]
    public void ListsFilesOfEachDirectorySpec() {
        Write("sub/a.txt", "a");
        Write("sub/b.dat", "b");
        Write("sub/gen/g.cs", "g");
        Write("page.t", "${files1.length} {for f in files1}${f.Name}{/for}|${files2.length} ${files2[0].Name}|${files3.length} ${files3[0].Name}");
        // With "sub\\*.txt", only a.txt matches. A bare folder, "sub\\gen", lists its file g.cs,
        // and "*.t" matches in the working folder. The lists are numbered files1 to files3 in the
        // order they are given.
        Assert.Equal("", Jst("-t", "page.t", "-o", "page.txt", "-d", "sub\\*.txt,sub\\gen,*.t"));
        Assert.Equal("1 a.txt|1 g.cs|1 page.t", Read("page.txt"));
        // A folder that does not exist is named in the output, and no output file is written.
        Assert.Contains("nosuch", Jst("-t", "page.t", "-o", "none.txt", "-d", "nosuch\\*.txt"));
        Assert.False(File.Exists(Path.Combine(folder, "none.txt")));
    }

    [Fact]
    public void ReadsXmlScriptAndJsonDataFiles() {
        // Attributes become strings, and children become arrays under their tag names, so one note
        // is still read as note[0]. The template reaches the first data file as model and the
        // later ones by position, as data2 to data4.
        Write("Model.xml", "<model name=\"Shop\"><entity name=\"Customer\"><field name=\"Id\" type=\"int\"/></entity>"
            + "<entity name=\"Order\"><field name=\"No\" type=\"long\"/><field name=\"Total\" type=\"decimal\"/></entity><note>Hi</note></model>");
        // Shown as data2: the value of the script's last statement, items, becomes the data.
        Write("list.js", "var items = [\"a\", \"b\"]; items");
        Write("data.json", "{\"name\": \"x\"}");
        Write("list.json", "[3, 4]");
        Write("page.t", "${model.name}|{for e in model.entity}${e.name}:{for f in e.field} ${f.type} ${f.name}{/for};{/for}"
            + "|${model.note[0].text}|${data2.join(\"+\")}|${data3.name}|${data4[1]}");
        Assert.Equal("", Jst("-t", "page.t", "-o", "page.txt", "-i", "Model.xml,list.js,data.json,list.json"));
        Assert.Equal("Shop|Customer: int Id;Order: long No decimal Total;|Hi|a+b|x|4", Read("page.txt"));
    }
}
