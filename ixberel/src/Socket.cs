using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;

namespace ixberel {
	/// <summary>
	/// Socket communication
	/// </summary>
	class Socket : Com {

		/// <summary>
		/// Ethernet socket
		/// </summary>
		private System.Net.Sockets.TcpClient client;

		/// <summary>
		/// Server port
		/// </summary>
		private int serverPort;

		/// <summary>
		/// Server name
		/// </summary>
		private string serverName;

		/// <summary>
		/// Read timeout in mS
		/// </summary>
		private int readTimeout;

		/// <summary>
		/// Open state
		/// </summary>
		private bool bOpen;

		/// <summary> {@inheritDoc}
		/// </summary>
		public override int Write(byte[] data) {
			Debug.WriteLine("Enter Socket Write " + DateTime.Now);

			try {
				Stream stream = client.GetStream();
				stream.Write(data, 0, data.Length);
				stream.Flush();
			} catch {
				// Any failure, including a null client when Open was never called, surfaces to the
				// caller only as this IOException.
				throw new IOException("Write Error");
			}
			for (int i = 0; i < data.Length; i++)
				Debug.Write(data[i] + " ");
			Debug.WriteLine("TX nr of bytes: " + data.Length);
			return data.Length;
		}

		/// <summary> {@inheritDoc}
		/// </summary>
		public override int Read(byte[] data, int len) {
			int n = -1;
			int index = 0;

			Stream stream = client.GetStream();
			// Applied on every call, so a timeout set after Open still takes effect on the next
			// read.
			stream.ReadTimeout = readTimeout;

			Debug.WriteLine("Enter Socket Read " + DateTime.Now);
			try {
				// Loops because one stream read can return fewer bytes than asked; it stops only
				// when exactly len bytes have arrived.
				do {
					n = stream.Read(data, index, len - index);
					// A zero-byte read means the peer closed the link, so the method fails rather
					// than returning a short frame.
					if (n <= 0)
						throw new IOException("Connection closed");
					index += n;
				} while (index < len);
			} catch (Exception e) {
				Debug.WriteLine("Read Exception");
				Debug.WriteLine(e.Message);
				throw new IOException("Read error");
			}

			for (int i = 0; i < index; i++)
				Debug.Write(data[i] + " ");
			Debug.WriteLine("RX nr of bytes: " + index);
			return index;
		}

		/// <summary> {@inheritDoc}
		/// </summary>
		public override bool Open() {
			bool ok = false;

			// A second Open on an already opened link returns false and keeps the existing
			// connection.
			if (bOpen)
				return false;
			else {
				try {
					client = new System.Net.Sockets.TcpClient();
					client.Connect(serverName, serverPort);
				} catch {
					client.Close();
					ok = false;
					return ok;
				}

				bOpen = true;
				ok = true;
				return ok;
			}
		}

		/// <summary> {@inheritDoc}
		/// </summary>
		public override bool Close() {
			bool ok = false;

			try {
				client.Close();

			} catch {
				bOpen = false;
				ok = false;
			}
			// Close always reports success and clears the open flag, even if closing the client
			// threw.
			bOpen = false;
			ok = true;
			return ok;
		}

		/// <summary> {@inheritDoc}
		/// </summary>
		public override bool isOpened() {
			return bOpen;
		}

		/// <summary> {@inheritDoc}
		/// </summary>
		public override bool SetReadTimeout(int timeout) {
			readTimeout = timeout;
			return true;
		}

		/// <summary>
		/// Sets the server name
		/// </summary>
		public bool SetServerName(string serverName) {
			this.serverName = serverName;
			return true;
		}

		/// <summary>
		/// Sets the server port
		/// </summary>
		public bool SetServerPort(int serverPort) {
			this.serverPort = serverPort;
			return true;
		}

		/// <summary>
		/// Gets the server port
		/// </summary>
		public int GetServerPort() {
			return serverPort;
		}

		/// <summary>
		/// Gets the server name
		/// </summary>
		public string GetServerName() {
			return serverName;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public Socket() {
			// Default read timeout of 5000 mS, applied to each blocking read.
			readTimeout = 5000;
		}

	}
}
