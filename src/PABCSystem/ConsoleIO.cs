/*
 * Reads typed values from the console and writes formatted values to it. Every read goes through
 * peek, which loads the buffer one line at a time and adds a newline so line ends count as
 * whitespace. The typed reads, read_symbol, ReadLexem and readln all move the shared pos index
 * through that buffer, and all output passes through Format.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;

namespace PABCSystem
{
	/// <summary>
	/// IOSystem on Console.In and Console.Out as they are at each call.
	/// </summary>
	public class ConsoleIO : IOSystem
	{
		// Input is taken a line at a time: at a terminal Read() gives '\r' for Enter, and Peek()
		// on a pipe can answer -1 before the data arrives.
		string line;
		int pos;
		
		public int peek()
		{
			// A new line is loaded only once pos reaches the end of the buffer. At end of input
			// line stays null and -1 is returned on each later call.
			if (line == null || pos == line.Length)
			{
				line = Console.In.ReadLine();
				pos = 0;
				if (line == null) return -1;
				line += "\n";
			}
			return line[pos];
		}
		
		public char read_symbol()
		{
			if (peek() < 0) throw new EndOfStreamException();
			return line[pos++];
		}
		
		public void read(ref int x) { x = int.Parse(ReadLexem()); }
		
		public void read(ref double x) { x = double.Parse(ReadLexem(), CultureInfo.InvariantCulture); }
		
		public void read(ref char x) { x = read_symbol(); }
		
		public void read(ref string x)
		{
			if (peek() < 0) throw new EndOfStreamException();
			// The added newline is left out, so the text before it is returned. pos stops on that
			// newline, so a following readln only finishes this line.
			x = line.Substring(pos, line.Length - 1 - pos);
			pos = line.Length - 1;
		}
		
		public void read(ref byte x) { x = byte.Parse(ReadLexem()); }
		
		public void read(ref sbyte x) { x = sbyte.Parse(ReadLexem()); }
		
		public void read(ref short x) { x = short.Parse(ReadLexem()); }
		
		public void read(ref ushort x) { x = ushort.Parse(ReadLexem()); }
		
		public void read(ref uint x) { x = uint.Parse(ReadLexem()); }
		
		public void read(ref long x) { x = long.Parse(ReadLexem()); }
		
		public void read(ref ulong x) { x = ulong.Parse(ReadLexem()); }
		
		public void read(ref float x) { x = float.Parse(ReadLexem(), CultureInfo.InvariantCulture); }
		
		public void read(ref bool x) { x = bool.Parse(ReadLexem()); }
		
		public void read(ref BigInteger x) { x = BigInteger.Parse(ReadLexem()); }
		
		public void readln()
		{
			// Moving pos to the end makes the next peek load a fresh line.
			if (peek() >= 0) pos = line.Length;
		}
		
		public string ReadLine()
		{
			string s = null;
			read(ref s);
			readln();
			return s;
		}
		
		public string ReadLexem()
		{
			while (peek() >= 0 && char.IsWhiteSpace((char)peek())) pos++;
			var lexem = new StringBuilder();
			// If input ended while whitespace was being skipped, this throws EndOfStreamException.
			lexem.Append(read_symbol());
			while (peek() >= 0 && !char.IsWhiteSpace((char)peek())) lexem.Append(read_symbol());
			return lexem.ToString();
		}
		
		public void write(object obj) { Console.Out.Write(Format(obj)); }
		
		public unsafe void write(void* p) { write((IntPtr)p); }
		
		public void writeln() { Console.Out.WriteLine(); }
		
		// A class without a ToString of its own, such as IPHostEntry, shows its properties.
		static string Format(object obj)
		{
			// Strings are handled before the IEnumerable check so they print as text rather than
			// as a list of characters.
			if (obj == null || obj is string) return (string)obj;
			// Elements are formatted recursively, so new[] { 1, 2 } prints as "[1,2]".
			if (obj is IEnumerable items) return "[" + string.Join(",", items.Cast<object>().Select(Format)) + "]";
			var type = obj.GetType();
			// This lookup finds the most-derived public ToString. A declaring type of object means
			// the type has no override of its own.
			if (type.GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object)) return obj.ToString();
			return "(" + string.Join(",", type.GetProperties().Select(p => Format(p.GetValue(obj)))) + ")";
		}
	}
}
