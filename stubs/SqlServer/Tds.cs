// Stand-in for SQL Server on PostgreSQL: TDS packet framing, the token writer and the TDS data types
// (reading the parameters SqlClient sends, writing columns, rows and output parameters back).
using System.Buffers.Binary;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>
/// Reads client requests by collecting 8-byte-header packets until one carries the end-of-message
/// bit, and sends replies split into packets no larger than the negotiated size. TdsReader walks a
/// request body and TdsWriter builds a little-endian token stream for the reply. TypeInfo reads the
/// declared type and value of each RPC parameter and writes column metadata, row values and output
/// parameters, converting .NET values into the declared wire format. The static constructor
/// registers the code-page provider before code page 1252 is fetched for single-byte character
/// data.
/// </summary>
static class Tds
{
    // Packet types.
    public const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, TransMgr = 0x0E, Login7 = 0x10, PreLogin = 0x12;

    // Tokens.
    public const byte ColMetadata = 0x81, Row = 0xD1, Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF, Error = 0xAA,
        EnvChange = 0xE3, LoginAck = 0xAD, ReturnStatus = 0x79, ReturnValue = 0xAC;

    // DONE status bits and current-command codes.
    public const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;
    public const ushort CmdSelect = 0xC1, CmdInsert = 0xC3, CmdDelete = 0xC4, CmdUpdate = 0xC5;

    // SQL_Latin1_General_CP1_CI_AS, the server default collation (code page 1252).
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    public static readonly Encoding Ansi;

    static Tds()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        Ansi = Encoding.GetEncoding(1252);
    }

    /// <summary>One client message (all packets up to end-of-message); null when the client has gone.</summary>
    public static (byte Type, byte Status, byte[] Data)? ReadMessage(Stream s)
    {
        var data = new MemoryStream();
        var header = new byte[8];
        byte type = 0, first = 0;
        bool start = true;
        while (true)
        {
            if (!ReadExactly(s, header, 8)) return null;
            if (start) { type = header[0]; first = header[1]; start = false; }
            int len = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2));
            var body = new byte[len - 8];
            if (!ReadExactly(s, body, body.Length)) return null;
            data.Write(body);
            if ((header[1] & 0x01) != 0) return (type, first, data.ToArray());
        }
    }

    static bool ReadExactly(Stream s, byte[] buf, int count)
    {
        int off = 0;
        while (off < count)
        {
            int n;
            try { n = s.Read(buf, off, count - off); } catch (IOException) { return false; }
            if (n <= 0) return false;
            off += n;
        }
        return true;
    }

    public static void WriteMessage(Stream s, byte type, byte[] data, int packetSize)
    {
        int max = packetSize - 8, off = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(max, data.Length - off);
            var packet = new byte[n + 8];
            packet[0] = type;
            packet[1] = (byte)(off + n >= data.Length ? 0x01 : 0x00);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)(n + 8));
            // Every packet header here carries session id 55, whereas SQL Server puts the
            // connection's own SPID in these two bytes.
            packet[4] = 0; packet[5] = 55; // SPID
            packet[6] = id++;
            Array.Copy(data, off, packet, 8, n);
            s.Write(packet);
            off += n;
        } while (off < data.Length);
        s.Flush();
    }
}

