// Stands in for the game's server: the console program, args PORT [DATA_DIR].
using System;
using System.IO;
using System.Threading;

var server = new ApiServer.Server(args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data"), args.Length > 0 ? int.Parse(args[0]) : 0);
server.Start();
Console.WriteLine("ApiServer on " + server.Prefix);
if (Console.ReadLine() == null)
	Thread.Sleep(Timeout.Infinite);
server.Stop();
