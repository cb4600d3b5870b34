// Stand-in for Microsoft SQL Server: speaks TDS 7.4 on 127.0.0.1 and runs the SQL on SQLite.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Mono.Data.Sqlite;
using static System.BitConverter;
using static SqlServerStandIn.TdsWriter;

namespace SqlServerStandIn;

public class TdsServer : IDisposable
{
    const int HeaderSize = 8, EndOfMessage = 0x01;
    const byte SqlBatchPacket = 0x01, ResponsePacket = 0x04, AttentionPacket = 0x06, Login7Packet = 0x10, PreLoginPacket = 0x12;
    const byte TinyIntType = 0x30, BitType = 0x32, SmallIntType = 0x34, IntType = 0x38, SmallDateTimeType = 0x3A, RealType = 0x3B,
        DateTimeType = 0x3D, FloatType = 0x3E, NTextType = 0x63, BitNType = 0x68, BigIntType = 0x7F;
    // Options VERSION (16.0) and ENCRYPTION (not supported).
    static readonly byte[] PreLoginResponse = { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 2 };
    /// <summary>
    /// Every client shares this one in-memory SQLite database. It runs SQLite's SQL rather than
    /// T-SQL, and its data is lost when the process ends.
    /// </summary>
    readonly SqliteConnection connection = new SqliteConnection("Data Source=:memory:");
    TcpListener listener;

    public TdsServer(int port) { Port = port; connection.Open(); }

    public int Port { get; private set; }

