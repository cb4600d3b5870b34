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

namespace SqlServerStandIn
{
    public class TdsServer : IDisposable
    {
        const string N = "SqlServerStandIn";
        static readonly DateTime D0 = new DateTime(1900, 1, 1);
        static readonly CultureInfo I = CultureInfo.InvariantCulture;
        readonly SqliteConnection db = new SqliteConnection("Data Source=:memory:");
        TcpListener listener;

        public TdsServer(int port) { Port = port; db.Open(); }
        public int Port { get; private set; }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Go(() => { for (;;) { var c = listener.AcceptTcpClient(); Go(() => Serve(c)); } });
        }

        public void Execute(string sql) { lock (db) using (var c = new SqliteCommand(sql, db)) c.ExecuteNonQuery(); }
        public void Dispose() => listener?.Stop();

        static void Go(Action a) => new Thread(() => { try { a(); } catch { } }) { IsBackground = true }.Start();

        static byte[] Read(Stream s, int n)
        {
            var b = new byte[n];
            for (int i = 0, k; i < n; i += k) if ((k = s.Read(b, i, n - i)) < 1) throw new EndOfStreamException();
            return b;
        }

        void Serve(TcpClient c)
        {
            using (c)
            {
                var s = c.GetStream();
                for (;;)
                {
                    var m = new MemoryStream();
                    byte[] h;
                    do { h = Read(s, 8); var p = Read(s, (h[2] << 8 | h[3]) - 8); m.Write(p, 0, p.Length); } while ((h[1] & 1) == 0);
                    var o = new MemoryStream();
                    var w = new BinaryWriter(o, Encoding.Unicode);
                    if (h[0] == 0x12) w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 255, 16, 0, 0, 0, 0, 0, 2 });
                    else if (h[0] == 0x10) Login(w, m.ToArray());
                    else if (h[0] == 6) Done(w, 0x20, 0, 0);
                    else Run(w, h[0], m.ToArray());
                    var d = o.ToArray();
                    o = new MemoryStream();
                    for (int i = 0; ; i += 4088)
                    {
                        int n = Math.Min(4088, d.Length - i);
                        bool last = i + n == d.Length;
                        o.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)(n + 8 >> 8), (byte)(n + 8), 0, 0, 1, 0 }, 0, 8);
                        o.Write(d, i, n);
                        if (last) break;
                    }
                    o.WriteTo(s);
                }
            }
        }

        static void Login(BinaryWriter w, byte[] m)
        {
            var d = Encoding.Unicode.GetString(m, BitConverter.ToUInt16(m, 68), BitConverter.ToUInt16(m, 70) * 2);
            Tok(w, 0xAD, x => { x.Write((byte)1); x.Write(0x04000074); B(x, N); x.Write(16); });
            Env(w, 1, d == "" ? "master" : d);
            Env(w, 4, "4096");
            Tok(w, 0xE3, x => x.Write(new byte[] { 7, 5, 9, 4, 0xD0, 0, 0x34, 0 }));
            Done(w, 0, 0, 0);
        }

        void Run(BinaryWriter w, int t, byte[] m)
        {
            int p = BitConverter.ToInt32(m, 0);
            long k = 0;
            lock (db) using (var c = new SqliteCommand(db))
                try
                {
                    if (t == 1) c.CommandText = Encoding.Unicode.GetString(m, p, m.Length - p);
                    else
                    {
                        int l = BitConverter.ToUInt16(m, p);
                        p += l == 0xFFFF ? 6 : 4 + l * 2;
                        for (int i = 0; p < m.Length; i++)
                        {
                            var n = Encoding.Unicode.GetString(m, p + 1, m[p] * 2);
                            p += m[p] * 2 + 2;
                            var v = Val(m, ref p);
                            if (i == 0) c.CommandText = (string)v;
                            else if (i > 1) c.Parameters.AddWithValue(n, v);
                        }
                    }
                    var n0 = Changes();
                    using (var r = c.ExecuteReader())
                        do if (r.FieldCount > 0) { Rows(w, r); k = w.BaseStream.Length; } while (r.NextResult());
                    Done(w, 0x10, Changes() - n0, 0);
                }
                catch (Exception e)
                {
                    w.BaseStream.SetLength(k);
                    var s = e.Message;
                    Tok(w, 0xAA, x => { x.Write(50000); x.Write((short)0x1001); x.Write((short)s.Length); x.Write(s.ToCharArray()); B(x, N); x.Write((byte)0); x.Write(1); });
                    Done(w, 2, 0, 0);
                }
        }

        long Changes() { using (var q = new SqliteCommand("SELECT total_changes()", db)) return (long)q.ExecuteScalar(); }

        static object Val(byte[] m, ref int p)
        {
            int t = m[p++], l;
            if (t is 0xE7 or 0x63)
            {
                bool nt = t == 0x63;
                l = nt ? 0 : BitConverter.ToUInt16(m, p);
                p += nt ? 9 : 7;
                var o = new MemoryStream();
                if (l == 0xFFFF)
                {
                    if (BitConverter.ToInt64(m, p) == -1) { p += 8; return DBNull.Value; }
                    for (p += 8; (l = BitConverter.ToInt32(m, p)) > 0; p += 4 + l) o.Write(m, p + 4, l);
                    p += 4;
                }
                else
                {
                    l = nt ? BitConverter.ToInt32(m, p) : BitConverter.ToInt16(m, p);
                    p += nt ? 4 : 2;
                    if (l < 0) return DBNull.Value;
                    o.Write(m, p, l);
                    p += l;
                }
                return Encoding.Unicode.GetString(o.ToArray());
            }
            l = t switch
            {
                0x30 or 0x32 => 1, 0x34 => 2, 0x38 or 0x3A or 0x3B => 4, 0x3D or 0x3E or 0x7F => 8,
                0x26 or 0x68 or 0x6D or 0x6F => -1, _ => throw new NotSupportedException("TDS type " + t)
            };
            if (l < 0) { p++; l = m[p++]; }
            int q = p;
            p += l;
            if (l == 0) return DBNull.Value;
            if (t is 0x6D or 0x3B or 0x3E) return l == 4 ? BitConverter.ToSingle(m, q) : BitConverter.ToDouble(m, q);
            if (t is 0x6F or 0x3A or 0x3D)
                return (l == 4 ? D0.AddDays(BitConverter.ToUInt16(m, q)).AddMinutes(BitConverter.ToUInt16(m, q + 2))
                    : D0.AddDays(BitConverter.ToInt32(m, q)).AddMilliseconds(BitConverter.ToUInt32(m, q + 4) / .3)).ToString("yyyy-MM-dd HH:mm:ss.fff");
            return l == 1 ? m[q] : l == 2 ? BitConverter.ToInt16(m, q) : l == 4 ? BitConverter.ToInt32(m, q) : BitConverter.ToInt64(m, q);
        }

        static void Rows(BinaryWriter w, SqliteDataReader r)
        {
            int n = r.FieldCount;
            var ty = Enumerable.Range(0, n).Select(i => r.GetDataTypeName(i).ToUpper()).ToArray();
            var rows = new List<object[]>();
            while (r.Read()) rows.Add(Enumerable.Range(0, n).Select(i => { try { return r.GetValue(i); } catch { return r.GetString(i); } }).ToArray());
            var k = new int[n];
            w.Write((byte)0x81);
            w.Write((short)n);
            for (int i = 0; i < n; i++)
            {
                k[i] = ty[i].Contains("DATE") || ty[i].Contains("TIME") ? 3 : rows.Select(a => a[i]).Where(v => v != DBNull.Value)
                    .Select(v => (int)Convert.GetTypeCode(v) is var c && (c == 3 || c > 4 && c < 13 || c == 15 && (decimal)v % 1 == 0) ? 0 : c > 4 && c < 16 ? 1 : 2)
                    .DefaultIfEmpty(2).Max();
                w.Write(0);
                w.Write((short)1);
                w.Write(k[i] == 2 ? new byte[] { 0xE7, 0x40, 0x1F, 9, 4, 0xD0, 0, 0x34 } : new byte[] { (byte)(k[i] == 0 ? 0x26 : k[i] == 1 ? 0x6D : 0x6F), 8 });
                B(w, r.GetName(i));
            }
            foreach (var a in rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < n; i++)
                {
                    var v = a[i];
                    if (k[i] == 2)
                    {
                        var s = v == DBNull.Value ? null : Convert.ToString(v, I);
                        if (s?.Length > 4000) s = s.Substring(0, 4000);
                        w.Write((short)(s == null ? -1 : s.Length * 2));
                        w.Write((s ?? "").ToCharArray());
                    }
                    else if (v == DBNull.Value) w.Write((byte)0);
                    else
                    {
                        w.Write((byte)8);
                        if (k[i] == 0) w.Write(Convert.ToInt64(v));
                        else if (k[i] == 1) w.Write(Convert.ToDouble(v, I));
                        else
                        {
                            var d = Convert.ToDateTime(v, I);
                            w.Write((d.Date - D0).Days);
                            w.Write((int)Math.Round(d.TimeOfDay.TotalMilliseconds * .3));
                        }
                    }
                }
            }
            Done(w, 0x11, rows.Count, 0xC1);
        }

        static void Done(BinaryWriter w, int s, long n, int c) { w.Write((byte)0xFD); w.Write((short)s); w.Write((short)c); w.Write(n); }
        static void B(BinaryWriter w, string s) { w.Write((byte)s.Length); w.Write(s.ToCharArray()); }
        static void Env(BinaryWriter w, int t, string v) => Tok(w, 0xE3, x => { x.Write((byte)t); B(x, v); x.Write((byte)0); });

        static void Tok(BinaryWriter w, int t, Action<BinaryWriter> f)
        {
            var m = new MemoryStream();
            f(new BinaryWriter(m, Encoding.Unicode));
            w.Write((byte)t);
            w.Write((short)m.Length);
            m.WriteTo(w.BaseStream);
        }
    }
}
