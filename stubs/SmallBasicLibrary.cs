// A small working replacement of Small Basic's runtime library, over .NET's Console and System.IO,
// holding only what src/_SmallBasicProgram.cs calls. GraphicsWindow is a plain stand-in:
// a console has no graphics window.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Microsoft.SmallBasic.Library
{
	public struct Primitive
	{
		private readonly string text;

		private Primitive(string text)
		{
			this.text = text;
		}

		public override string ToString()
		{
			return text ?? "";
		}

		private bool IsNumber(out decimal number)
		{
			return decimal.TryParse(ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		}

		// Text that is no number counts as 0.
		internal decimal Number
		{
			get {
				decimal number;
				IsNumber(out number);
				return number;
			}
		}

		private static Primitive FromNumber(decimal number)
		{
			return new Primitive(number.ToString("0.############################", CultureInfo.InvariantCulture));
		}

		public static implicit operator Primitive(string text) => new Primitive(text);
		public static implicit operator Primitive(double number) => FromNumber((decimal)number);
		public static implicit operator bool(Primitive value) => string.Equals(value.ToString(), "True", StringComparison.OrdinalIgnoreCase);

		public static Primitive operator +(Primitive a, Primitive b)
		{
			decimal x, y;
			if (a.IsNumber(out x) && b.IsNumber(out y)) {
				return FromNumber(x + y);
			}
			return new Primitive(a.ToString() + b.ToString());
		}

		public static Primitive operator -(Primitive a, Primitive b) => FromNumber(a.Number - b.Number);
		public static Primitive operator *(Primitive a, Primitive b) => FromNumber(a.Number * b.Number);
		public static Primitive operator /(Primitive a, Primitive b) => b.Number == 0 ? FromNumber(0) : FromNumber(a.Number / b.Number);
		public static bool operator ==(Primitive a, Primitive b) => a.ToString() == b.ToString();
		public static bool operator !=(Primitive a, Primitive b) => a.ToString() != b.ToString();
		public static bool operator <(Primitive a, Primitive b) => a.Number < b.Number;
		public static bool operator >(Primitive a, Primitive b) => a.Number > b.Number;
	}

	public static class TextWindow
	{
		public static Primitive Title
		{
			set { Console.Title = value.ToString(); }
		}

		public static Primitive ForegroundColor
		{
			set { Colour(value, colour => Console.ForegroundColor = colour); }
		}

		public static Primitive BackgroundColor
		{
			set { Colour(value, colour => Console.BackgroundColor = colour); }
		}

		// An unknown name leaves the colour as it is.
		private static void Colour(Primitive name, Action<ConsoleColor> apply)
		{
			ConsoleColor colour;
			if (Enum.TryParse(name.ToString().Replace("grey", "gray", StringComparison.OrdinalIgnoreCase), true, out colour)) {
				apply(colour);
			}
		}

		public static void Clear()
		{
			Console.Clear();
		}

		public static void Write(Primitive text)
		{
			Console.Write(text.ToString());
		}

		public static void WriteLine(Primitive text)
		{
			Console.WriteLine(text.ToString());
		}

		// At the end of the input the program ends, as closing the window does.
		public static Primitive Read()
		{
			string line = Console.ReadLine();
			if (line == null) {
				Program.End();
			}
			return line;
		}
	}

	public static class Program
	{
		public static Primitive Directory => Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);

		public static void Delay(Primitive milliseconds)
		{
			Thread.Sleep((int)milliseconds.Number);
		}

		public static void End()
		{
			Environment.Exit(0);
		}
	}

	public static class File
	{
		public static Primitive LastError { get; private set; }

		// A call that fails sets LastError to its message and returns FAILED.
		private static Primitive Try(Func<Primitive> call)
		{
			try {
				Primitive result = call();
				LastError = "";
				return result;
			}
			catch (Exception error) {
				LastError = error.Message;
				return "FAILED";
			}
		}

		// A backslash is a folder separator on every system.
		private static string Local(Primitive path)
		{
			return path.ToString().Replace('\\', Path.DirectorySeparatorChar);
		}

		private static List<string> Lines(string path)
		{
			return new List<string>(System.IO.File.Exists(path) ? System.IO.File.ReadAllLines(path) : new string[0]);
		}

		private static Primitive ToArray(string[] values)
		{
			string text = "";
			for (int i = 0; i < values.Length; i++) {
				text += (i + 1) + "=" + values[i] + ";";
			}
			return text;
		}

		public static Primitive ReadLine(Primitive path, Primitive lineNumber) => Try(() => {
			List<string> lines = Lines(Local(path));
			int n = (int)lineNumber.Number;
			return n >= 1 && n <= lines.Count ? lines[n - 1] : "";
		});

		public static Primitive WriteLine(Primitive path, Primitive lineNumber, Primitive text) => Try(() => {
			List<string> lines = Lines(Local(path));
			int n = (int)lineNumber.Number;
			while (lines.Count < n) {
				lines.Add("");
			}
			lines[n - 1] = text.ToString();
			System.IO.File.WriteAllLines(Local(path), lines);
			return "SUCCESS";
		});

		public static Primitive ReadContents(Primitive path) => Try(() => System.IO.File.Exists(Local(path)) ? System.IO.File.ReadAllText(Local(path)) : "");

		public static Primitive WriteContents(Primitive path, Primitive contents) => Try(() => {
			System.IO.File.WriteAllText(Local(path), contents.ToString());
			return "SUCCESS";
		});

		public static Primitive GetFiles(Primitive path) => Try(() => ToArray(System.IO.Directory.GetFiles(Local(path))));

		public static Primitive GetDirectories(Primitive path) => Try(() => ToArray(System.IO.Directory.GetDirectories(Local(path))));
	}

	public static class Text
	{
		public static Primitive IsSubText(Primitive text, Primitive subText) => text.ToString().Contains(subText.ToString()) ? "True" : "False";

		public static Primitive ConvertToLowerCase(Primitive text) => text.ToString().ToLower();
	}

	public static class Clock
	{
		public static Primitive Date => DateTime.Now.ToShortDateString();

		public static Primitive Time => DateTime.Now.ToLongTimeString();
	}

	// A stand-in: a console has no graphics window.
	public static class GraphicsWindow
	{
		public static void Hide()
		{
		}

		/// <summary>
		/// Small Basic shows this in a message box. This stub writes the title, a colon and the
		/// text as one console line.
		/// </summary>
		public static void ShowMessage(Primitive text, Primitive title)
		{
			TextWindow.WriteLine(title + ": " + text);
		}
	}
}

namespace Microsoft.SmallBasic.Library.Internal
{
	public static class SmallBasicApplication
	{
		// A console program has no window or dispatcher to set up.
		public static void BeginProgram()
		{
		}
	}
}
