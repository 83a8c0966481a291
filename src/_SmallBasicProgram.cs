/*
 * Runs a text-window shell. On start it reads the saved username, password hash and colours from
 * files under the program's Program folder and shows a timed loading screen. It then creates an
 * account, offers a guest session or requires a login before entering a command loop. All state
 * lives in static Primitive fields used by the single _Main method, so values such as usern,
 * accstat and cd persist between commands. Settings and notes write back to the same files that
 * startup reads, so changes survive a restart.
 */
using System;
using Microsoft.SmallBasic;
using Microsoft.SmallBasic.Library;
using Microsoft.SmallBasic.Library.Internal;
using System.Security.Cryptography;

internal sealed class _SmallBasicProgram
{
	private static Microsoft.SmallBasic.Library.Primitive version;
	private static Microsoft.SmallBasic.Library.Primitive accstat;
	private static Microsoft.SmallBasic.Library.Primitive dir;
	private static Microsoft.SmallBasic.Library.Primitive userinfo;
	private static Microsoft.SmallBasic.Library.Primitive usern;
	private static Microsoft.SmallBasic.Library.Primitive passw;
	private static Microsoft.SmallBasic.Library.Primitive loads;
	private static Microsoft.SmallBasic.Library.Primitive finstb;
	private static Microsoft.SmallBasic.Library.Primitive finstb2;
	private static Microsoft.SmallBasic.Library.Primitive cacc;
	private static Microsoft.SmallBasic.Library.Primitive user;
	private static Microsoft.SmallBasic.Library.Primitive pass;
	private static Microsoft.SmallBasic.Library.Primitive usernput;
	private static Microsoft.SmallBasic.Library.Primitive passnput;
	private static Microsoft.SmallBasic.Library.Primitive input;
	private static Microsoft.SmallBasic.Library.Primitive n;
	private static Microsoft.SmallBasic.Library.Primitive o;
	private static Microsoft.SmallBasic.Library.Primitive nt;
	private static Microsoft.SmallBasic.Library.Primitive note;
	private static Microsoft.SmallBasic.Library.Primitive onote;
	private static Microsoft.SmallBasic.Library.Primitive sinput;
	private static Microsoft.SmallBasic.Library.Primitive colour;
	private static Microsoft.SmallBasic.Library.Primitive ncolour;
	private static Microsoft.SmallBasic.Library.Primitive del;
	private static Microsoft.SmallBasic.Library.Primitive getfinput;
	private static Microsoft.SmallBasic.Library.Primitive cd;
	
	// A password is kept as "salt:hash": a new random salt, or the salt of the kept value that a typed password is checked against.
	private static Microsoft.SmallBasic.Library.Primitive HashPassword(Microsoft.SmallBasic.Library.Primitive password, Microsoft.SmallBasic.Library.Primitive kept)
	{
		// The salt is everything before the first colon of the kept value. With no colon, as for
		// the empty string passed when setting a password, a fresh 32-character hex salt is drawn,
		// so each stored password gets its own salt.
		string salt = kept.ToString().Contains(':') ? kept.ToString().Split(':')[0] : RandomNumberGenerator.GetHexString(32);
		// PBKDF2 with SHA-256, 600000 iterations and a 32-byte key gives 64 hex characters, so a
		// stored line is 32 salt characters, a colon and 64 hash characters. Hashing the same
		// password with the same kept value reproduces that line exactly, which the login
		// comparison relies on.
		return salt + ":" + Convert.ToHexString(Rfc2898DeriveBytes.Pbkdf2(password.ToString(), System.Text.Encoding.UTF8.GetBytes(salt), 600000, HashAlgorithmName.SHA256, 32));
	}
	