/// <summary>Reads little-endian TDS values from a message.</summary>
sealed class TdsReader
{
    readonly byte[] b;
    public int Pos;
    public TdsReader(byte[] data, int pos = 0) { b = data; Pos = pos; }
    public bool End => Pos >= b.Length;
    public byte Peek() => b[Pos];
    public byte Byte() => b[Pos++];
    public ushort UShort() { var v = BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(Pos)); Pos += 2; return v; }
    public int Int() { var v = BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(Pos)); Pos += 4; return v; }
    public uint UInt() { var v = BinaryPrimitives.ReadUInt32LittleEndian(b.AsSpan(Pos)); Pos += 4; return v; }
    public ulong ULong() { var v = BinaryPrimitives.ReadUInt64LittleEndian(b.AsSpan(Pos)); Pos += 8; return v; }
    public byte[] Bytes(int n) { var v = b.AsSpan(Pos, n).ToArray(); Pos += n; return v; }
    public string Unicode(int chars) { var v = Encoding.Unicode.GetString(b, Pos, chars * 2); Pos += chars * 2; return v; }
    public string BVarChar() => Unicode(Byte());
    public string UsVarChar() => Unicode(UShort());

    /// <summary>Skips ALL_HEADERS before a batch, RPC or transaction request (one connection has one transaction here).</summary>
    public void SkipAllHeaders()
    {
        int start = Pos;
        int total = Int();
        Pos = start + total;
    }

    /// <summary>A PLP value (varchar(max), nvarchar(max), varbinary(max), xml); null for PLP NULL.</summary>
    public byte[] Plp()
    {
        ulong total = ULong();
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        while (true)
        {
            uint chunk = UInt();
            if (chunk == 0) break;
            ms.Write(b, Pos, (int)chunk);
            Pos += (int)chunk;
        }
        return ms.ToArray();
    }
}

/// <summary>Builds a token stream (little-endian).</summary>
sealed class TdsWriter
{
    readonly MemoryStream ms = new MemoryStream();
    public byte[] ToArray() => ms.ToArray();
    public long Length => ms.Length;
    public void Byte(int v) => ms.WriteByte((byte)v);
    public void Bytes(byte[] v) => ms.Write(v);
    public void UShort(int v) { Span<byte> s = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(s, (ushort)v); ms.Write(s); }
    public void Int(int v) { Span<byte> s = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(s, v); ms.Write(s); }
    public void UInt(uint v) { Span<byte> s = stackalloc byte[4]; BinaryPrimitives.WriteUInt32LittleEndian(s, v); ms.Write(s); }
    public void Long(long v) { Span<byte> s = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(s, v); ms.Write(s); }
    public void ULong(ulong v) { Span<byte> s = stackalloc byte[8]; BinaryPrimitives.WriteUInt64LittleEndian(s, v); ms.Write(s); }
    public void BVarChar(string v) { v ??= ""; Byte(v.Length); Bytes(Encoding.Unicode.GetBytes(v)); }
    public void UsVarChar(string v) { v ??= ""; UShort(v.Length); Bytes(Encoding.Unicode.GetBytes(v)); }

    public void Plp(byte[] v)
    {
        if (v == null) { ULong(ulong.MaxValue); return; }
        ULong((ulong)v.Length);
        if (v.Length > 0) { UInt((uint)v.Length); Bytes(v); }
        UInt(0);
    }

    /// <summary>A token whose body starts with a 2-byte length: the body is built by fill.</summary>
    public void LengthToken(byte token, Action<TdsWriter> fill)
    {
        var body = new TdsWriter();
        fill(body);
        Byte(token);
        UShort((int)body.Length);
        Bytes(body.ToArray());
    }

    public void Done(byte token, ushort status, ushort curCmd, long count)
    {
        Byte(token); UShort(status); UShort(curCmd); Long(count);
    }

    public void Error(int number, byte state, byte cls, string message, string server, string proc = "", int line = 1)
    {
        LengthToken(Tds.Error, w =>
        {
            w.Int(number); w.Byte(state); w.Byte(cls);
            w.UsVarChar(message); w.BVarChar(server); w.BVarChar(proc); w.Int(line);
        });
    }

    public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
    {
        LengthToken(Tds.EnvChange, w =>
        {
            w.Byte(type);
            w.Byte(newValue.Length); w.Bytes(newValue);
            w.Byte(oldValue.Length); w.Bytes(oldValue);
        });
    }

    public void EnvChange(byte type, string newValue, string oldValue)
    {
        LengthToken(Tds.EnvChange, w => { w.Byte(type); w.BVarChar(newValue); w.BVarChar(oldValue); });
    }
}