    public void Start()
    {
        // Only the loopback address is served, unlike SQL Server, which can listen on every
        // interface.
        listener = new TcpListener(IPAddress.Loopback, Port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        RunInBackground(() => { while (true) { var client = listener.AcceptTcpClient(); RunInBackground(() => Serve(client)); } });
    }

    public void Execute(string sql) { lock (connection) using (var command = new SqliteCommand(sql, connection)) command.ExecuteNonQuery(); }

    public void Dispose() => listener?.Stop();

    static void RunInBackground(Action action) => new Thread(() => { try { action(); } catch { } }) { IsBackground = true }.Start();

    static byte[] ReadExactly(Stream stream, int count)
    {
        var buffer = new byte[count];
        for (int offset = 0, read; offset < count; offset += read)
            if ((read = stream.Read(buffer, offset, count - offset)) < 1) throw new EndOfStreamException();
        return buffer;
    }

    void Serve(TcpClient client)
    {
        using (client)
        {
            var stream = client.GetStream();
            while (true) Respond(stream);
        }
    }

    void Respond(Stream stream)
    {
        var message = new MemoryStream();
        byte[] header;
        do
        {
            header = ReadExactly(stream, HeaderSize);
            var data = ReadExactly(stream, (header[2] << 8 | header[3]) - HeaderSize);
            message.Write(data, 0, data.Length);
        }
        while ((header[1] & EndOfMessage) == 0);
        var request = message.ToArray();
        var response = new MemoryStream();
        var writer = new TdsWriter(response);
        if (header[0] == PreLoginPacket) writer.Write(PreLoginResponse);
        else if (header[0] == Login7Packet) // offset and length of the database name
            writer.WriteLoginResponse(Encoding.Unicode.GetString(request, ToUInt16(request, 68), ToUInt16(request, 70) * 2));
        else if (header[0] == AttentionPacket) writer.WriteDone(DoneAttention, 0, 0);
        else Run(writer, header[0], request);
        WritePackets(stream, response.ToArray());
    }

    static void WritePackets(Stream stream, byte[] response)
    {
        var packets = new MemoryStream();
        for (int offset = 0; ; offset += PacketSize - HeaderSize)
        {
            int length = Math.Min(PacketSize - HeaderSize, response.Length - offset);
            bool isLast = offset + length == response.Length;
            // Type, status, big-endian length, SPID, packet number, window.
            packets.Write(new byte[] { ResponsePacket, (byte)(isLast ? EndOfMessage : 0), (byte)(length + HeaderSize >> 8), (byte)(length + HeaderSize), 0, 0, 1, 0 }, 0, 8);
            packets.Write(response, offset, length);
            if (isLast) break;
        }
        packets.WriteTo(stream);
    }

    void Run(TdsWriter writer, byte packetType, byte[] request)
    {
        int offset = ToInt32(request, 0); // skip ALL_HEADERS
        long completeLength = 0;
        // One lock lets only one command run at a time across all connections, where SQL Server
        // runs sessions side by side.
        lock (connection) using (var command = new SqliteCommand(connection))
            try
            {
                if (packetType == SqlBatchPacket) command.CommandText = Encoding.Unicode.GetString(request, offset, request.Length - offset);
                else ReadRpcRequest(request, offset, command);
                long changesBefore = TotalChanges();
                using (var reader = command.ExecuteReader())
                    do if (reader.FieldCount > 0) { writer.WriteResultSet(reader); completeLength = writer.BaseStream.Length; }
                    while (reader.NextResult());
                // The whole batch gets one closing DONE token, counting the rows changed by all of
                // its statements; SQL Server sends a DONE for each statement, with that
                // statement's own count.
                writer.WriteDone(DoneCount, TotalChanges() - changesBefore, 0);
            }
            catch (Exception exception)
            {
                writer.BaseStream.SetLength(completeLength); // drop a partly written result set
                // Every failure is reported with the same fixed number and class, whatever its
                // cause, rather than the number and severity SQL Server would give it.
                writer.WriteError(exception.Message);
                writer.WriteDone(DoneError, 0, 0);
            }
    }

    long TotalChanges() { using (var command = new SqliteCommand("SELECT total_changes()", connection)) return (long)command.ExecuteScalar(); }

    // sp_executesql: the statement, the parameter declarations, the values.
    static void ReadRpcRequest(byte[] request, int offset, SqliteCommand command)
    {
        int nameLength = ToUInt16(request, offset);
        // The procedure name or id is stepped over and never checked, so every RPC is run as if it
        // were sp_executesql, and its parameter declarations are dropped. SQL Server runs the
        // procedure the RPC names.
        offset += nameLength == 0xFFFF ? 6 : 4 + nameLength * 2; // procedure name or id, option flags
        for (int index = 0; offset < request.Length; index++)
        {
            var name = Encoding.Unicode.GetString(request, offset + 1, request[offset] * 2);
            offset += request[offset] * 2 + 2; // name, status flags
            var value = ReadParameterValue(request, ref offset);
            if (index == 0) command.CommandText = (string)value;
            else if (index > 1) command.Parameters.AddWithValue(name, value);
        }
    }

    static object ReadParameterValue(byte[] data, ref int offset)
    {
        int type = data[offset++], length;
        if (type is NVarCharType or NTextType)
        {
            bool isNText = type == NTextType;
            length = isNText ? 0 : ToUInt16(data, offset);
            offset += isNText ? 9 : 7; // maximum length, collation
            var text = new MemoryStream();
            if (length == 0xFFFF)
            {
                // Total length (-1: NULL), then length-prefixed chunks up to a zero length.
                if (ToInt64(data, offset) == -1) { offset += 8; return DBNull.Value; }
                for (offset += 8; (length = ToInt32(data, offset)) > 0; offset += 4 + length) text.Write(data, offset + 4, length);
                offset += 4;
            }
            else
            {
                length = isNText ? ToInt32(data, offset) : ToInt16(data, offset);
                offset += isNText ? 4 : 2;
                if (length < 0) return DBNull.Value;
                text.Write(data, offset, length);
                offset += length;
            }
            return Encoding.Unicode.GetString(text.ToArray());
        }
        length = type switch
        {
            TinyIntType or BitType => 1, SmallIntType => 2, IntType or SmallDateTimeType or RealType => 4,
            DateTimeType or FloatType or BigIntType => 8, IntNType or BitNType or FloatNType or DateTimeNType => -1,
            _ => throw new NotSupportedException("TDS type " + type)
        };
        if (length < 0) { offset++; length = data[offset++]; } // after the maximum length
        int start = offset;
        offset += length;
        if (length == 0) return DBNull.Value;
        if (type is FloatNType or RealType or FloatType) return length == 4 ? (double)ToSingle(data, start) : ToDouble(data, start);
        if (type is DateTimeNType or SmallDateTimeType or DateTimeType) // days since 1900, then minutes or 1/300 seconds
            return (length == 4 ? BaseDate.AddDays(ToUInt16(data, start)).AddMinutes(ToUInt16(data, start + 2))
                : BaseDate.AddDays(ToInt32(data, start)).AddMilliseconds(ToUInt32(data, start + 4) / 0.3)).ToString("yyyy-MM-dd HH:mm:ss.fff");
        return (long)(length == 1 ? data[start] : length == 2 ? ToInt16(data, start) : length == 4 ? ToInt32(data, start) : ToInt64(data, start));
    }
}

// Writes the server's reply tokens, text in UTF-16.
class TdsWriter : BinaryWriter
{
    public const int PacketSize = 4096, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
    public const byte IntNType = 0x26, FloatNType = 0x6D, DateTimeNType = 0x6F, NVarCharType = 0xE7;
    public static readonly DateTime BaseDate = new DateTime(1900, 1, 1);
    const string ServerName = "SqlServerStandIn";
    const int MaxTextLength = 4000, DoneFinal = 0x00, DoneMore = 0x01, SelectCommand = 0xC1;
    const byte ColMetadataToken = 0x81, ErrorToken = 0xAA, LoginAckToken = 0xAD, RowToken = 0xD1, EnvChangeToken = 0xE3, DoneToken = 0xFD;
    const byte DatabaseEnvChange = 1, PacketSizeEnvChange = 4, CollationEnvChange = 7;
    static readonly byte[] Collation = { 9, 4, 0xD0, 0, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    public TdsWriter(Stream output) : base(output, Encoding.Unicode) { }

    public void WriteLoginResponse(string database)
    {
        // SQL interface, TDS 7.4, server name, server version 16.
        WriteToken(LoginAckToken, token => { token.Write((byte)1); token.Write(0x04000074); token.WriteByteLengthString(ServerName); token.Write(16); });
        // The database named at login is only echoed back, and nothing is switched; SQL Server
        // would open that database or refuse the login.
        WriteEnvChange(DatabaseEnvChange, database == "" ? "master" : database);
        // The reported packet size is always 4096, whatever size the client asked for, where SQL
        // Server grants the requested size.
        WriteEnvChange(PacketSizeEnvChange, PacketSize.ToString(Invariant));
        WriteToken(EnvChangeToken, token => { token.Write(CollationEnvChange); token.Write((byte)Collation.Length); token.Write(Collation); token.Write((byte)0); });
        WriteDone(DoneFinal, 0, 0);
    }

    public void WriteResultSet(SqliteDataReader reader)
    {
        var columns = Enumerable.Range(0, reader.FieldCount).ToArray();
        var isDateColumn = columns.Select(column => reader.GetDataTypeName(column).ToUpper() is var name && (name.Contains("DATE") || name.Contains("TIME"))).ToArray();
        var rows = new List<object[]>();
        while (reader.Read())
            rows.Add(columns.Select(column => { try { return reader.GetValue(column); } catch { return reader.GetString(column); } }).ToArray());
        // BIGINT, FLOAT, NVARCHAR(4000) or DATETIME; Max takes the widest, as INTN < FLTN < NVARCHAR.
        var types = columns.Select(column => isDateColumn[column] ? DateTimeNType
            : rows.Select(row => row[column]).Where(value => value != DBNull.Value).Select(TypeOf).DefaultIfEmpty(NVarCharType).Max()).ToArray();
        // Column metadata comes from the values that were read, not from declared types. Every
        // integer goes out as an 8-byte integer, every other number as FLOAT, and text as
        // NVARCHAR(4000), cut to 4000 characters. SQL Server would report each column's own type,
        // length and scale.
        Write(ColMetadataToken);
        Write((short)columns.Length);
        foreach (int column in columns)
        {
            Write(0); // user type
            Write((short)1); // flags: nullable
            Write(types[column]);
            if (types[column] == NVarCharType) { Write((short)(MaxTextLength * 2)); Write(Collation); }
            else Write((byte)8);
            WriteByteLengthString(reader.GetName(column));
        }
        foreach (var row in rows)
        {
            Write(RowToken);
            foreach (int column in columns) WriteValue(types[column], row[column]);
        }
        WriteDone(DoneMore | DoneCount, rows.Count, SelectCommand);
    }

    static byte TypeOf(object value) => Convert.GetTypeCode(value) switch
    {
        TypeCode.Boolean or >= TypeCode.SByte and <= TypeCode.UInt64 => IntNType,
        TypeCode.Decimal when (decimal)value % 1 == 0 => IntNType,
        TypeCode.Single or TypeCode.Double or TypeCode.Decimal => FloatNType,
        _ => NVarCharType
    };

    void WriteValue(byte type, object value)
    {
        if (type == NVarCharType)
        {
            var text = value == DBNull.Value ? null : Convert.ToString(value, Invariant);
            if (text?.Length > MaxTextLength) text = text.Substring(0, MaxTextLength);
            Write((short)(text == null ? -1 : text.Length * 2));
            Write((text ?? "").ToCharArray());
            return;
        }
        if (value == DBNull.Value) { Write((byte)0); return; }
        Write((byte)8);
        if (type == IntNType) Write(Convert.ToInt64(value));
        else if (type == FloatNType) Write(Convert.ToDouble(value, Invariant));
        else
        {
            var dateTime = Convert.ToDateTime(value, Invariant);
            Write((dateTime.Date - BaseDate).Days);
            Write((int)Math.Round(dateTime.TimeOfDay.TotalMilliseconds * 0.3));
        }
    }

    // Number 50000, state 1, class 16, message, server, no procedure, line 1.
    public void WriteError(string message) => WriteToken(ErrorToken, token => { token.Write(50000); token.Write(new byte[] { 1, 16 });
        token.Write((short)message.Length); token.Write(message.ToCharArray()); token.WriteByteLengthString(ServerName); token.Write((byte)0); token.Write(1); });

    public void WriteDone(int status, long rowCount, int command) { Write(DoneToken); Write((short)status); Write((short)command); Write(rowCount); }

    void WriteByteLengthString(string text) { Write((byte)text.Length); Write(text.ToCharArray()); }

    void WriteEnvChange(byte type, string newValue) =>
        WriteToken(EnvChangeToken, token => { token.Write(type); token.WriteByteLengthString(newValue); token.Write((byte)0); });

    void WriteToken(byte token, Action<TdsWriter> writeData)
    {
        var data = new MemoryStream();
        writeData(new TdsWriter(data));
        Write(token);
        Write((short)data.Length);
        data.WriteTo(BaseStream);
    }
}
