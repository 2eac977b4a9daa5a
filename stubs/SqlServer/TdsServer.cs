// Stand-in for SQL Server (no SQL Server runs here): a small TDS listener that runs each SQL batch on
// SQLite through Microsoft.Data.Sqlite and answers with the real columns and rows. It speaks only what
// Microsoft.Data.SqlClient sends for Open, ExecuteReader and ExecuteReader(CommandBehavior.SchemaOnly),
// without encryption (the connection string says Encrypt=False).
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Nortavik.Stubs.SqlServer;

public sealed class TdsServer : IDisposable
{
	private const int PacketSize = 4096;
	private const string FmtOnlyOn = "SET FMTONLY ON;";
	private static readonly Regex FmtOnly = new(@"\s*SET FMTONLY (ON|OFF);", RegexOptions.IgnoreCase);
	private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

	private readonly string _connectionString = $"Data Source=tds-{Guid.NewGuid():N};Mode=Memory;Cache=Shared";
	private readonly SqliteConnection _database;
	private readonly TcpListener _listener;

	public TdsServer(int port, string seedFile)
	{
		_database = new SqliteConnection(_connectionString);
		_database.Open();
		using (var seed = _database.CreateCommand())
		{
			seed.CommandText = File.ReadAllText(seedFile);
			seed.ExecuteNonQuery();
		}

		_listener = new TcpListener(IPAddress.Loopback, port);
		_listener.Start();
		_ = AcceptAsync();
	}

	public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

	public void Dispose()
	{
		_listener.Stop();
		_database.Dispose();
	}

	private async Task AcceptAsync()
	{
		while (true)
		{
			TcpClient client;
			try
			{
				client = await _listener.AcceptTcpClientAsync();
			}
			catch (Exception e) when (e is ObjectDisposedException or SocketException)
			{
				return;
			}

			_ = Task.Run(() => ServeAsync(client));
		}
	}

	private async Task ServeAsync(TcpClient client)
	{
		using var _ = client;
		using var connection = new SqliteConnection(_connectionString);
		connection.Open();
		var stream = client.GetStream();
		try
		{
			while (await ReadMessageAsync(stream) is { } message)
			{
				var reply = message.Type switch
				{
					0x12 => PreloginReply(),
					0x10 => LoginReply(),
					0x01 => BatchReply(connection, message.Payload),
					0x06 => Done(0x0020, 0, 0),
					_ => Error($"Unsupported TDS packet type 0x{message.Type:X2}.")
				};
				await WriteMessageAsync(stream, reply);
			}
		}
		catch (IOException)
		{
			// the client went away
		}
	}