/// <summary>A TDS TYPE_INFO: what SqlClient declares for a parameter, or what a result column is sent as.</summary>
sealed class TypeInfo
{
    public const byte Guid = 0x24, IntN = 0x26, DateN = 0x28, TimeN = 0x29, DateTime2N = 0x2A, DateTimeOffsetN = 0x2B,
        Int1 = 0x30, Bit = 0x32, Int2 = 0x34, Int4 = 0x38, DateTim4 = 0x3A, Flt4 = 0x3B, Money = 0x3C, DateTime = 0x3D,
        Flt8 = 0x3E, Money4 = 0x7A, Int8 = 0x7F, BitN = 0x68, DecimalN = 0x6A, NumericN = 0x6C, FltN = 0x6D, MoneyN = 0x6E,
        DateTimN = 0x6F, BigVarBinary = 0xA5, BigVarChar = 0xA7, BigBinary = 0xAD, BigChar = 0xAF, NVarChar = 0xE7,
        NChar = 0xEF, Xml = 0xF1;

    public byte Type;
    public int MaxLen;          // byte length for fixed/N types, ushort max length (0xFFFF = max) for character/binary
    public byte Precision, Scale;
    public byte[] Collation;

    static bool UShortLen(byte t) => t is BigVarBinary or BigVarChar or BigBinary or BigChar or NVarChar or NChar;
    static bool IsChar(byte t) => t is BigVarChar or BigChar or NVarChar or NChar;
    public bool Plp => Type == Xml || (UShortLen(Type) && MaxLen == 0xFFFF);

    static int FixedLen(byte t) => t switch
    {
        Int1 or Bit => 1, Int2 => 2, Int4 or DateTim4 or Flt4 or Money4 => 4, Money or DateTime or Flt8 or Int8 => 8, _ => -1
    };

    /// <summary>
    /// Any type code outside the branches below, such as text, ntext, image or sql_variant, throws
    /// NotSupportedException here, while SQL Server accepts those types in parameters.
    /// </summary>
    public static TypeInfo Read(TdsReader r)
    {
        var ti = new TypeInfo { Type = r.Byte() };
        byte t = ti.Type;
        if (FixedLen(t) > 0) ti.MaxLen = FixedLen(t);
        else if (t is Guid or IntN or BitN or FltN or MoneyN or DateTimN) ti.MaxLen = r.Byte();
        else if (t is DecimalN or NumericN) { ti.MaxLen = r.Byte(); ti.Precision = r.Byte(); ti.Scale = r.Byte(); }
        else if (t == DateN) { }
        else if (t is TimeN or DateTime2N or DateTimeOffsetN) ti.Scale = r.Byte();
        else if (UShortLen(t))
        {
            ti.MaxLen = r.UShort();
            if (IsChar(t)) ti.Collation = r.Bytes(5);
        }
        else if (t == Xml)
        {
            // The schema names of a typed xml parameter are read and dropped, so values are never
            // validated against an xml schema collection as SQL Server does.
            if (r.Byte() != 0) { r.BVarChar(); r.BVarChar(); r.UsVarChar(); }
        }
        else throw new NotSupportedException($"TDS data type 0x{t:X2} is not supported by this stand-in.");
        return ti;
    }

    public void Write(TdsWriter w)
    {
        w.Byte(Type);
        if (FixedLen(Type) > 0) return;
        if (Type is Guid or IntN or BitN or FltN or MoneyN or DateTimN) w.Byte(MaxLen);
        else if (Type is DecimalN or NumericN) { w.Byte(17); w.Byte(Precision); w.Byte(Scale); }
        else if (Type is TimeN or DateTime2N or DateTimeOffsetN) w.Byte(Scale);
        else if (UShortLen(Type))
        {
            w.UShort(MaxLen);
            if (IsChar(Type)) w.Bytes(Collation ?? Tds.Collation);
        }
        else if (Type == Xml) w.Byte(0);
    }

    static readonly System.DateTime Base1900 = new System.DateTime(1900, 1, 1);

