/*
 * These xUnit tests cover the shell's commands for a guest. Each run answers "n" at the first
 * start, then types a command and its inputs and checks the console output.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

public class CommandTests
{
	[Fact]
	public void HelpListsTheCommands()
	{
		string output = new Shell().Run("n", "help");
		foreach (string command in new[] { "neofetch", "getFiles", "time", "note", "calc", "settings", "exit" }) {
			// The leading newline and trailing space make each name match only at the start of a
			// help line.
			Assert.Contains("\n" + command + " ", output);
		}
	}

	[Fact]
	public void CalcDoesEachOperationAndRefusesAnUnknownOne()
	{
		// 7 / 2 must show 3.5, not a whole-number result. "%" is not an operation, so the last
		// calc is refused.
		string output = new Shell().Run("n", "calc", "6", "*", "7", "calc", "7", "/", "2", "calc", "2", "+", "3", "calc", "9", "-", "4", "calc", "1", "%", "1");
		Assert.Contains("6 * 7 = 42", output);
		Assert.Contains("7 / 2 = 3.5", output);
		Assert.Contains("2 + 3 = 5", output);
		Assert.Contains("9 - 4 = 5", output);
		Assert.Contains("Please use a valid operation.", output);
	}

	[Fact]
	public void NeofetchShowsVersionBuildAndFolder()
	{
		var shell = new Shell();
		string output = shell.Run("n", "neofetch");
		Assert.Contains("ShellOS SmallBasic v2.1", output);
		Assert.Contains("build1122025sb", output);
		// The trailing newline requires the folder path to end with no separator.
		Assert.Contains("Current Directory: " + shell.Folder + "\n", output);
	}

	[Fact]
	public void TimeShowsTodayAndTheTime()
	{
		string output = new Shell().Run("n", "time");
		Assert.Contains(DateTime.Now.ToShortDateString(), output);
		Assert.Matches("\\d:\\d\\d:\\d\\d", output);
	}

	[Fact]
	public void GetFilesListsFoldersAndFilesOfTheChosenFolder()
	{
		var shell = new Shell();
		// Listed entries have the form "index=path;". After cd moves to the Program folder, "exit"
		// leaves getFiles but not the program, so "help" still answers.
		string output = shell.Run("n", "getFiles", "ls", "files", "cd", shell.Data("Program"), "files", "exit", "help");
		Assert.Contains("=" + shell.Data("Documents") + ";", output);
		Assert.Contains("=" + shell.Data("Program.dll") + ";", output);
		Assert.Contains("=" + shell.Data("Program/userinfo.txt") + ";", output);
		Assert.Contains("basic calculator", output);
	}

	[Fact]
	public void ExitEndsUnknownCommandsAreNamedEmptyLinesPromptAgain()
	{
		// The prompt appears three times: at the start, after the empty line, and after "foo".
		// After "exit", "help" gets no answer.
		string output = new Shell().Run("n", "", "foo", "exit", "help");
		Assert.Contains("Unknown Command `foo`", output);
		Assert.Equal(3, Regex.Matches(output, "~/guest/ShellOS/").Count);
		Assert.DoesNotContain("basic calculator", output);
	}
}
