/*
 * These xUnit tests check the program's account handling. Each test gets a fresh install through
 * Shell, types input lines, and then checks the console output and the files in the install
 * folder. A Shell built with a user and password has already run one session that created that
 * account, so later runs start at the login prompt. The tests cover first-start setup, the install
 * check, guest limits, login retries, notes, settings and account deletion.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class AccountTests
{
	[Fact]
	public void FirstStartCreatesAnAccountAfterAskingAgain()
	{
		var shell = new Shell();
		// "maybe" is refused and the question is asked again. "y" then creates the account
		// alice/secret, and "exit" ends the session.
		string output = shell.Run("maybe", "y", "alice", "secret", "exit");
		Assert.Contains("Please answer `y` or `n`", output);
		Assert.Contains("Loading ShellOS v2.1", output);
		Assert.Contains("~/alice/ShellOS/", output);
		string[] userinfo = File.ReadAllLines(shell.Data("Program/userinfo.txt"));
		Assert.Equal("alice", userinfo[0]);
		// The test checks only that the typed password does not appear as-is in the second stored
		// line.
		Assert.DoesNotContain("secret", userinfo[1]);
	}

	[Fact]
	public void IncompleteInstallEndsWithTheFatalError()
	{
		var shell = new Shell();
		// The test expects these two extra files to make the start-up check report an incomplete
		// install before anything loads.
		File.WriteAllText(shell.Data("third.txt"), "");
		File.WriteAllText(shell.Data("fourth.txt"), "");
		string output = shell.Run("n", "exit");
		Assert.Contains("ShellOS SB TERM INCOMPLETE INSTALL", output);
		Assert.Contains("Error: A fatal error occured!", output);
		Assert.DoesNotContain("Loading", output);
	}

	[Fact]
	public void GuestSavesNoNoteAndHasNoSettings()
	{
		var shell = new Shell();
		// A guest's note is not kept, and settings are refused.
		string output = shell.Run("n", "note", "hello", "settings", "", "exit");
		Assert.Contains("~/guest/ShellOS/", output);
		Assert.Contains("You are using a guest account. This will not save", output);
		Assert.Equal("", File.ReadAllText(shell.Data("Documents/sbdoc.txt")));
		Assert.Contains("You can only change settings with an account.", output);
		Assert.DoesNotContain("1. Change Colours", output);
	}

	[Fact]
	public void LogInAsksAgainUntilUsernameAndPasswordMatch()
	{
		// Each prompt repeats until its own answer matches. "alice" is refused and "bob" is
		// accepted, then "bad" is refused and "pw" is accepted, so each prompt appears twice.
		string output = new Shell("bob", "pw").Run("alice", "bob", "bad", "pw", "exit");
		Assert.Equal(2, Regex.Matches(output, "Username\\?: ").Count);
		Assert.Equal(2, Regex.Matches(output, "Password\\?: ").Count);
		Assert.Contains("Welcome to ShellOS", output);
		Assert.Contains("~/bob/ShellOS/", output);
	}

	[Fact]
	public void NoteIsSavedThenShownOrOverwritten()
	{
		var shell = new Shell("bob", "pw");
		// "first" is saved. The second note finds it active and shows it; "maybe" is refused, and
		// "n" keeps it. The third note gets "y", which overwrites it with "second".
		string output = shell.Run("bob", "pw", "note", "first", "note", "maybe", "n", "note", "y", "second", "exit");
		Assert.Contains("There is already a note active.", output);
		Assert.Contains("Please use `y` or `n`", output);
		Assert.Contains("first", output);
		Assert.Equal("second", File.ReadAllText(shell.Data("Documents/sbdoc.txt")));
	}

	[Fact]
	public void SettingsSaveColoursUsernameAndPassword()
	{
		var shell = new Shell("bob", "pw");
		// Option 1, used twice with sub-choices 1 and 2, stores Red and Blue, which the colour
		// file keeps lower-cased. Options 2 and 3 set the username and password. 9 is refused, and
		// 5 returns to the prompt, which now shows carol.
		string output = shell.Run("bob", "pw", "settings", "1", "1", "Red", "1", "2", "Blue", "2", "carol", "3", "pw2", "9", "5", "exit");
		Assert.Equal(new[] { "red", "blue" }, File.ReadAllLines(shell.Data("Program/colour.txt")));
		string[] userinfo = File.ReadAllLines(shell.Data("Program/userinfo.txt"));
		Assert.Equal("carol", userinfo[0]);
		Assert.DoesNotContain("pw2", userinfo[1]);
		Assert.Contains("Please use an available option", output);
		Assert.Contains("~/carol/ShellOS/", output);
		// On a new run, the old password pw is refused and pw2 is accepted, so the password prompt
		// appears twice.
		Assert.Equal(2, Regex.Matches(shell.Run("carol", "pw", "pw2", "exit"), "Password\\?: ").Count);
	}

	[Fact]
	public void DeleteAccountEmptiesItsFilesAndEnds()
	{
		var shell = new Shell("bob", "pw");
		File.WriteAllText(shell.Data("Documents/sbdoc.txt"), "a note");
		// The first 4 is cancelled by "n" after "maybe" is refused. The second 4 is confirmed with
		// "y" and ends the program, so the typed "help" is never answered.
		string output = shell.Run("bob", "pw", "settings", "4", "maybe", "n", "4", "y", "help");
		Assert.Contains("Please use `y` or `n`", output);
		Assert.Equal("", File.ReadAllText(shell.Data("Program/userinfo.txt")));
		Assert.Equal("", File.ReadAllText(shell.Data("Documents/sbdoc.txt")));
		Assert.DoesNotContain("basic calculator", output);
	}
}
