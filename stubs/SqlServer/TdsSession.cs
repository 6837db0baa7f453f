// Part of the SQL Server stand-in (see Program.cs): one client connection, spoken in TDS 7.4 as far
// as Mono's System.Data.SqlClient needs it: pre-login without encryption, login, SQL batches, RPC
// calls of sp_executesql, result sets, row counts and errors.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    public class TdsSession
    {
        private const byte PacketSqlBatch = 0x01, PacketRpc = 0x03, PacketReply = 0x04, PacketAttention = 0x06, PacketLogin = 0x10, PacketPreLogin = 0x12;
        private const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        private const int PacketSize = 4096;
        private const ushort ProcExecuteSql = 10;
        private static readonly byte[] m_Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly DateTime m_BaseDate = new DateTime(1900, 1, 1);

        private readonly TcpClient m_Client;
        private readonly NetworkStream m_Stream;
        private readonly SqliteDatabase m_Database;

        public TdsSession(TcpClient pClient, SqliteDatabase pDatabase)
        {
            m_Client = pClient;
            m_Stream = pClient.GetStream();
            m_Database = pDatabase;
        }

        public void Run()
        {
            try
            {
                byte nType;
                byte[] pMessage;
                // Messages are handled strictly in turn, each reply written before the next
                // message is read.
                while (ReadMessage(out nType, out pMessage))
                {
                    switch (nType)
                    {
                        case PacketPreLogin: WriteMessage(PreLoginReply()); break;
                        case PacketLogin: WriteMessage(LoginReply()); break;
                        case PacketSqlBatch: WriteMessage(Reply(() => SqlBatch(pMessage), false)); break;
                        case PacketRpc: WriteMessage(Reply(() => Rpc(pMessage), true)); break;
                        // An attention is answered with a DONE at once. Every earlier request has
                        // already completed by then, so nothing is cancelled, unlike SQL Server,
                        // which stops the running request.
                        case PacketAttention: WriteMessage(Done(0xFD, DoneAttention, 0, 0)); break;
                        default: WriteMessage(Reply(() => { throw new NotSupportedException("TDS packet type " + nType + " is not supported by the stand-in"); }, false)); break;
                    }
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                m_Client.Close();
            }
        }

        #region Packets

        private bool ReadMessage(out byte nType, out byte[] pMessage)
        {
            MemoryStream pBody = new MemoryStream();
            byte[] pHeader = new byte[8];
            nType = 0;
            pMessage = null;
            while (true)
            {
                if (!ReadFull(pHeader))
                    return false;
                nType = pHeader[0];
                byte[] pPayload = new byte[((pHeader[2] << 8) | pHeader[3]) - 8];
                if (!ReadFull(pPayload))
                    return false;
                pBody.Write(pPayload, 0, pPayload.Length);
                if ((pHeader[1] & 0x01) != 0)
                    break;
            }
            pMessage = pBody.ToArray();
            return true;
        }

        private bool ReadFull(byte[] pBuffer)
        {
            int nRead = 0;
            while (nRead < pBuffer.Length)
            {
                int n = m_Stream.Read(pBuffer, nRead, pBuffer.Length - nRead);
                if (n <= 0)
                    return false;
                nRead += n;
            }
            return true;
        }

        private void WriteMessage(byte[] pMessage)
        {
            int nOffset = 0;
            byte nPacketId = 1;
            do
            {
                int nLength = Math.Min(PacketSize - 8, pMessage.Length - nOffset);
                bool bLast = nOffset + nLength >= pMessage.Length;
                byte[] pPacket = new byte[nLength + 8];
                pPacket[0] = PacketReply;
                pPacket[1] = (byte)(bLast ? 0x01 : 0x00);
                pPacket[2] = (byte)((nLength + 8) >> 8);
                pPacket[3] = (byte)(nLength + 8);
                pPacket[6] = nPacketId++;
                Buffer.BlockCopy(pMessage, nOffset, pPacket, 8, nLength);
                m_Stream.Write(pPacket, 0, pPacket.Length);
                nOffset += nLength;
            } while (nOffset < pMessage.Length);
        }

        #endregion

        #region Pre-login and login

        /// <summary>
        /// VERSION, ENCRYPTION (not supported, so no TLS follows), INSTOPT and MARS (off).
        /// </summary>
        private static byte[] PreLoginReply()
        {
            byte[][] pOptions = { new byte[] { 11, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0x00 }, new byte[] { 0x00 } };
            byte[] pTokens = { 0x00, 0x01, 0x02, 0x04 };
            MemoryStream pBody = new MemoryStream();
            int nOffset = pOptions.Length * 5 + 1;
            foreach (byte[] pOption in pOptions)
            {
                pBody.WriteByte(pTokens[pBody.Length / 5]);
                pBody.Write(new byte[] { (byte)(nOffset >> 8), (byte)nOffset, 0, (byte)pOption.Length }, 0, 4);
                nOffset += pOption.Length;
            }
            pBody.WriteByte(0xFF);
            foreach (byte[] pOption in pOptions)
                pBody.Write(pOption, 0, pOption.Length);
            return pBody.ToArray();
        }

        /// <summary>
        /// Every login is accepted; every catalog name reaches the one database.
        /// </summary>
        private static byte[] LoginReply()
        {
            MemoryStream pBody = new MemoryStream();
            BinaryWriter pWriter = new BinaryWriter(pBody);

            pWriter.Write((byte)0xE3);
            pWriter.Write((ushort)(1 + 1 + 5 + 1));
            pWriter.Write((byte)7);
            pWriter.Write((byte)5);
            pWriter.Write(m_Collation);
            pWriter.Write((byte)0);

            string strName = "SQL Server stand-in";
            pWriter.Write((byte)0xAD);
            pWriter.Write((ushort)(1 + 4 + 1 + strName.Length * 2 + 4));
            pWriter.Write((byte)1);
            pWriter.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            WriteBVarChar(pWriter, strName);
            pWriter.Write(new byte[] { 11, 0, 0, 0 });

            pWriter.Write(Done(0xFD, 0, 0, 0));
            return pBody.ToArray();
        }

        #endregion

        #region Requests

        private BatchResult SqlBatch(byte[] pMessage)
        {
            int nStart = AllHeadersLength(pMessage);
            return m_Database.Execute(Encoding.Unicode.GetString(pMessage, nStart, pMessage.Length - nStart), null);
        }

        /// <summary>
        /// sp_executesql: the statement, the parameter declarations, then the named values.
        /// </summary>
        private BatchResult Rpc(byte[] pMessage)
        {
            BinaryReader pReader = new BinaryReader(new MemoryStream(pMessage));
            pReader.ReadBytes(AllHeadersLength(pMessage));
            ushort nNameLength = pReader.ReadUInt16();
            bool bExecuteSql = nNameLength == 0xFFFF
                ? pReader.ReadUInt16() == ProcExecuteSql
                : string.Equals(Encoding.Unicode.GetString(pReader.ReadBytes(nNameLength * 2)), "sp_executesql", StringComparison.OrdinalIgnoreCase);
            // Any other procedure raises an error here, whereas SQL Server runs any stored
            // procedure called by name.
            if (!bExecuteSql)
                throw new NotSupportedException("The stand-in runs only sp_executesql");
            pReader.ReadUInt16();

            string strSql = null;
            Dictionary<string, object> pParameters = new Dictionary<string, object>();
            for (int i = 0; pReader.BaseStream.Position < pReader.BaseStream.Length; i++)
            {
                string strName = Encoding.Unicode.GetString(pReader.ReadBytes(pReader.ReadByte() * 2));
                pReader.ReadByte();
                object pValue = ReadParameterValue(pReader);
                if (i == 0)
                    strSql = (string)pValue;
                else if (i > 1)
                    pParameters[strName] = pValue;
            }
            return m_Database.Execute(strSql, pParameters);
        }

        private static int AllHeadersLength(byte[] pMessage)
        {
            return BitConverter.ToInt32(pMessage, 0);
        }

        private static object ReadParameterValue(BinaryReader pReader)
        {
            byte nType = pReader.ReadByte();
            switch (nType)
            {
                case 0x26: case 0x6D: case 0x68: case 0x6F:
                    {
                        pReader.ReadByte();
                        byte nLength = pReader.ReadByte();
                        if (nLength == 0) return null;
                        byte[] pData = pReader.ReadBytes(nLength);
                        if (nType == 0x6D) return nLength == 4 ? BitConverter.ToSingle(pData, 0) : BitConverter.ToDouble(pData, 0);
                        // Datetime and smalldatetime parameters reach SQLite as text, not as date
                        // values as in SQL Server; for example, a value with no milliseconds is
                        // passed as "yyyy-MM-dd HH:mm:ss".
                        if (nType == 0x6F) return DateTimeToText(nLength == 4
                            ? m_BaseDate.AddDays(BitConverter.ToUInt16(pData, 0)).AddMinutes(BitConverter.ToUInt16(pData, 2))
                            : m_BaseDate.AddDays(BitConverter.ToInt32(pData, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(pData, 4) / 0.3)));
                        long nValue = 0;
                        for (int i = nLength - 1; i >= 0; i--) nValue = (nValue << 8) | pData[i];
                        if (nLength == 2) nValue = (short)nValue;
                        if (nLength == 4) nValue = (int)nValue;
                        return nValue;
                    }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                    {
                        ushort nMaxLength = pReader.ReadUInt16();
                        bool bBinary = nType == 0xA5 || nType == 0xAD;
                        if (!bBinary) pReader.ReadBytes(5);
                        byte[] pData = nMaxLength == 0xFFFF ? ReadPlp(pReader) : ReadShortData(pReader);
                        return pData == null || bBinary ? (object)pData : Decode(nType, pData);
                    }
                case 0x63: case 0x23: case 0x22:
                    {
                        pReader.ReadInt32();
                        if (nType != 0x22) pReader.ReadBytes(5);
                        int nLength = pReader.ReadInt32();
                        if (nLength < 0) return null;
                        byte[] pData = pReader.ReadBytes(nLength);
                        return nType == 0x22 ? (object)pData : Decode(nType, pData);
                    }
                default:
                    // Decimal, uniqueidentifier and every other parameter type not listed above
                    // raise an error, though SQL Server accepts them.
                    throw new NotSupportedException("Parameter type 0x" + nType.ToString("X2") + " is not supported by the stand-in");
            }
        }

        private static string Decode(byte nType, byte[] pData)
        {
            bool bUnicode = nType == 0xE7 || nType == 0xEF || nType == 0x63;
            return bUnicode ? Encoding.Unicode.GetString(pData) : Encoding.UTF8.GetString(pData);
        }

        private static byte[] ReadShortData(BinaryReader pReader)
        {
            ushort nLength = pReader.ReadUInt16();
            return nLength == 0xFFFF ? null : pReader.ReadBytes(nLength);
        }

        private static byte[] ReadPlp(BinaryReader pReader)
        {
            if (pReader.ReadUInt64() == ulong.MaxValue)
                return null;
            MemoryStream pData = new MemoryStream();
            for (uint nChunk = pReader.ReadUInt32(); nChunk > 0; nChunk = pReader.ReadUInt32())
                pData.Write(pReader.ReadBytes((int)nChunk), 0, (int)nChunk);
            return pData.ToArray();
        }

        private static string DateTimeToText(DateTime pTime)
        {
            return pTime.ToString(pTime.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : SqliteDatabase.DateTimeFormat, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Replies

        /// <summary>
        /// The result sets of a request, then its final DONE (DONEPROC for an RPC); a failure gives
        /// an ERROR token, which the client raises as a SqlException.
        /// </summary>
        private static byte[] Reply(Func<BatchResult> pRequest, bool bRpc)
        {
            MemoryStream pBody = new MemoryStream();
            BinaryWriter pWriter = new BinaryWriter(pBody);
            byte nDoneToken = bRpc ? (byte)0xFF : (byte)0xFD;
            try
            {
                BatchResult pResult = pRequest();
                foreach (ResultSet pSet in pResult.Sets)
                {
                    WriteResultSet(pWriter, pSet);
                    pWriter.Write(Done(nDoneToken, (ushort)(DoneMore | DoneCount), 0xC1, pSet.Rows.Count));
                }
                if (bRpc)
                {
                    pWriter.Write(Done(nDoneToken, (ushort)(DoneMore | DoneCount), 0, pResult.RecordsAffected));
                    pWriter.Write((byte)0x79);
                    pWriter.Write(0);
                    pWriter.Write(Done(0xFE, 0, 0, 0));
                }
                else
                {
                    pWriter.Write(Done(0xFD, DoneCount, 0, pResult.RecordsAffected));
                }
            }
            catch (Exception pError)
            {
                pBody.SetLength(0);
                WriteError(pWriter, pError.Message);
                pWriter.Write(Done(bRpc ? (byte)0xFE : (byte)0xFD, DoneError, 0, 0));
            }
            return pBody.ToArray();
        }

        private static byte[] Done(byte nToken, ushort nStatus, ushort nCommand, long nCount)
        {
            MemoryStream pBody = new MemoryStream();
            BinaryWriter pWriter = new BinaryWriter(pBody);
            pWriter.Write(nToken);
            pWriter.Write(nStatus);
            pWriter.Write(nCommand);
            pWriter.Write(nCount);
            return pBody.ToArray();
        }

        private static void WriteError(BinaryWriter pWriter, string strMessage)
        {
            string strServer = "stand-in";
            pWriter.Write((byte)0xAA);
            pWriter.Write((ushort)(4 + 1 + 1 + 2 + strMessage.Length * 2 + 1 + strServer.Length * 2 + 1 + 4));
            // Every failure is reported as error 50000, state 1, severity 16, carrying the SQLite
            // message, rather than with SQL Server's own number and text for that failure.
            pWriter.Write(50000);
            pWriter.Write((byte)1);
            pWriter.Write((byte)16);
            pWriter.Write((ushort)strMessage.Length);
            pWriter.Write(Encoding.Unicode.GetBytes(strMessage));
            WriteBVarChar(pWriter, strServer);
            WriteBVarChar(pWriter, "");
            pWriter.Write(1);
        }

        private static void WriteBVarChar(BinaryWriter pWriter, string strValue)
        {
            if (strValue.Length > 255) strValue = strValue.Substring(0, 255);
            pWriter.Write((byte)strValue.Length);
            pWriter.Write(Encoding.Unicode.GetBytes(strValue));
        }

        private static void WriteResultSet(BinaryWriter pWriter, ResultSet pSet)
        {
            pWriter.Write((byte)0x81);
            pWriter.Write((ushort)pSet.Names.Length);
            for (int i = 0; i < pSet.Names.Length; i++)
            {
                pWriter.Write(0);
                // Every column is flagged nullable, while SQL Server marks NOT NULL columns as
                // such.
                pWriter.Write((ushort)0x0001);
                switch (pSet.Kinds[i])
                {
                    case ColumnKind.Int: pWriter.Write(new byte[] { 0x26, 4 }); break;
                    case ColumnKind.SmallInt: pWriter.Write(new byte[] { 0x26, 2 }); break;
                    case ColumnKind.TinyInt: pWriter.Write(new byte[] { 0x26, 1 }); break;
                    case ColumnKind.BigInt: pWriter.Write(new byte[] { 0x26, 8 }); break;
                    case ColumnKind.Float: pWriter.Write(new byte[] { 0x6D, 8 }); break;
                    case ColumnKind.Bit: pWriter.Write(new byte[] { 0x68, 1 }); break;
                    case ColumnKind.DateTime: pWriter.Write(new byte[] { 0x6F, 8 }); break;
                    case ColumnKind.Binary: pWriter.Write(new byte[] { 0xA5, 0xFF, 0xFF }); break;
                    // Every text column is sent as nvarchar(max) with one fixed collation,
                    // whatever its declared length or type. SQL Server sends the declared type, so
                    // a char(n) value comes back padded to n there but unpadded here.
                    default: pWriter.Write(new byte[] { 0xE7, 0xFF, 0xFF }); pWriter.Write(m_Collation); break;
                }
                WriteBVarChar(pWriter, pSet.Names[i]);
            }
            foreach (object[] pRow in pSet.Rows)
            {
                pWriter.Write((byte)0xD1);
                for (int i = 0; i < pRow.Length; i++)
                    WriteValue(pWriter, pSet.Kinds[i], pRow[i]);
            }
        }

        private static void WriteValue(BinaryWriter pWriter, ColumnKind pKind, object pValue)
        {
            if (pValue == null)
            {
                if (pKind == ColumnKind.Binary || pKind == ColumnKind.Text)
                    pWriter.Write(ulong.MaxValue);
                else
                    pWriter.Write((byte)0);
                return;
            }
            switch (pKind)
            {
                case ColumnKind.Int: pWriter.Write((byte)4); pWriter.Write((int)pValue); break;
                case ColumnKind.SmallInt: pWriter.Write((byte)2); pWriter.Write((short)pValue); break;
                case ColumnKind.TinyInt: pWriter.Write((byte)1); pWriter.Write((byte)pValue); break;
                case ColumnKind.BigInt: pWriter.Write((byte)8); pWriter.Write((long)pValue); break;
                case ColumnKind.Float: pWriter.Write((byte)8); pWriter.Write((double)pValue); break;
                case ColumnKind.Bit: pWriter.Write((byte)1); pWriter.Write((bool)pValue ? (byte)1 : (byte)0); break;
                case ColumnKind.DateTime:
                    {
                        DateTime pTime = (DateTime)pValue;
                        pWriter.Write((byte)8);
                        pWriter.Write((pTime.Date - m_BaseDate).Days);
                        pWriter.Write((uint)Math.Round(pTime.TimeOfDay.TotalMilliseconds * 0.3));
                        break;
                    }
                default:
                    {
                        byte[] pData = pKind == ColumnKind.Binary ? (byte[])pValue : Encoding.Unicode.GetBytes((string)pValue);
                        pWriter.Write((ulong)pData.Length);
                        if (pData.Length > 0)
                        {
                            pWriter.Write((uint)pData.Length);
                            pWriter.Write(pData);
                        }
                        pWriter.Write(0u);
                        break;
                    }
            }
        }

        #endregion
    }
}
