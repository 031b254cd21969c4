using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;

// One start of the program, as examples/Player starts it, in a load context of its own so that
// the game's static state is fresh, with the ApiServer in-process on a free loopback port.
public sealed class GameRun : IDisposable
{
	/// <summary>
	/// Only these assemblies load into each run's own context; Load returns null for the rest, so
	/// they come from the default context and are shared, as ApiServer.Server is between runs.
	/// </summary>
	static readonly string[] Own = { "UnityEngine", "Assembly-CSharp", "LitJson", "XXTEA", "AdsPlugin", "Player" };

	public static readonly string Root = FindRoot();
	public readonly ApiServer.Server Server;
	public readonly string DataDir;
	readonly Context context;
	readonly object session;
	readonly MethodInfo execute;
	readonly bool ownsServer;

	class Context : AssemblyLoadContext
	{
		protected override Assembly Load(AssemblyName name)
		{
			// Each name is loaded from the test output folder as "<name>.dll".
			return Own.Contains(name.Name) ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
		}
	}

	// server: false starts with no server; dataDir: a previous run's data to start again on it.
	public GameRun(bool server = true, string dataDir = null, ApiServer.Server sharedServer = null)
	{
		// A fresh temp folder unless a previous run's folder is given to start again on it.
		DataDir = dataDir ?? Directory.CreateTempSubdirectory("game").FullName;
		// The run reads the server's address back from Prefix rather than choosing a port.
		Server = sharedServer ?? (server ? new ApiServer.Server(Path.Combine(Root, "stubs", "ApiServer", "data"), 0) : null);
		// A shared server is stopped only by the run that made it, so a run sharing it must be
		// disposed first.
		ownsServer = sharedServer == null && Server != null;
		if (ownsServer) Server.Start();
		// Without a server the session gets a loopback address on port 9, which nothing in these
		// tests serves.
		string url = Server != null ? Server.Prefix : "http://127.0.0.1:9";
		context = new Context();
		foreach (var name in Own)
		{
			// Prefab.FindType searches only assemblies already in the engine's context, so every
			// one of these is loaded before the session starts.
			context.LoadFromAssemblyName(new AssemblyName(name));
		}
		var type = context.LoadFromAssemblyName(new AssemblyName("Player")).GetType("Player.Session");
		session = Activator.CreateInstance(type, url, DataDir, Path.Combine(Root, "src", "Assets", "Resources"));
		execute = type.GetMethod("Execute");
	}

	public string Do(params string[] commands)
	{
		// Each command's output is joined in order into one string.
		return string.Concat(commands.Select(c => (string)execute.Invoke(session, new object[] { c })));
	}

	// The draw log of the last frame.
	public string Show()
	{
		return Do("show");
	}

	// A static member of the game or the stand-ins, in this run's context ("EarlyLearningHelper.Basics.Points").
	public object Get(string path)
	{
		string[] parts = path.Split('.');
		object value = null;
		// parts[0] is a type name looked up only in this run's assemblies; First throws if none
		// has it.
		Type type = context.Assemblies.Select(a => a.GetType(parts[0])).First(t => t != null);
		foreach (var part in parts.Skip(1))
		{
			// After the first step each name is looked up on the value's runtime type, as a
			// property first, then a field.
			var t = value?.GetType() ?? type;
			var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
			var p = t.GetProperty(part, flags);
			value = p != null ? p.GetValue(value) : t.GetField(part, flags).GetValue(value);
		}
		return value;
	}

	public object Call(string typeName, string method, params object[] args)
	{
		Type type = context.Assemblies.Select(a => a.GetType(typeName)).First(t => t != null);
		var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
		// Only static methods, found by name alone; an overloaded name makes GetMethod throw
		// AmbiguousMatchException.
		return type.GetMethod(method, flags).Invoke(null, args);
	}

	public void Set(string typeName, string member, object value)
	{
		Type type = context.Assemblies.Select(a => a.GetType(typeName)).First(t => t != null);
		var flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
		var p = type.GetProperty(member, flags);
		if (p != null) p.SetValue(null, value); else type.GetField(member, flags).SetValue(null, value);
	}

	public void Dispose()
	{
		Do("quit");
		if (ownsServer) Server.Stop();
	}

	static string FindRoot()
	{
		// Walks up from the test binary folder to the first folder holding src/Assets/Resources.
		for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
		{
			if (Directory.Exists(Path.Combine(d.FullName, "src", "Assets", "Resources"))) return d.FullName;
		}
		throw new DirectoryNotFoundException("src/Assets/Resources");
	}
}
