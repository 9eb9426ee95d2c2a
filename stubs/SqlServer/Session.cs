// Part of the SQL Server stand-in: one TDS connection from SqlClient (MS-TDS: PRELOGIN, LOGIN7,
// SQLBatch, RPC and attention in; LOGINACK, ENVCHANGE, COLMETADATA, ROW, ERROR and DONE out).
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

class Session
{
    const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
    const ushort DoneMore = 0x1, DoneError = 0x2, DoneCount = 0x10, DoneAttention = 0x20;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS

    readonly TcpClient client;
    readonly Stream stream;
    readonly Database database;
    int packetSize = 4096;

    // @@IDENTITY: the last row inserted on this connection, in any table.
    public long? Identity;

    public Session(TcpClient client, Database database)
    {
        this.client = client;
        this.database = database;
        stream = client.GetStream();
    }

    public void Run()
    {
        try
        {
            using (client)
                while (ReadMessage(out byte type, out byte[] payload))
                {
                    var reply = new MemoryStream();
                    var w = new BinaryWriter(reply);
                    switch (type)
                    {
                        case 18: Prelogin(w); break;
                        case 16: Login(w, payload); break;
                        case 1: Batch(w, payload); break;
                        case 3: Rpc(w, payload); break;
                        // Each request runs to its end before the next message is read, so
                        // attention cancels nothing here; SQL Server stops the running request.
                        case 6: WriteDone(w, Done, DoneAttention, 0); break;
                        // Any other message, such as a transaction manager request, gets only a
                        // bare DONE, where SQL Server would carry it out.
                        default: WriteDone(w, Done, 0, 0); break;
                    }
                    Send(reply.ToArray());
                }
        }
        catch (IOException) { }
        catch (SocketException) { }
    }