	private static async Task<(byte Type, byte[] Payload)?> ReadMessageAsync(Stream stream)
	{
		var payload = new MemoryStream();
		var header = new byte[8];
		while (true)
		{
			if (!await ReadExactlyOrEndAsync(stream, header))
			{
				return null;
			}

			var body = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - header.Length];
			if (!await ReadExactlyOrEndAsync(stream, body))
			{
				return null;
			}

			payload.Write(body);
			if ((header[1] & 0x01) != 0)
			{
				return (header[0], payload.ToArray());
			}
		}
	}

	private static async Task<bool> ReadExactlyOrEndAsync(Stream stream, byte[] buffer)
	{
		try
		{
			await stream.ReadExactlyAsync(buffer);
			return true;
		}
		catch (EndOfStreamException)
		{
			return false;
		}
	}

	private static async Task WriteMessageAsync(Stream stream, byte[] message)
	{
		byte packetId = 1;
		var offset = 0;
		do
		{
			var length = Math.Min(PacketSize - 8, message.Length - offset);
			var packet = new byte[length + 8];
			packet[0] = 0x04;
			packet[1] = (byte)(offset + length == message.Length ? 0x01 : 0x00);
			BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)packet.Length);
			packet[6] = packetId++;
			message.AsSpan(offset, length).CopyTo(packet.AsSpan(8));
			await stream.WriteAsync(packet);
			offset += length;
		} while (offset < message.Length);

		await stream.FlushAsync();
	}

	private static byte[] PreloginReply()
	{
		// VERSION 16.0.1000, ENCRYPTION not supported, INSTOPT 0, THREADID (empty), MARS off
		var options = new (byte Token, byte[] Data)[]
		{
			(0x00, new byte[] { 16, 0, 0x03, 0xE8, 0, 0 }),
			(0x01, new byte[] { 0x02 }),
			(0x02, new byte[] { 0x00 }),
			(0x03, Array.Empty<byte>()),
			(0x04, new byte[] { 0x00 })
		};
		var reply = new TokenWriter();
		var offset = options.Length * 5 + 1;
		foreach (var (token, data) in options)
		{
			reply.Byte(token).UInt16BigEndian(offset).UInt16BigEndian(data.Length);
			offset += data.Length;
		}

		reply.Byte(0xFF);
		foreach (var (_, data) in options)
		{
			reply.Bytes(data);
		}

		return reply.ToArray();
	}

	private static byte[] LoginReply()
	{
		var reply = new TokenWriter();
		// The login payload is never read, so any user name and password are accepted, whereas SQL
		// Server checks them.
		reply.Token(0xE3, change => change.Byte(1).BVarChar("master").BVarChar("master"));
		reply.Token(0xE3, change => change.Byte(7).Byte(Collation.Length).Bytes(Collation).Byte(0));
		reply.Token(0xE3, change => change.Byte(4).BVarChar(PacketSize.ToString()).BVarChar(PacketSize.ToString()));
		reply.Token(0xAD, ack => ack.Byte(0x01).Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 })
			.BVarChar("Microsoft SQL Server").Bytes(new byte[] { 16, 0, 0x03, 0xE8 }));
		return reply.Bytes(Done(0x0000, 0, 0)).ToArray();
	}

	private static byte[] BatchReply(SqliteConnection connection, byte[] payload)
	{
		var headersLength = BinaryPrimitives.ReadInt32LittleEndian(payload);
		var text = Encoding.Unicode.GetString(payload, headersLength, payload.Length - headersLength);
		// SchemaOnly arrives wrapped in "SET FMTONLY ON;" ... "SET FMTONLY OFF;", which SQLite doesn't know
		var schemaOnly = text.Contains(FmtOnlyOn, StringComparison.OrdinalIgnoreCase);
		text = FmtOnly.Replace(text, string.Empty).Trim();

		try
		{
			using var command = connection.CreateCommand();
			command.CommandText = text;
			using var reader = command.ExecuteReader();
			var reply = new TokenWriter();
			if (reader.FieldCount == 0)
			{
				// Statements without a result set always report zero rows, so RecordsAffected is 0
				// after an insert or update, where SQL Server gives the real count.
				return reply.Bytes(Done(0x0010, 0xC1, 0)).ToArray();
			}

			var kinds = new ColumnKind[reader.FieldCount];
			reply.Byte(0x81).UInt16(kinds.Length);
			for (var i = 0; i < kinds.Length; i++)
			{
				// Only bigint, float, varbinary and nvarchar are sent, so an integer column
				// arrives as bigint and a date column as text, where SQL Server sends the declared
				// type.
				kinds[i] = KindOf(reader, i);
				reply.UInt32(0).UInt16(0x0001);
				_ = kinds[i] switch
				{
					ColumnKind.BigInt => reply.Byte(0x26).Byte(8),
					ColumnKind.Float => reply.Byte(0x6D).Byte(8),
					ColumnKind.VarBinary => reply.Byte(0xA5).UInt16(8000),
					_ => reply.Byte(0xE7).UInt16(8000).Bytes(Collation)
				};
				reply.BVarChar(reader.GetName(i));
			}

			var rows = 0L;
			while (!schemaOnly && reader.Read())
			{
				reply.Byte(0xD1);
				for (var i = 0; i < kinds.Length; i++)
				{
					WriteValue(reply, reader, i, kinds[i]);
				}

				rows++;
			}

			return reply.Bytes(Done(0x0010, 0xC1, rows)).ToArray();
		}
		catch (SqliteException e)
		{
			return Error(e.Message);
		}
	}

	private static void WriteValue(TokenWriter row, SqliteDataReader reader, int ordinal, ColumnKind kind)
	{
		var isNull = reader.IsDBNull(ordinal);
		switch (kind)
		{
			case ColumnKind.BigInt when isNull:
			case ColumnKind.Float when isNull:
				row.Byte(0);
				break;
			case ColumnKind.BigInt:
				row.Byte(8).Int64(reader.GetInt64(ordinal));
				break;
			case ColumnKind.Float:
				row.Byte(8).Int64(BitConverter.DoubleToInt64Bits(reader.GetDouble(ordinal)));
				break;
			case ColumnKind.VarBinary when !isNull:
				var bytes = reader.GetFieldValue<byte[]>(ordinal);
				row.UInt16(bytes.Length).Bytes(bytes);
				break;
			case ColumnKind.NVarChar when !isNull:
				var text = Encoding.Unicode.GetBytes(reader.GetString(ordinal));
				row.UInt16(text.Length).Bytes(text);
				break;
			default:
				row.UInt16(0xFFFF);
				break;
		}
	}

	private static ColumnKind KindOf(SqliteDataReader reader, int ordinal)
	{
		string declared;
		try
		{
			declared = reader.GetDataTypeName(ordinal).ToLowerInvariant();
		}
		catch (InvalidOperationException)
		{
			// no declared type and no row to take the type from
			return ColumnKind.NVarChar;
		}

		if (declared.Contains("int"))
		{
			return ColumnKind.BigInt;
		}

		if (declared.Contains("real") || declared.Contains("floa") || declared.Contains("doub"))
		{
			return ColumnKind.Float;
		}

		return declared.Contains("blob") ? ColumnKind.VarBinary : ColumnKind.NVarChar;
	}

	private static byte[] Error(string message)
	{
		var reply = new TokenWriter();
		// Every error carries number 50000, state 1 and severity 16 with SQLite's message, not the
		// number SQL Server would give for that failure.
		reply.Token(0xAA, error => error.UInt32(50000).Byte(1).Byte(16)
			.UInt16(message.Length).Bytes(Encoding.Unicode.GetBytes(message))
			.BVarChar("SqlServer stand-in").BVarChar(string.Empty).UInt32(1));
		return reply.Bytes(Done(0x0002, 0, 0)).ToArray();
	}

	private static byte[] Done(int status, int command, long rows) =>
		new TokenWriter().Byte(0xFD).UInt16(status).UInt16(command).Int64(rows).ToArray();

	private enum ColumnKind
	{
		NVarChar,
		BigInt,
		Float,
		VarBinary
	}

	private sealed class TokenWriter
	{
		private readonly MemoryStream _buffer = new();

		public TokenWriter Byte(int value)
		{
			_buffer.WriteByte((byte)value);
			return this;
		}

		public TokenWriter Bytes(ReadOnlySpan<byte> value)
		{
			_buffer.Write(value);
			return this;
		}

		public TokenWriter UInt16(int value) => Bytes(BitConverter.GetBytes((ushort)value));

		public TokenWriter UInt16BigEndian(int value) => Bytes(new[] { (byte)(value >> 8), (byte)value });

		public TokenWriter UInt32(uint value) => Bytes(BitConverter.GetBytes(value));

		public TokenWriter Int64(long value) => Bytes(BitConverter.GetBytes(value));

		public TokenWriter BVarChar(string value) => Byte(value.Length).Bytes(Encoding.Unicode.GetBytes(value));

		/// <summary>Writes a token with a 2-byte length before its body.</summary>
		public TokenWriter Token(byte token, Action<TokenWriter> body)
		{
			var content = new TokenWriter();
			body(content);
			var bytes = content.ToArray();
			return Byte(token).UInt16(bytes.Length).Bytes(bytes);
		}

		public byte[] ToArray() => _buffer.ToArray();
	}
}