    /// <summary>Reads one value of this type; strings come back as string, Guid as Guid, and so on; NULL as null.</summary>
    public object ReadValue(TdsReader r)
    {
        byte t = Type;
        int len;
        if (FixedLen(t) > 0) len = FixedLen(t);
        else if (Plp)
        {
            var bytes = r.Plp();
            if (bytes == null) return null;
            return DecodeBytes(bytes);
        }
        else if (UShortLen(t))
        {
            len = r.UShort();
            if (len == 0xFFFF) return null;
            return DecodeBytes(r.Bytes(len));
        }
        else
        {
            len = r.Byte();
            if (len == 0) return null;
        }
        var b = r.Bytes(len);
        switch (t)
        {
            case Int1: case Bit: case Int2: case Int4: case Int8: case IntN: case BitN:
                if (t is Bit or BitN) return b[0] != 0;
                return len switch { 1 => (object)(int)b[0], 2 => (int)BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) };
            case Flt4: case Flt8: case FltN:
                return len == 4 ? (double)BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
            case Money: case Money4: case MoneyN:
                if (len == 4) return BitConverter.ToInt32(b) / 10000m;
                return (((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m;
            case DateTim4: case DateTime: case DateTimN:
                if (len == 4) return Base1900.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
                return Base1900.AddDays(BitConverter.ToInt32(b, 0)).AddTicks((long)Math.Round(BitConverter.ToUInt32(b, 4) * (10_000_000.0 / 300)));
            case Guid:
                return new System.Guid(b);
            case DecimalN: case NumericN:
                return ToDecimal(b, Scale);
            case DateN:
                return Date(b, 0);
            case TimeN:
                return new System.DateTime(1900, 1, 1).Add(Time(b, 0, len));
            case DateTime2N:
                return Date(b, len - 3).Add(Time(b, 0, len - 3));
            case DateTimeOffsetN:
                var utc = Date(b, len - 5).Add(Time(b, 0, len - 5));
                short offset = BitConverter.ToInt16(b, len - 2);
                return new DateTimeOffset(utc.AddMinutes(offset), TimeSpan.FromMinutes(offset));
        }
        throw new NotSupportedException($"TDS data type 0x{t:X2} is not supported by this stand-in.");
    }

    object DecodeBytes(byte[] bytes)
    {
        if (Type is BigVarBinary or BigBinary) return bytes;
        if (Type is NVarChar or NChar or Xml)
        {
            var s = Encoding.Unicode.GetString(bytes);
            return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
        }
        return Tds.Ansi.GetString(bytes);
    }

    TimeSpan Time(byte[] b, int off, int len)
    {
        long v = 0;
        for (int i = len - 1; i >= 0; i--) v = (v << 8) | b[off + i];
        for (int i = Scale; i < 7; i++) v *= 10;
        return new TimeSpan(v);
    }

    static System.DateTime Date(byte[] b, int off) => new System.DateTime(1, 1, 1).AddDays(b[off] | (b[off + 1] << 8) | (b[off + 2] << 16));

    static decimal ToDecimal(byte[] b, int scale)
    {
        bool negative = b[0] == 0;
        var mag = new BigInteger(b.AsSpan(1), isUnsigned: true);
        while (scale > 28 || mag > MaxMantissa) { mag /= 10; scale--; }
        var m = mag.ToByteArray(isUnsigned: true);
        Array.Resize(ref m, 12);
        return new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), negative, (byte)Math.Max(scale, 0));
    }

    static readonly BigInteger MaxMantissa = (BigInteger.One << 96) - 1;

