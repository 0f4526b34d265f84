// Stand-in for the RPMS server: starts the broker listener on 127.0.0.1 at the port given.
namespace RpmsServer {
	using System;
	using System.IO;
	using System.Threading;

	public static class Program {
		/// <summary>
		/// RpmsServer PORT [DATA FILE]; the data file defaults to rpms.xml beside the program.
		/// </summary>
		public static void Main(string[] args) {
			string dataFile = (args.Length > 1) ? args[1]
				: Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rpms.xml");
			RpmsListener listener = new RpmsListener(dataFile);
			listener.Start(int.Parse(args[0]));
			Console.WriteLine("RPMS stand-in listening on 127.0.0.1:" + listener.Port);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
