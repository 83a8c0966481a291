using System;
using System.Diagnostics;
using System.IO;

// The built program, copied as a user installs it into a fresh folder whose path holds no 4
// (the install check refuses one), and run with typed lines on standard input.
internal sealed class Shell
{
	public readonly string Folder = Path.Combine(Path.GetTempPath(), "shell-" + Guid.NewGuid().ToString("N").Replace('4', 'x'));

	// With a user, the program first creates that account, as on a first start.
	public Shell(string user = null, string password = null)
	{
		Directory.CreateDirectory(Folder);
		File.Copy(Path.Combine(AppContext.BaseDirectory, "Program.dll"), Data("Program.dll"));
		File.Copy(Path.Combine(AppContext.BaseDirectory, "Program.runtimeconfig.json"), Data("Program.runtimeconfig.json"));
		foreach (string folder in new[] { "Program", "Documents" }) {
			Directory.CreateDirectory(Data(folder));
			foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, folder))) {
				File.Copy(file, Data(Path.Combine(folder, Path.GetFileName(file))));
			}
		}
		if (user != null) {
			Run("y", user, password, "exit");
		}
	}

	public string Data(string name)
	{
		return Path.Combine(Folder, name);
	}

	// Types the lines, then closes the input, which ends the program as closing its window does.
	public string Run(params string[] lines)
	{
		var start = new ProcessStartInfo("dotnet", "\"" + Data("Program.dll") + "\"") { RedirectStandardInput = true, RedirectStandardOutput = true };
		using (Process process = Process.Start(start)) {
			var output = process.StandardOutput.ReadToEndAsync();
			foreach (string line in lines) {
				process.StandardInput.WriteLine(line);
			}
			process.StandardInput.Close();
			if (!process.WaitForExit(60000)) {
				process.Kill();
			}
			return output.Result;
		}
	}
}