	internal static void _Main()
	{
		SmallBasicApplication.BeginProgram();
		version = 2.1;
		TextWindow.Title = "ShellOS SB v" + version;
		// accstat stays 0 for a real account and becomes "guest" only when account creation is
		// declined; the note and settings commands check this value.
		accstat = 0;
		dir = Program.Directory;
		userinfo = dir + "\\Program\\userinfo.txt";
		usern = File.ReadLine(userinfo,1);
		passw = File.ReadLine(userinfo,2);
		loads = 0;
		// Both listings of the program directory are searched for the text "4" below; if either
		// contains it anywhere, an error is shown and the program ends before loading.
		finstb = File.GetFiles(dir);
		finstb2 = File.GetDirectories(dir);
		TextWindow.BackgroundColor = File.ReadLine(dir + "\\Program\\colour.txt",2);
		TextWindow.ForegroundColor = File.ReadLine(dir + "\\Program\\colour.txt",1);
		TextWindow.Clear();
		if ((Text.IsSubText(finstb, "4")) || (Text.IsSubText(finstb2, "4"))) {
			TextWindow.WriteLine("ShellOS SB TERM INCOMPLETE INSTALL");
			GraphicsWindow.Hide();
			GraphicsWindow.ShowMessage("A fatal error occured! Launch `debug.exe` for more information.","Error");
			Program.End();
			GraphicsWindow.Hide();
		}
		// Three passes of four half-second dots, so the loading screen lasts about six seconds.
		while (loads < 3) {
			TextWindow.Clear();
			TextWindow.WriteLine(dir);
			TextWindow.WriteLine("Loading ShellOS v" + version);
			TextWindow.Write(".");
			Program.Delay(500);
			TextWindow.Write(".");
			Program.Delay(500);
			TextWindow.Write(".");
			Program.Delay(500);
			TextWindow.Write(".");
			Program.Delay(500);
			loads = loads + 1;
		}
		// An empty userinfo file, as left by account deletion, means no account exists and leads
		// to creation or a guest session.
		if (File.ReadContents(userinfo) == "") {
			while (true) {
				TextWindow.Clear();
				TextWindow.WriteLine("You do not have a current account. Would you like to create one? (y/n)");
				cacc = TextWindow.Read();
				if (cacc == "y") {
					TextWindow.WriteLine("Enter a Username");
					user = TextWindow.Read();
					TextWindow.WriteLine("Enter a Password");
					pass = TextWindow.Read();
					File.WriteLine(userinfo,1,user);
					// Passing an empty kept value makes HashPassword pick a new salt.
					File.WriteLine(userinfo,2,HashPassword(pass,""));
					usern = File.ReadLine(userinfo,1);
					passw = File.ReadLine(userinfo,2);
					accstat = 0;
					break;
				}
				else if (cacc == "n") {
					// Guest mode sets no password, and nothing about the guest is written to
					// userinfo.
					accstat = "guest";
					usern = "guest";
					break;
				}
				else {
					TextWindow.WriteLine("Please answer `y` or `n`");
				}
			}
		}
		else {
			while (true) {
				TextWindow.Clear();
				TextWindow.Write("Username?: ");
				usernput = TextWindow.Read();
				if (usernput == File.ReadLine(userinfo,1)) {
					while (true) {
						TextWindow.WriteLine("");
						TextWindow.Write("Password?: ");
						passnput = TextWindow.Read();
						// The stored line supplies its own salt to HashPassword, so a correct
						// password yields a string equal to the stored line.
						if (HashPassword(passnput,File.ReadLine(userinfo,2)) == File.ReadLine(userinfo,2)) {
							break;
						}
					}
					break;
				}
			}
		}
		// Three nested loops: the inner one reads commands, and breaking it reprints the help hint
		// in the middle loop; setting home before breaking also leaves the middle loop, so the
		// outer one clears the screen and shows the welcome again.
		while (true) {
			TextWindow.Clear();
			TextWindow.WriteLine("Welcome to ShellOS");
			// home is reset on every return to the welcome screen.
			bool home = false;
			while (true) {
				TextWindow.WriteLine("Type `help` for Help");
				while (true) {
					TextWindow.WriteLine("");
					TextWindow.Write("~/" + usern + "/ShellOS/");
					input = TextWindow.Read();
					if (input == "help") {
						TextWindow.WriteLine("");
						TextWindow.WriteLine("neofetch -   displays OS info");
						TextWindow.WriteLine("getFiles -   advanced file reciever");
						TextWindow.WriteLine("time     -   displays current time");
						TextWindow.WriteLine("note     -   basic notepad");
						TextWindow.WriteLine("calc     -   basic calculator");
						TextWindow.WriteLine("settings -   settings");
						TextWindow.WriteLine("exit     -   close terminal");
					}
					else if (input == "calc") {
						while (true) {
							TextWindow.WriteLine("");
							TextWindow.WriteLine("First Number?");
							TextWindow.Write("~/" + usern + "/ShellOS/calc/ ");
							n = TextWindow.Read();
							TextWindow.WriteLine("Operation? (+*/-)");
							TextWindow.Write("~/" + usern + "/ShellOS/calc/ ");
							o = TextWindow.Read();
							TextWindow.WriteLine("Second Number?");
							TextWindow.Write("~/" + usern + "/ShellOS/calc/ ");
							nt = TextWindow.Read();
							// Only these four operator strings end the calculator; any other
							// prints a warning and asks for all three values again.
							if (o == "+") {
								TextWindow.WriteLine("");
								TextWindow.Write(n + " + ");
								TextWindow.Write(nt + " = ");
								// Small Basic addition sums when both inputs are numbers, so 2 and
								// 3 give 5; otherwise the two texts are joined.
								TextWindow.Write(n + nt);
								break;
							}
							else if (o == "-") {
								TextWindow.WriteLine("");
								TextWindow.Write(n + " - ");
								TextWindow.Write(nt + " = ");
								TextWindow.Write(n - nt);
								break;
							}
							else if (o == "*") {
								TextWindow.WriteLine("");
								TextWindow.Write(n + " * ");
								TextWindow.Write(nt + " = ");
								TextWindow.Write(n * nt);
								break;
							}
							else if (o == "/") {
								TextWindow.WriteLine("");
								TextWindow.Write(n + " / ");
								TextWindow.Write(nt + " = ");
								TextWindow.Write(n / nt);
								break;
							}
							else {
								TextWindow.WriteLine("Please use a valid operation.");
							}
						}
					}
					else if (input == "neofetch") {
						TextWindow.WriteLine("ShellOS SmallBasic v" + version);
						TextWindow.WriteLine("build1122025sb");
						TextWindow.WriteLine("Current Directory: " + dir);
						TextWindow.WriteLine("Download ShellOS full release on Github");
					}
					else if (input == "exit") {
						Program.End();
					}
					else if (input == "note") {
						// The note lives in Documents\sbdoc.txt under the program directory; a
						// non-empty file triggers the overwrite question, and answering n prints
						// it instead.
						note = File.ReadContents(dir + "\\Documents\\sbdoc.txt");
						if (note != "") {
							while (true) {
								TextWindow.WriteLine("There is already a note active. Do you wish to overwrite? (y/n)");
								onote = TextWindow.Read();
								if (onote == "y") {
									break;
								}
								else if (onote == "n") {
									TextWindow.WriteLine(note);
									break;
								}
								else {
									TextWindow.WriteLine("Please use `y` or `n`");
								}
							}
						}
						else {
							// With no saved note, writing proceeds at once as if overwrite had
							// been confirmed.
							onote = "y";
						}
						if (onote == "y") {
							if (accstat == "guest") {
								TextWindow.WriteLine("You are using a guest account. This will not save");
							}
							TextWindow.Write("~/" + usern + "/ShellOS/notes/ ");
							note = TextWindow.Read();
							// A guest's note is read but never written; for an account the file is
							// replaced and File.LastError is then printed.
							if (accstat != "guest") {
								File.WriteContents(dir + "\\Documents\\sbdoc.txt",note);
								TextWindow.WriteLine(File.LastError);
							}
						}
					}
					else if (input == "settings") {
						TextWindow.Clear();
						if (accstat == "guest") {
							TextWindow.WriteLine("You can only change settings with an account.");
							// Read here only waits for Enter before returning to the welcome
							// screen.
							TextWindow.Read();
							home = true;
							break;
						}
						else while (true) {
							TextWindow.Clear();
							sinput = 0;
							TextWindow.WriteLine("1. Change Colours");
							TextWindow.WriteLine("2. Change Username");
							TextWindow.WriteLine("3. Change Password");
							TextWindow.WriteLine("4. Delete Account");
							TextWindow.WriteLine("5. Back");
							sinput = TextWindow.Read();
							if (sinput == "1") {
								while (true) {
									TextWindow.WriteLine("1. Text Colour");
									TextWindow.WriteLine("2. Background Colour");
									TextWindow.WriteLine("3. Back");
									sinput = TextWindow.Read();
									if (sinput == "1") {
										TextWindow.WriteLine("White");
										TextWindow.WriteLine("Grey");
										TextWindow.WriteLine("Black");
										TextWindow.WriteLine("Red");
										TextWindow.WriteLine("Yellow");
										TextWindow.WriteLine("Green");
										TextWindow.WriteLine("Blue");
										TextWindow.WriteLine("Magenta");
										colour = TextWindow.Read();
										// The input is lowercased before it is applied and saved,
										// so "Red" and "red" store the same value.
										ncolour = Text.ConvertToLowerCase(colour);
										TextWindow.ForegroundColor = ncolour;
										TextWindow.Clear();
										File.WriteLine(dir + "\\Program\\colour.txt",1,ncolour);
										break;
									}
									else if (sinput == "2") {
										TextWindow.WriteLine("White");
										TextWindow.WriteLine("Grey");
										TextWindow.WriteLine("Black");
										TextWindow.WriteLine("Red");
										TextWindow.WriteLine("Yellow");
										TextWindow.WriteLine("Green");
										TextWindow.WriteLine("Blue");
										TextWindow.WriteLine("Magenta");
										colour = TextWindow.Read();
										ncolour = Text.ConvertToLowerCase(colour);
										TextWindow.BackgroundColor = ncolour;
										TextWindow.Clear();
										File.WriteLine(dir + "\\Program\\colour.txt",2,ncolour);
										break;
									}
									else if (sinput == "3") {
										break;
									}
									else {
										TextWindow.WriteLine("Please use an available option");
									}
								}
							}
							else if (sinput == "2") {
								TextWindow.WriteLine("");
								TextWindow.Write("Username: ");
								usern = TextWindow.Read();
								File.WriteLine(userinfo,1,usern);
							}
							else if (sinput == "3") {
								TextWindow.WriteLine("");
								TextWindow.Write("Password: ");
								passw = TextWindow.Read();
								// The file gets a freshly salted hash of the new password, while
								// passw keeps the typed text in memory.
								File.WriteLine(userinfo,2,HashPassword(passw,""));
							}
							else if (sinput == "4") {
								while (true) {
									TextWindow.WriteLine("Are you sure you want to delete all information associated to this account?");
									del = TextWindow.Read();
									if (del == "y") {
										// Emptying userinfo sends the next start into account
										// creation; the saved note is cleared too before the
										// program ends.
										File.WriteContents(userinfo,"");
										File.WriteContents(dir + "\\Documents\\sbdoc.txt","");
										Program.End();
										break;
									}
									else if (del == "n") {
										break;
									}
									else {
										TextWindow.WriteLine("Please use `y` or `n`");
									}
								}
								// Leaves the settings loop after a confirmed delete; home stays
								// false on this path.
								if (del == "y") {
									break;
								}
							}
							else if (sinput == "5") {
								// Back sets home so that both command loops are left and the
								// welcome screen is redrawn.
								home = true;
								break;
							}
							else {
								TextWindow.WriteLine("Please use an available option");
							}
						}
						if (home) {
							break;
						}
					}
					else if (input == "time") {
						TextWindow.WriteLine(Clock.Date);
						TextWindow.WriteLine(Clock.Time);
					}
					else if (input == "") {
						// An empty line just prompts again without reprinting the help hint.
						continue;
					}
					else if (input == "getFiles") {
						TextWindow.Clear();
						while (true) {
							TextWindow.WriteLine("Get Files from what Directory?");
							TextWindow.WriteLine("Use `cd` to change DIR and `ls` to LIST DIR");
							TextWindow.WriteLine("Use `exit` to return");
							getfinput = TextWindow.Read();
							if (getfinput == "ls") {
								// While cd is empty the program directory is listed; once a path
								// is entered with cd, it is used for both listings until changed.
								if (cd == "") {
									TextWindow.WriteLine(File.GetDirectories(dir));
								}
								else TextWindow.WriteLine(File.GetDirectories(cd));
							}
							else if (getfinput == "cd") {
								TextWindow.WriteLine("Change to which directory?");
								cd = TextWindow.Read();
							}
							else if (getfinput == "exit") {
								home = true;
								break;
							}
							else {
								// Any input other than ls, cd or exit lists the files of the
								// current directory; the input itself is not used as a path.
								if (cd == "") {
									TextWindow.WriteLine(File.GetFiles(dir));
								}
								else TextWindow.WriteLine(File.GetFiles(cd));
							}
						}
						// Always leaves the command loop after getFiles; because exit sets home,
						// this returns to the welcome screen.
						break;
					}
					else {
						TextWindow.WriteLine("");
						TextWindow.Write("Unknown Command `" + input);
						TextWindow.Write("`");
						TextWindow.WriteLine("");
						// An unknown command breaks to the middle loop, which reprints the help
						// hint.
						break;
					}
				}
				if (home) {
					break;
				}
			}
		}
	}
}