    /// <summary>Writes a value in this type (converting what PostgreSQL or a variable holds).</summary>
    public void WriteValue(TdsWriter w, object v)
    {
        if (v is DBNull) v = null;
        byte t = Type;
        if (Plp)
        {
            w.Plp(v == null ? null : EncodeBytes(v, int.MaxValue));
            return;
        }
        if (UShortLen(t))
        {
            if (v == null) { w.UShort(0xFFFF); return; }
            var bytes = EncodeBytes(v, MaxLen);
            w.UShort(bytes.Length); w.Bytes(bytes);
            return;
        }
        bool fixedLen = FixedLen(t) > 0;
        if (v == null)
        {
            if (fixedLen) throw new InvalidOperationException("NULL in a non-nullable type");
            w.Byte(0);
            return;
        }
        void Len(int n) { if (!fixedLen) w.Byte(n); }
        switch (t)
        {
            case Int1: case Int2: case Int4: case Int8: case IntN:
                Len(MaxLen);
                long l = Convert.ToInt64(v is bool bv ? (bv ? 1 : 0) : v);
                if (MaxLen == 1) w.Byte((byte)l); else if (MaxLen == 2) w.UShort((ushort)(short)l); else if (MaxLen == 4) w.Int((int)l); else w.Long(l);
                return;
            case Bit: case BitN:
                Len(1); w.Byte(Convert.ToBoolean(v) ? 1 : 0); return;
            case Flt4: case Flt8: case FltN:
                Len(MaxLen);
                if (MaxLen == 4) w.Bytes(BitConverter.GetBytes(Convert.ToSingle(v))); else w.Bytes(BitConverter.GetBytes(Convert.ToDouble(v)));
                return;
            case Money: case Money4: case MoneyN:
                Len(MaxLen);
                long money = (long)Math.Round(Convert.ToDecimal(v) * 10000m);
                if (MaxLen == 4) w.Int((int)money); else { w.Int((int)(money >> 32)); w.UInt((uint)money); }
                return;
            case DateTime: case DateTimN: case DateTim4:
            {
                var d = ToDateTime(v);
                if (MaxLen == 4)
                {
                    Len(4); w.UShort((d.Date - Base1900).Days); w.UShort((int)d.TimeOfDay.TotalMinutes); return;
                }
                int days = (d.Date - Base1900).Days;
                long ticks = (long)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                if (ticks >= 300L * 86400) { days++; ticks = 0; }
                Len(8); w.Int(days); w.UInt((uint)ticks);
                return;
            }
            case Guid:
                Len(16); w.Bytes((v is System.Guid g ? g : System.Guid.Parse(v.ToString())).ToByteArray()); return;
            case DecimalN: case NumericN:
                WriteDecimal(w, Convert.ToDecimal(v is string sv ? decimal.Parse(sv, System.Globalization.CultureInfo.InvariantCulture) : v), Scale);
                return;
            case DateN:
            {
                int days = (ToDateTime(v).Date - new System.DateTime(1, 1, 1)).Days;
                w.Byte(3); w.Byte(days); w.Byte(days >> 8); w.Byte(days >> 16); return;
            }
            case TimeN: case DateTime2N: case DateTimeOffsetN:
            {
                var d = v is DateTimeOffset dto ? dto.UtcDateTime : ToDateTime(v);
                int tl = Scale <= 2 ? 3 : Scale <= 4 ? 4 : 5;
                long units = d.TimeOfDay.Ticks;
                for (int i = Scale; i < 7; i++) units /= 10;
                int total = tl + (t == TimeN ? 0 : 3) + (t == DateTimeOffsetN ? 2 : 0);
                w.Byte(total);
                for (int i = 0; i < tl; i++) w.Byte((int)(units >> (8 * i)));
                if (t != TimeN) { int days = (d.Date - new System.DateTime(1, 1, 1)).Days; w.Byte(days); w.Byte(days >> 8); w.Byte(days >> 16); }
                if (t == DateTimeOffsetN) w.UShort(v is DateTimeOffset o ? (int)o.Offset.TotalMinutes : 0);
                return;
            }
        }
        throw new NotSupportedException($"TDS data type 0x{t:X2} is not supported by this stand-in.");
    }

    static System.DateTime ToDateTime(object v) => v switch
    {
        System.DateTime d => d.Kind == DateTimeKind.Utc ? d.ToLocalTime() : d,
        DateTimeOffset o => o.LocalDateTime,
        DateOnly d => d.ToDateTime(TimeOnly.MinValue),
        _ => System.DateTime.Parse(v.ToString(), System.Globalization.CultureInfo.InvariantCulture)
    };