    bool ReadMessage(out byte type, out byte[] payload)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        type = 0;
        payload = null;
        do
        {
            if (!ReadFully(header)) return false;
            type = header[0];
            var body = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8];
            if (!ReadFully(body)) return false;
            message.Write(body);
        } while ((header[1] & 1) == 0);
        payload = message.ToArray();
        return true;
    }

    bool ReadFully(byte[] buffer)
    {
        for (int read = 0, n; read < buffer.Length; read += n)
            if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0) return false;
        return true;
    }

    void Send(byte[] data)
    {
        int chunk = packetSize - 8;
        byte packetId = 1;
        for (int offset = 0; offset < data.Length; offset += chunk)
        {
            int length = Math.Min(chunk, data.Length - offset);
            var packet = new byte[length + 8];
            packet[0] = 4;
            packet[1] = (byte)(offset + length >= data.Length ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)packet.Length);
            packet[6] = packetId++;
            Array.Copy(data, offset, packet, 8, length);
            stream.Write(packet);
        }
    }

    static void Prelogin(BinaryWriter w)
    {
        // VERSION, ENCRYPTION (not supported: the client never starts TLS), INSTOPT, MARS, terminator.
        byte[] options = { 0, 1, 2, 4 };
        byte[][] values = { new byte[] { 16, 0, 0x0F, 0xA0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
        int offset = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            w.Write(options[i]);
            w.Write(BinaryPrimitives.ReverseEndianness((ushort)offset));
            w.Write(BinaryPrimitives.ReverseEndianness((ushort)values[i].Length));
            offset += values[i].Length;
        }
        w.Write((byte)0xFF);
        foreach (byte[] value in values) w.Write(value);
    }

    void Login(BinaryWriter w, byte[] p)
    {
        // The login passes with no check of user or password, unlike SQL Server, and every
        // database name is served from the same SQLite database.
        packetSize = (int)BitConverter.ToUInt32(p, 8);
        int databaseOffset = BitConverter.ToUInt16(p, 68), databaseLength = BitConverter.ToUInt16(p, 70);
        string databaseName = databaseLength > 0 ? Encoding.Unicode.GetString(p, databaseOffset, databaseLength * 2) : "master";
        WriteEnvChange(w, 1, databaseName, "master");
        w.Write((byte)0xE3);
        w.Write((ushort)(3 + Collation.Length));
        w.Write((byte)7);
        w.Write((byte)Collation.Length);
        w.Write(Collation);
        w.Write((byte)0);
        const string server = "Microsoft SQL Server";
        w.Write((byte)0xAD);
        w.Write((ushort)(1 + 4 + 1 + server.Length * 2 + 4));
        w.Write((byte)1);
        w.Write(new byte[] { 0x74, 0, 0, 4 });
        WriteBVarChar(w, server);
        w.Write(new byte[] { 16, 0, 0x0F, 0xA0 });
        WriteEnvChange(w, 4, packetSize.ToString(), "4096");
        WriteDone(w, Done, 0, 0);
    }

    void Batch(BinaryWriter w, byte[] p)
    {
        int headers = BitConverter.ToInt32(p, 0);
        string sql = Encoding.Unicode.GetString(p, headers, p.Length - headers);
        Reply(w, false, results => database.Run(this, sql, new(), results));
    }

    // sp_executesql (ProcID 10) or a stored procedure by name, with the parameters sent.
    void Rpc(BinaryWriter w, byte[] p) => Reply(w, true, results =>
    {
        int pos = BitConverter.ToInt32(p, 0);
        ushort nameLength = BitConverter.ToUInt16(p, pos);
        // A ProcID other than sp_executesql becomes a name no procedure has, so Call fails, where
        // SQL Server runs that system procedure.
        string procedure = nameLength == 0xFFFF
            ? (BitConverter.ToUInt16(p, pos + 2) == 10 ? "sp_executesql" : "#" + BitConverter.ToUInt16(p, pos + 2))
            : Encoding.Unicode.GetString(p, pos + 2, nameLength * 2);
        pos += 2 + (nameLength == 0xFFFF ? 2 : nameLength * 2) + 2; // name, option flags
        var parameters = new List<KeyValuePair<string, object>>();
        while (pos < p.Length && p[pos] != 0x80 && p[pos] != 0xFF)
            parameters.Add(ReadParameter(p, ref pos));
        if (procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            database.Run(this, (string)parameters[0].Value, parameters.Skip(2).ToDictionary(x => x.Key.ToLowerInvariant(), x => x.Value), results);
        else
            database.Call(this, procedure, parameters.ToDictionary(x => x.Key.ToLowerInvariant(), x => x.Value), results);
    });

    static KeyValuePair<string, object> ReadParameter(byte[] p, ref int pos)
    {
        int nameLength = p[pos++];
        string name = Encoding.Unicode.GetString(p, pos, nameLength * 2);
        pos += nameLength * 2 + 1; // name, status flags
        byte type = p[pos++];
        object value = DBNull.Value;
        int length;
        switch (type)
        {
            case 0x26: // INTN
                pos++;
                length = p[pos++];
                if (length == 1) value = (long)p[pos];
                else if (length == 2) value = (long)BitConverter.ToInt16(p, pos);
                else if (length == 4) value = (long)BitConverter.ToInt32(p, pos);
                else if (length == 8) value = BitConverter.ToInt64(p, pos);
                pos += length;
                break;
            case 0x68: // BITN
                pos++;
                length = p[pos++];
                if (length > 0) value = p[pos] != 0 ? 1L : 0L;
                pos += length;
                break;
            case 0x6D: // FLTN
                pos++;
                length = p[pos++];
                if (length == 4) value = (double)BitConverter.ToSingle(p, pos);
                else if (length == 8) value = BitConverter.ToDouble(p, pos);
                pos += length;
                break;
            case 0x6A: // DECIMALN
            case 0x6C: // NUMERICN
                int scale = p[pos + 2];
                pos += 3;
                length = p[pos++];
                if (length > 0)
                {
                    var mantissa = new BigInteger(p.AsSpan(pos + 1, length - 1), isUnsigned: true);
                    value = (p[pos] == 0 ? -1 : 1) * (double)mantissa / Math.Pow(10, scale);
                }
                pos += length;
                break;
            case 0x6F: // DATETIMN
                pos++;
                length = p[pos++];
                if (length == 8)
                    value = new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(p, pos))
                        .AddMilliseconds(BitConverter.ToUInt32(p, pos + 4) * 10 / 3.0).ToString("yyyy-MM-dd HH:mm:ss");
                else if (length == 4)
                    value = new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(p, pos))
                        .AddMinutes(BitConverter.ToUInt16(p, pos + 2)).ToString("yyyy-MM-dd HH:mm:ss");
                pos += length;
                break;
            case 0xE7: // NVARCHAR
            case 0xEF: // NCHAR
            case 0xA7: // BIGVARCHAR
            case 0xAF: // BIGCHAR
            case 0xA5: // BIGVARBINARY
            case 0xAD: // BIGBINARY
                ushort max = BitConverter.ToUInt16(p, pos);
                pos += 2;
                bool binary = type == 0xA5 || type == 0xAD;
                if (!binary) pos += 5; // collation
                byte[] data;
                if (max == 0xFFFF) data = ReadPlp(p, ref pos);
                else
                {
                    length = BitConverter.ToUInt16(p, pos);
                    pos += 2;
                    data = length == 0xFFFF ? null : p.AsSpan(pos, length).ToArray();
                    if (data != null) pos += length;
                }
                if (data != null) value = binary ? data : Text(type, data);
                break;
            case 0x63: // NTEXT
            case 0x23: // TEXT
            case 0x22: // IMAGE
                pos += 4 + (type == 0x22 ? 0 : 5);
                length = BitConverter.ToInt32(p, pos);
                pos += 4;
                if (length >= 0)
                {
                    byte[] bytes = p.AsSpan(pos, length).ToArray();
                    value = type == 0x22 ? bytes : Text(type, bytes);
                    pos += length;
                }
                break;
            default:
                // Types such as uniqueidentifier, date, datetime2 or money end here, so the
                // request fails, though SQL Server accepts them.
                throw new NotSupportedException($"parameter {name} of TDS type 0x{type:X2}");
        }
        return new(name, value);
    }

    static string Text(byte type, byte[] data) =>
        (type == 0xE7 || type == 0xEF || type == 0x63 ? Encoding.Unicode : Encoding.Latin1).GetString(data);

    static byte[] ReadPlp(byte[] p, ref int pos)
    {
        ulong total = BitConverter.ToUInt64(p, pos);
        pos += 8;
        if (total == ulong.MaxValue) return null;
        var data = new MemoryStream();
        for (int chunk; (chunk = BitConverter.ToInt32(p, pos)) != 0; pos += chunk)
        {
            pos += 4;
            data.Write(p, pos, chunk);
        }
        pos += 4;
        return data.ToArray();
    }

    // Runs the request and writes its result sets, then DONE (DONEPROC after an RPC), or an ERROR
    // token with SQLite's message and a DONE with the error bit.
    static void Reply(BinaryWriter w, bool rpc, Action<List<Result>> run)
    {
        var results = new List<Result>();
        Exception error = null;
        try { run(results); }
        catch (Exception e) { error = e; }
        foreach (Result result in results)
        {
            if (result.Columns != null) WriteResultSet(w, result);
            WriteDone(w, rpc ? DoneInProc : Done, (ushort)(DoneMore | (result.Count >= 0 ? DoneCount : 0)), result.Count);
        }
        if (error != null) WriteError(w, error.Message);
        WriteDone(w, rpc ? DoneProc : Done, error != null ? DoneError : (ushort)0, 0);
    }

    static void WriteResultSet(BinaryWriter w, Result result)
    {
        // A column's type is read from its values: integer, real, text or blob.
        var types = new byte[result.Columns.Length];
        for (int i = 0; i < types.Length; i++)
        {
            var values = result.Rows.Select(row => row[i]).Where(v => v is not DBNull).ToList();
            // Columns are reported as bigint, float, nvarchar(max) or varbinary(max) from their
            // values, not their declared types as in SQL Server.
            types[i] = values.Any(v => v is string) ? (byte)0xE7
                : values.Any(v => v is byte[]) ? (byte)0xA5
                : values.Any(v => v is double) ? (byte)0x6D
                : values.Count > 0 ? (byte)0x26 : (byte)0xE7;
        }
        w.Write((byte)0x81);
        w.Write((ushort)types.Length);
        for (int i = 0; i < types.Length; i++)
        {
            w.Write(0u); // user type
            w.Write((ushort)1); // nullable
            w.Write(types[i]);
            if (types[i] == 0x26 || types[i] == 0x6D) w.Write((byte)8);
            else w.Write((ushort)0xFFFF);
            if (types[i] == 0xE7) w.Write(Collation);
            WriteBVarChar(w, result.Columns[i]);
        }
        foreach (object[] row in result.Rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < types.Length; i++)
            {
                object v = row[i];
                if (types[i] == 0x26 || types[i] == 0x6D)
                {
                    if (v is DBNull) w.Write((byte)0);
                    else
                    {
                        w.Write((byte)8);
                        if (types[i] == 0x26) w.Write((long)v);
                        else w.Write(Convert.ToDouble(v));
                    }
                }
                else if (v is DBNull) w.Write(ulong.MaxValue);
                else
                {
                    byte[] data = v as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                    w.Write((ulong)data.Length);
                    if (data.Length > 0)
                    {
                        w.Write(data.Length);
                        w.Write(data);
                    }
                    w.Write(0);
                }
            }
        }
    }

    static void WriteError(BinaryWriter w, string message)
    {
        const string server = "SqlServer";
        w.Write((byte)0xAA);
        w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
        // Every error has number 50000, state 1 and class 16 with SQLite's message, where SQL
        // Server sends the actual error's number and text.
        w.Write(50000);
        w.Write((byte)1); // state
        w.Write((byte)16); // class: an error the user can correct
        w.Write((ushort)message.Length);
        w.Write(Encoding.Unicode.GetBytes(message));
        WriteBVarChar(w, server);
        WriteBVarChar(w, "");
        w.Write(1);
    }

    static void WriteDone(BinaryWriter w, byte token, ushort status, long count)
    {
        w.Write(token);
        w.Write(status);
        w.Write((ushort)0);
        w.Write(Math.Max(count, 0));
    }

    static void WriteEnvChange(BinaryWriter w, byte type, string newValue, string oldValue)
    {
        w.Write((byte)0xE3);
        w.Write((ushort)(1 + 1 + newValue.Length * 2 + 1 + oldValue.Length * 2));
        w.Write(type);
        WriteBVarChar(w, newValue);
        WriteBVarChar(w, oldValue);
    }

    static void WriteBVarChar(BinaryWriter w, string s)
    {
        w.Write((byte)s.Length);
        w.Write(Encoding.Unicode.GetBytes(s));
    }
}
