using System.Collections.Generic;

namespace PABCSystem
{
	/// <summary>
	/// The runtime's console calls; each goes through the current IOSystem.
	/// </summary>
	public static class PABCSystem
	{
		public static IOSystem CurrentIO;
		
		public static bool IsConsoleApplication;
		
		public static Dictionary<string, object> __CONFIG__ = new Dictionary<string, object>();
		
		public static void Read(ref int x) { CurrentIO.read(ref x); }
		
		public static void Read(ref string x) { CurrentIO.read(ref x); }
		
		public static void Read(ref char x) { CurrentIO.read(ref x); }
		
		public static void Readln() { CurrentIO.readln(); }
		
		public static void Write(params object[] args)
		{
			foreach (var arg in args)
				CurrentIO.write(arg);
		}
		
		public static void writeln(params object[] args)
		{
			Write(args);
			CurrentIO.writeln();
		}
		
		public static int Length(System.Array a) { return a.Length; }
	}
}

namespace PABCSystem_implementation______
{
	public static class PABCSystem_implementation______
	{
		public static void Initialize()
		{
			PABCSystem.PABCSystem.CurrentIO = new PABCSystem.ConsoleIO();
		}
	}
}

namespace PABCExtensions_implementation______
{
	public static class PABCExtensions_implementation______
	{
		// The extensions unit keeps no state, so it has nothing to set up.
		public static void Initialize() { }
	}
}
