// Stand-in for the RPMS server's broker listener: a small RPMS database held in memory (users and
// the four knowledge base lists), loaded from a data file, answering the BMXNet stand-in's
// requests over TCP on loopback. Saved values last for as long as the listener runs.
namespace RpmsServer {
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Threading;
	using System.Xml;

	public class RpmsListener {
		private readonly XmlDocument _data = new XmlDocument();
		private readonly Dictionary<string, DataTable> _lists = new Dictionary<string, DataTable>();
		private TcpListener _listener;
		private readonly List<TcpClient> _clients = new List<TcpClient>();

		public RpmsListener(string dataFile) {
			_data.Load(dataFile);
			foreach (XmlElement list in _data.SelectNodes("/rpms/list")) {
				DataTable table = new DataTable(list.GetAttribute("rpc"));
				table.Columns.Add("BMXIEN", typeof(int));
				table.Columns.Add("START (MOS)", typeof(int));
				table.Columns.Add("STOP (MOS)", typeof(int));
				table.Columns.Add("TYPE");
				table.Columns.Add("TITLE");
				table.Columns.Add("CODE");
				table.Columns.Add("ACTIVE");
				foreach (XmlElement item in list.SelectNodes("item")) {
					table.Rows.Add(int.Parse(item.GetAttribute("ien")), int.Parse(item.GetAttribute("start")),
						int.Parse(item.GetAttribute("stop")), item.GetAttribute("type"), item.GetAttribute("title"),
						item.GetAttribute("code"), item.GetAttribute("active"));
				}
				_lists[table.TableName] = table;
			}
		}

		public int Port {
			get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
		}

		/// <summary>
		/// Listens on 127.0.0.1; port 0 takes a free one.
		/// </summary>
		public void Start(int port) {
			_listener = new TcpListener(IPAddress.Loopback, port);
			_listener.Start();
			Thread accept = new Thread(delegate() {
				while (true) {
					TcpClient client = _listener.AcceptTcpClient();
					lock (_clients) _clients.Add(client);
					Thread serve = new Thread(delegate() { Serve(client); });
					serve.IsBackground = true;
					serve.Start();
				}
			});
			accept.IsBackground = true;
			accept.Start();
		}

		/// <summary>
		/// Ends every open connection, as a server going down would.
		/// </summary>
		public void DropConnections() {
			lock (_clients) foreach (TcpClient client in _clients) client.Client.Shutdown(SocketShutdown.Both);
		}

		private void Serve(TcpClient client) {
			using (client) {
				BinaryReader reader = new BinaryReader(client.GetStream());
				BinaryWriter writer = new BinaryWriter(client.GetStream());
				XmlElement user = null;
				try {
					while (true) {
						string[] request = new string[reader.ReadInt32()];
						for (int i = 0; i < request.Length; i++) request[i] = reader.ReadString();
						string answer;
						bool taken;
						lock (this) {
							taken = Answer(request, ref user, out answer);
						}
						writer.Write(taken);
						writer.Write(answer);
						writer.Flush();
					}
				} catch (IOException) {
					// The client went away.
				}
				lock (_clients) _clients.Remove(client);
			}
		}

		private bool Answer(string[] request, ref XmlElement user, out string answer) {
			if (request[0] == "LOGIN") {
				user = FindUser(u => u.GetAttribute("access") == request[1] && u.GetAttribute("verify") == request[2]);
				answer = (user == null) ? "Not a valid ACCESS CODE/VERIFY CODE pair." : user.GetAttribute("ien");
				return user != null;
			}
			if (user == null) {
				answer = "Not logged in.";
				return false;
			}
			string rpc = request[1];
			if (request[0] == "RPC" && rpc == "VEN WCM GUI PRIVELEGES") {
				XmlElement holder = FindUser(u => u.GetAttribute("ien") == request[2]);
				answer = (holder != null && holder.GetAttribute("privileged") == "true") ? "1" : "0";
				return true;
			}
			DataTable list;
			if (request[0] == "RPC" || !_lists.TryGetValue(rpc, out list)) {
				answer = "Remote procedure '" + rpc + "' doesn't exist on the server.";
				return false;
			}
			if (request[0] == "TABLE") {
				StringWriter xml = new StringWriter();
				list.WriteXml(xml, XmlWriteMode.WriteSchema);
				answer = xml.ToString();
				return true;
			}
			DataTable changes = new DataTable();
			changes.ReadXml(new StringReader(request[2]));
			foreach (DataRow changed in changes.Rows) {
				foreach (DataRow row in list.Select("BMXIEN = " + (int)changed["BMXIEN"])) {
					row["ACTIVE"] = changed["ACTIVE"];
				}
			}
			answer = "";
			return true;
		}

		private XmlElement FindUser(Predicate<XmlElement> match) {
			foreach (XmlElement user in _data.SelectNodes("/rpms/user")) {
				if (match(user)) return user;
			}
			return null;
		}
	}
}
