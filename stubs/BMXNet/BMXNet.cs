// Stand-in for the BMXNet broker client library: logs in to the RPMS stand-in server
// (stubs/RpmsServer) over TCP with its own simple protocol, not BMXNet's wire format. A request is
// a count of strings and the strings; an answer is whether the server took it, then its text.
namespace IndianHealthService.BMXNet {
	using System;
	using System.Data;
	using System.IO;
	using System.Net.Sockets;

	public class BMXNetException : Exception {
		public BMXNetException(string message) : base(message) { }
	}

	public class BMXNetConnectInfo {
		private BMXNetLib _netLib;

		public bool Connected {
			get { return _netLib != null; }
		}

		public BMXNetLib NetLib {
			get { return _netLib; }
		}

		/// <summary>
		/// Logs in with the access and verify codes; a refused login or an unreachable server
		/// raises BMXNetException with the reason.
		/// </summary>
		public void Connect(string server, int port, string accessCode, string verifyCode) {
			TcpClient client;
			try {
				client = new TcpClient(server, port);
			} catch (SocketException ex) {
				throw new BMXNetException("Unable to reach the RPMS server at " + server + ":" + port + ". " + ex.Message);
			}
			BMXNetLib netLib = new BMXNetLib(client);
			netLib.UserIen = netLib.Call("LOGIN", accessCode, verifyCode);
			_netLib = netLib;
		}
	}

	public class BMXNetLib {
		private readonly BinaryReader _reader;
		private readonly BinaryWriter _writer;
		internal string UserIen;

		internal BMXNetLib(TcpClient client) {
			_reader = new BinaryReader(client.GetStream());
			_writer = new BinaryWriter(client.GetStream());
		}

		public BMXNetSession OpenRpcSession() {
			return new BMXNetSession(this);
		}

		internal bool Send(out string answer, params string[] request) {
			lock (this) {
				try {
					_writer.Write(request.Length);
					foreach (string part in request) _writer.Write(part ?? "");
					_writer.Flush();
					bool taken = _reader.ReadBoolean();
					answer = _reader.ReadString();
					return taken;
				} catch (IOException ex) {
					throw new BMXNetException("The connection to the RPMS server was lost. " + ex.Message);
				}
			}
		}

		internal string Call(params string[] request) {
			string answer;
			if (!Send(out answer, request)) throw new BMXNetException(answer);
			return answer;
		}
	}

	public class BMXNetSession {
		private readonly BMXNetLib _netLib;
		private string _rpcResult = "";

		internal BMXNetSession(BMXNetLib netLib) {
			_netLib = netLib;
		}

		internal string UserIen {
			get { return _netLib.UserIen; }
		}

		/// <summary>
		/// The server's answer to the last table call.
		/// </summary>
		public string RpcResult {
			get { return _rpcResult; }
		}

		public string TransmitRPC(string rpc, string parameter, string context) {
			return _netLib.Call("RPC", rpc, parameter, context);
		}

		/// <summary>
		/// The server's table, named after the RPC; null when the server refuses.
		/// </summary>
		public DataTable TableFromRPC(string rpc, string parameter, string context) {
			bool taken = _netLib.Send(out _rpcResult, "TABLE", rpc, parameter, context);
			if (!taken) return null;
			DataTable table = new DataTable();
			table.ReadXml(new StringReader(_rpcResult));
			table.AcceptChanges();
			return table;
		}

		/// <summary>
		/// Sends the rows changed since the table was loaded, and accepts them when the server
		/// takes them.
		/// </summary>
		public bool SaveChanges(DataTable table) {
			DataTable changes = table.GetChanges();
			if (changes == null) return true;
			StringWriter xml = new StringWriter();
			changes.WriteXml(xml, XmlWriteMode.WriteSchema);
			bool taken = _netLib.Send(out _rpcResult, "SAVE", table.TableName, xml.ToString());
			if (taken) table.AcceptChanges();
			return taken;
		}
	}
}

namespace IndianHealthService.BMXNet.Desktop {
	public class DesktopFramework {
		private readonly BMXNetSession _session;

		private DesktopFramework(BMXNetSession session) {
			_session = session;
		}

		public static DesktopFramework OpenOn(BMXNetSession session) {
			return new DesktopFramework(session);
		}

		public DesktopSession OpenSession() {
			return new DesktopSession(new User(_session.UserIen));
		}
	}

	public class DesktopSession {
		public readonly User User;
		internal DesktopSession(User user) {
			User = user;
		}
	}

	public class User {
		public readonly string Ien;
		internal User(string ien) {
			Ien = ien;
		}
	}
}