    byte[] EncodeBytes(object v, int maxBytes)
    {
        byte[] bytes;
        if (v is byte[] raw) bytes = raw;
        else
        {
            string s = v switch
            {
                System.Guid g => g.ToString().ToUpperInvariant(),
                System.DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                bool b => b ? "1" : "0",
                IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
                _ => v.ToString()
            };
            bytes = Type is NVarChar or NChar or Xml ? Encoding.Unicode.GetBytes(s) : Type is BigVarChar or BigChar ? Tds.Ansi.GetBytes(s) : Encoding.UTF8.GetBytes(s);
        }
        if (bytes.Length > maxBytes) Array.Resize(ref bytes, Type is NVarChar or NChar ? maxBytes & ~1 : maxBytes);
        return bytes;
    }

    static void WriteDecimal(TdsWriter w, decimal v, int scale)
    {
        v = Math.Round(v, Math.Min(scale, 28), MidpointRounding.AwayFromZero);
        int[] bits = decimal.GetBits(v);
        int vs = (bits[3] >> 16) & 0xFF;
        bool negative = bits[3] < 0;
        var m = ((BigInteger)(uint)bits[2] << 64) | ((BigInteger)(uint)bits[1] << 32) | (uint)bits[0];
        if (scale > vs) m *= BigInteger.Pow(10, scale - vs);
        else if (scale < vs) m /= BigInteger.Pow(10, vs - scale);
        var mb = m.ToByteArray(isUnsigned: true);
        Array.Resize(ref mb, 16);
        // Every decimal value goes out as 17 bytes whatever the precision, whereas SQL Server
        // sizes it by precision: 5 bytes up to 9 digits, 9 up to 19, 13 up to 28 and 17 up to 38.
        w.Byte(17); w.Byte(negative && !m.IsZero ? 0 : 1); w.Bytes(mb);
    }

    /// <summary>The type a result column of this .NET type (as Npgsql reads it) is sent as.</summary>
    public static TypeInfo ForColumn(Type clr, IEnumerable<object> values)
    {
        if (clr == typeof(short)) return new TypeInfo { Type = IntN, MaxLen = 2 };
        if (clr == typeof(int)) return new TypeInfo { Type = IntN, MaxLen = 4 };
        if (clr == typeof(long)) return new TypeInfo { Type = IntN, MaxLen = 8 };
        if (clr == typeof(bool)) return new TypeInfo { Type = BitN, MaxLen = 1 };
        if (clr == typeof(double)) return new TypeInfo { Type = FltN, MaxLen = 8 };
        if (clr == typeof(float)) return new TypeInfo { Type = FltN, MaxLen = 4 };
        if (clr == typeof(System.Guid)) return new TypeInfo { Type = Guid, MaxLen = 16 };
        if (clr == typeof(System.DateTime) || clr == typeof(DateTimeOffset) || clr == typeof(DateOnly))
            return new TypeInfo { Type = DateTimN, MaxLen = 8 };
        if (clr == typeof(decimal))
        {
            int scale = 0;
            foreach (var v in values)
                if (v is decimal d) scale = Math.Max(scale, (decimal.GetBits(d)[3] >> 16) & 0xFF);
            return new TypeInfo { Type = DecimalN, MaxLen = 17, Precision = 38, Scale = (byte)scale };
        }
        if (clr == typeof(byte[]))
        {
            bool big = values.Any(v => v is byte[] b && b.Length > 8000);
            return new TypeInfo { Type = BigVarBinary, MaxLen = big ? 0xFFFF : 8000 };
        }
        bool longText = values.Any(v => v != null && v is not DBNull && v.ToString().Length > 4000);
        return new TypeInfo { Type = NVarChar, MaxLen = longText ? 0xFFFF : 8000, Collation = Tds.Collation };
    }
}
