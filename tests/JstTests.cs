using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Runs jst.exe as a user does, with Mono and MONO_IOMAP=all, in a new temporary folder.
public class JstTests : IDisposable {
    private readonly string folder = Path.Combine(Path.GetTempPath(), "jst-" + Guid.NewGuid().ToString("N"));

    public JstTests() {
        Directory.CreateDirectory(folder);
    }

    public void Dispose() {
        Directory.Delete(folder, true);
    }

    private void Write(string name, string text) {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, name)));
        File.WriteAllText(Path.Combine(folder, name), text);
    }

    private string Read(string name) {
        return File.ReadAllText(Path.Combine(folder, name));
    }

    private string Jst(params string[] args) {
        string arguments = "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "jst.exe") + "\"";
        foreach (string arg in args) arguments += " \"" + arg + "\"";
        ProcessStartInfo start = new ProcessStartInfo("mono", arguments) {
            WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true,
        };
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
}
