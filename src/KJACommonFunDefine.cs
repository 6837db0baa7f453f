/*
 * Static helpers for the KJA database and for byte conversions. Each sensor, image and server-date
 * method opens its own SqlConnection from MSRPKJAConnInfo.KJAConnString and runs one query against
 * a table name built by KJAZipClassName.GetFullTableName. The connection is closed inside a using
 * block, so no connection is shared between calls. The other methods turn objects, files and
 * images into byte arrays and back through BinaryFormatter and MemoryStream, and the two DB image
 * readers pass stored bytes to FunGetImageFromByte. Most failures become null, an empty string or
 * false, some after a message box, and a few methods let exceptions reach the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using IXVOTEC.MSRP.KJASystemInfo;
using System.Windows.Forms;
using System.Drawing;
using IXVOTEC.MSRP.SystemConfig;
using IXVOTEC.MSRP.ZipName;

namespace IXVOTEC.MSRP.KJACommon
{
    /// <summary>
    /// All members are static and the class holds no state, so methods can be called in any order.
    /// </summary>
    public class KJACommonFunDefine
    {
        /// <summary>
        ///  获取传感器地址定义表
        /// </summary>
        /// <param name="SetSensorType">传感器类型ID</param>
        /// <returns></returns>
        public static DataTable FunGetSensorDefineTable( EnuSensorType SetSensorType, string strMineCode, string strGroupCode)
        {
            // Rows come from the physical coding table for the given mine and group, whose name is
            // built from strMineCode and strGroupCode, and are sorted by Address.
            SqlConnection DBConn = new SqlConnection(MSRPKJAConnInfo.KJAConnString);
            string strSelect;
            DataSet ds = new DataSet();
            try
            {
                strSelect = "SELECT * FROM " + KJAZipClassName.GetFullTableName(EnumTableName.SensorPhysicalCoding, strMineCode, strGroupCode);
                string strWhere = " WHERE SensorType IN (SELECT SensorType FROM " + KJAZipClassName.GetFullTableName(EnumTableName.SensorType);
                // For a specific type the filter keeps rows whose SensorType also appears in the
                // sensor type table with that ID, giving "... WHERE SensorType IN (SELECT
                // SensorType FROM <type table> WHERE SensorType=n) ORDER BY Address" for the
                // enum's integer value n. For AnyType the half-built filter is replaced outright,
                // so every row comes back and only the ORDER BY remains.
                if (SetSensorType != EnuSensorType.AnyType)
                    strWhere += (" WHERE SensorType=" + (int)SetSensorType + ") ORDER BY Address");
                else 
                    strWhere = " ORDER BY Address";
                strSelect += strWhere;
               
                // The using block disposes the connection however the block is left, including
                // through the return inside it.
                using (DBConn)
                {
                    DBConn.Open();
                    SqlDataAdapter adp = new SqlDataAdapter(strSelect, DBConn);
                    // Fill creates a table named SensorDefineTable in the DataSet, and it is then
                    // read back by that same name.
                    adp.Fill(ds, "SensorDefineTable");
                    DataTable SensorDefTable = ds.Tables["SensorDefineTable"];
                    DBConn.Close();
                    
                    return SensorDefTable;
                }
            }
            catch (Exception pErr)
            {
                // Any failure, from building the table name to opening or filling, is shown to the
                // user in a message box and reported to the caller as null.
                MessageBox.Show(pErr.Message);
                return null;
            }
        }

        /// <summary>
        ///  获取传感器类型表
        /// </summary>
        /// <returns></returns>
        public static DataTable FunGetSensorTypeTable()
        {
            SqlConnection DBConn = new SqlConnection(MSRPKJAConnInfo.KJAConnString);
            string strSelect;
            DataSet ds = new DataSet();
            try
            {
                // GetFullTableName is called without mine or group codes, so every caller reads
                // the same single sensor type table.
                strSelect = "SELECT * FROM " + KJAZipClassName.GetFullTableName(EnumTableName.SensorType);

                using (DBConn)
                {
                    DBConn.Open();
                    SqlDataAdapter adp = new SqlDataAdapter(strSelect, DBConn);
                    adp.Fill(ds, "SensorTypeTable");
                    DataTable SensorTypeTable = ds.Tables["SensorTypeTable"];
                    DBConn.Close();
                    return SensorTypeTable;
                }
            }
            catch
            {
                // Errors give null silently here, while FunGetSensorDefineTable shows a message
                // first.
                return null;
            }
        }

        /// <summary>
        /// 根据设备编码，获取该设备的地址号
        /// </summary>
        /// <param name="strSensorCode"></param>
        /// <param name="strMineCode"></param>
        /// <param name="strGroupCode"></param>
        /// <returns></returns>
        public static string FunGetSensorAddressByCode(string strSensorCode, string strMineCode, string strGroupCode)
        {
            try
            {
                // Looks up Address by SensorCode in the same per-mine table as
                // FunGetSensorDefineTable. The code goes in as a parameter, and a null code is
                // sent as an empty string.
                SqlConnection DBConn = new SqlConnection(MSRPKJAConnInfo.KJAConnString);
                SqlCommand SqlCmd = DBConn.CreateCommand();
                string strSql;
                string strReturnValue;
                strSql = "SELECT Address FROM " + KJAZipClassName.GetFullTableName(EnumTableName.SensorPhysicalCoding, strMineCode, strGroupCode) + " WHERE SensorCode=@SensorCode";
                SqlCmd.Parameters.AddWithValue("@SensorCode", strSensorCode ?? "");
                strReturnValue = "";
                using(DBConn)
                { 
                    SqlCmd.CommandText = strSql;
                    DBConn.Open();
                    // ExecuteScalar returns the first column of the first row. When no row matches
                    // it returns null, ToString then throws, and the catch turns that into an
                    // empty string. A stored NULL address also becomes an empty string through
                    // DBNull.ToString.
                    strReturnValue = SqlCmd.ExecuteScalar().ToString();
                    DBConn.Close();
                }
                return strReturnValue;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 根据设备地址号，获取配置文件中设备编号
        /// </summary>
        /// <param name="strSensorAddress"></param>
        /// <param name="strMineCode"></param>
        /// <param name="strGroupCode"></param>
        /// <returns></returns>
        public static string FunGetSensorCodeByAddress(string strSensorAddress, string strMineCode, string strGroupCode)
        {
            try
            {
                SqlConnection DBConn = new SqlConnection(MSRPKJAConnInfo.KJAConnString);
                SqlCommand SqlCmd = DBConn.CreateCommand();
                string strSql;
                string strReturnValue;
                // This is the reverse of FunGetSensorAddressByCode: it finds SensorCode by
                // Address. No match and any error give an empty string, and if several rows share
                // an address only the first one returned is used.
                strSql = "SELECT SensorCode FROM " + KJAZipClassName.GetFullTableName(EnumTableName.SensorPhysicalCoding, strMineCode, strGroupCode) + " WHERE Address=@Address";
                SqlCmd.Parameters.AddWithValue("@Address", strSensorAddress ?? "");
                strReturnValue = "";
                using(DBConn)
                { 
                    SqlCmd.CommandText = strSql;
                    DBConn.Open();
                    strReturnValue = SqlCmd.ExecuteScalar().ToString();
                    DBConn.Close();
                }
                return strReturnValue;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 将一个对象转化为字节序列
        /// </summary>
        /// <param name="SettingObj"></param>
        /// <returns></returns>
        public static byte[] FunConvertObjTobytes(Object SettingObj)
        {
            // BinaryFormatter writes the whole object graph, so SettingObj and everything it
            // references must be serializable. Errors are not caught. FunConvertBytesToObj
            // reverses this.
            MemoryStream pStream = new MemoryStream();
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(pStream, SettingObj);
            return pStream.ToArray();
        }

        public static object FunConvertBytesToObj(byte[] ObjBytes)
        {
            // Reads from the start of the array and rebuilds the object graph written by
            // FunConvertObjTobytes, and the caller casts the result. Invalid or truncated bytes
            // throw to the caller.
            MemoryStream pReadStream = new MemoryStream(ObjBytes);
            BinaryFormatter bf = new BinaryFormatter();
            return bf.Deserialize(pReadStream);

        }
        /// <summary>
        /// 将文件转化成二进制流数据
        /// </summary>
        /// <param name="strFilePath"></param>
        /// <returns></returns>
        public static byte[] FunFileToBytes(String strFilePath)
        {
            try
            {
                // The stream is opened before the File.Exists test, so a missing or locked file
                // makes this constructor throw and the catch returns null.
                FileStream pFileStream = new FileStream(strFilePath, FileMode.Open, FileAccess.Read);

                using (pFileStream)
                {
                    // ReadBytes reads the whole length in one call. A file longer than
                    // int.MaxValue bytes makes Convert.ToInt32 throw, which also gives null.
                    BinaryReader pBinaryReader = new BinaryReader(pFileStream);

                    ///判断文件是否存在
                    if (!File.Exists(strFilePath))
                    {
                        return null;
                    }
                    ///读取文件内容
                    byte[] pFileBytes = pBinaryReader.ReadBytes(Convert.ToInt32(pFileStream.Length));
                    pBinaryReader.Close();
                    pFileStream.Close();
                    return pFileBytes;
                }

            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 计算一个时间区间中有多少个时间取值间隔
        /// </summary>
        /// <param name="MinTime"></param>
        /// <param name="MaxTime"></param>
        /// <returns></returns>
        public static int FunCaculateTimeInterveInSpacing(DateTime MinTime, DateTime MaxTime)
        {
            // Counts whole seconds between the two times. The date difference in days is
            // multiplied by 86400, then the signed differences of the hour, minute and second
            // fields are added, so negative parts borrow on their own. Example: 10:00:30 to
            // 09:59:10 the next day gives 86400 - 3600 + 3540 - 20 = 86320. Milliseconds are
            // ignored, a MaxTime earlier than MinTime gives a negative count, and the int result
            // holds spans up to about 24,855 days.
            int IntervalCount = (MaxTime.Date - MinTime.Date).Days * 24 * 60 * 60 + (MaxTime.Hour - MinTime.Hour) * 60 * 60
                          + (MaxTime.Minute - MinTime.Minute) * 60 + (MaxTime.Second - MinTime.Second);
            return IntervalCount;

        }

        /// <summary>
        /// 将字节序列转化为二进制文件
        /// </summary>
        /// <param name="FileContents"></param>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static bool FunConvertbytesToFile(byte[] FileContents, string FileName)
        {
            try
            {
                // Any existing file is deleted first, so the result holds only FileContents.
                if (File.Exists(FileName))
                {
                    File.Delete(FileName);
                }
                using (FileStream fs = File.Create(FileName))
                {
                    BinaryWriter bw = new BinaryWriter(fs);
                    // A null array makes Write throw. That, and any IO error such as a missing
                    // folder or a file in use, returns false.
                    bw.Write(FileContents);
                    bw.Close();
                    fs.Close();
                }
                return true;
            }
            catch (Exception)
            {               
                return false;
            }
        }
        /// <summary>
        /// 获取一个数的整数部分
        /// </summary>
        /// <param name="pNum"></param>
        /// <returns></returns>
        public static int FunGetIntPart(double pNum)
        {
              // The cast truncates toward zero, so a negative non-integer lands one above its
              // floor and is stepped down. Example: -2.5 casts to -2, -2 > -2.5, so -3 is
              // returned, while 2.5 casts to 2 and is returned as is. For values within int range
              // the result matches Math.Floor.
              int Index=(int)pNum;
              if(Index>pNum)
              {
                  return (Index-1);
              }
              else
              {
                  return Index;
              }
        }

        /// <summary>
        /// 克隆可序列化对象
        /// </summary>
        /// <param name="ObjectInstance"></param>
        /// <returns></returns>
        public static object FunCloneObjectEx(Object ObjectInstance)
        {
            try
            {
                //得到ObjectInstance 类的BinaryFormatter 格式的对象
                BinaryFormatter bf = new BinaryFormatter();
                // The round trip through memory gives a deep copy that shares no serialized object
                // with ObjectInstance. A non-serializable member makes Serialize throw, which is
                // shown in a message box and gives null.
                MemoryStream memStream = new MemoryStream();
                //序列化ObjectInstance中的内容存储到内存流中
                bf.Serialize(memStream, ObjectInstance);
                //内存流中的Position属性记录当前的位置，从最初位置重新开始读取
                memStream.Seek(0, SeekOrigin.Begin);
                //使用反序列化的方法还原回ObjectInstance 类的实例
                return bf.Deserialize(memStream);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "序列化过程中发生错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// 将位图转换成字节
        /// </summary>
        /// <param name="pImage"></param>
        /// <param name="pFormate"></param>
        /// <returns></returns>
        public static byte[] FunSaveImageToByte(Image pImage, System.Drawing.Imaging.ImageFormat pFormate)
        {
            try
            {
                MemoryStream memStream = new MemoryStream();
                // The caller picks the encoding, for example ImageFormat.Png, and any save error
                // gives null.
                pImage.Save(memStream, pFormate);
                return memStream.ToArray();
            }
            catch
            {
                return null; 
            }
        }

        public static Image FunGetImageFromByte(byte[] ImageByte)
        {
            try
            {
                // The stream is not disposed here: a GDI+ bitmap loaded from a stream may read
                // from it later, so the stream must live as long as the image. Invalid image bytes
                // or a null array give null.
                MemoryStream pImageReadStream = new MemoryStream(ImageByte);
                Bitmap pImage = (Bitmap)Bitmap.FromStream(pImageReadStream);
                // MakeTransparent without a color argument makes the bitmap's default transparent
                // color transparent before the image reaches callers such as the DB image readers.
                pImage.MakeTransparent();
                return pImage;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #region 数据访问
        /// <summary>
        /// 获取服务器端的当前日期
        /// </summary>
        /// <returns></returns>
        public static DateTime FunGetServerCurrentDate()
        {
            // Asks SQL Server for GETDATE(), so callers stamp records with the server clock and
            // not the local one. There is no catch, so connection and conversion errors reach the
            // caller.
            SqlConnection DBConn = new SqlConnection(MSRPKJAConnInfo.KJAConnString);
            SqlCommand SqlCmd = DBConn.CreateCommand();
            string strSql;
            string strReturnValue;
            DateTime pCurrentDateTime;
            strSql = "SELECT GetDate() ";

            using(DBConn)
            { 
                SqlCmd.CommandText = strSql;
                DBConn.Open();
                strReturnValue = SqlCmd.ExecuteScalar().ToString();
                DBConn.Close();
                // The value goes through text and is parsed back with the current culture, and the
                // default text form drops fractions of a second.
                pCurrentDateTime = Convert.ToDateTime(strReturnValue);
            }
            return pCurrentDateTime;
        }
        /// <summary>
        /// 根据位图ID，读取数据库中图像内容
        /// </summary>
        /// <param name="ImgIndex"></param>
        /// <returns></returns>
        public static Image FunGetImgByIndexFromDB(int ImgIndex)
        {
            SqlConnection DBConn = new SqlConnection(MSRPKJAConnInfo.KJAConnString);
            SqlCommand SqlCmd = DBConn.CreateCommand();
            SqlDataReader pDataReader;
            try
            {
                string strSelect;
                byte[] pFileBytes;
                // ImgIndex is an int, so only digits and a minus sign enter the SQL text, and the
                // quotes compare it with ImgeID as a string literal.
                strSelect = "SELECT ImgeContent FROM " + KJAZipClassName.GetFullTableName(EnumTableName.PicResource) + " WHERE ImgeID='" + ImgIndex.ToString() + "'";
                // -1 stands for no image and returns null before any connection is opened.
                if (ImgIndex==-1)
                {
                    return null;
                }
                using (DBConn)
                {
                    SqlCmd.CommandText = strSelect;
                    DBConn.Open();
                    pDataReader = SqlCmd.ExecuteReader();
                    // Only the first row is used: the return inside the loop leaves the using
                    // block, which disposes the connection. If no row matches, the method reaches
                    // the null return below.
                    while (pDataReader.Read())
                    {
                        pFileBytes = (byte[])pDataReader["ImgeContent"];
                        return FunGetImageFromByte(pFileBytes);
                    }
                    DBConn.Close();
                }
                return null;      
            }
                catch(Exception ex)
            {
                    // Query and cast errors, such as a NULL ImgeContent failing the byte[] cast,
                    // are shown with their source and give null.
                    MessageBox.Show(ex.Message,ex.Source+"出错",MessageBoxButtons.OK,MessageBoxIcon.Error);
                    return null;
            }
      }

        /// <summary>
        /// 根据图片名称，读取数据库中图像内容
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public static Image FunGetImgByImageNameFromDB(string strName)
        {
            SqlConnection DBConn = new SqlConnection(MSRPKJAConnInfo.KJAConnString);
            SqlCommand SqlCmd = DBConn.CreateCommand();
            SqlDataReader pDataReader;
            try
            {
                string strSelect;
                byte[] pFileBytes;
                strSelect = "SELECT ImgeContent FROM " + KJAZipClassName.GetFullTableName(EnumTableName.PicResource) + " WHERE ImgeName=@ImgeName";
                SqlCmd.Parameters.AddWithValue("@ImgeName", strName ?? "");
                // Only an explicit empty name returns early. A null name passes this test and is
                // queried as an empty string.
                if (strName=="")
                {
                    return null;
                }
                using (DBConn)
                {
                    SqlCmd.CommandText = strSelect;
                    DBConn.Open();
                    pDataReader = SqlCmd.ExecuteReader();
                    // This reads only the first row, like FunGetImgByIndexFromDB. If names repeat,
                    // which row comes back depends on the server.
                    while (pDataReader.Read())
                    {
                        pFileBytes = (byte[])pDataReader["ImgeContent"];
                        return FunGetImageFromByte(pFileBytes);
                    }
                    DBConn.Close();
                }
                return null;          
            }
                catch(Exception ex)
            {
                    MessageBox.Show(ex.Message,ex.Source+"出错",MessageBoxButtons.OK,MessageBoxIcon.Error);
                    return null;
            }
      }

        /// <summary>
        /// 根据传感器类型ID返回传感器类型
        /// </summary>
        /// <param name="SensorType"></param>
        /// <returns></returns>
        public static EnuSensorType FunGetSensorType(int SensorType)
        {
            try
            {
                // Type IDs 0 to 8, 101 to 108 and 201 each map to one EnuSensorType member. Any
                // other ID, for example 9 or -1, falls back to CH4Sensor.
                switch (SensorType)
                {
                    case 0:
                        return EnuSensorType.PosSensor;
                    case 1:
                        return EnuSensorType.CH4Sensor;
                    case 2:
                        return EnuSensorType.WindSensor;
                    case 3:
                        return EnuSensorType.TempSensor;
                    case 4:
                        return EnuSensorType.WaterPosSensor;
                    case 5:
                        return EnuSensorType.UnPressSensor;
                    case 6:
                        return EnuSensorType.COSensor;
                    case 7:
                        return EnuSensorType.CO2Sensor;
                    case 8:
                        return EnuSensorType.O2Sensor;
                    case 101:
                        return EnuSensorType.MainFanFlagSensor;
                    case 102:
                        return EnuSensorType.PartFanFlagSensor;
                    case 103:
                        return EnuSensorType.WindDoorFlagSensor;
                    case 104:
                        return EnuSensorType.PumpSensor;
                    case 105:
                        return EnuSensorType.ElectriSupportSensor;
                    case 106:
                        return EnuSensorType.WindCanisterSensor;
                    case 107:
                        return EnuSensorType.StrapSensor;
                    case 108:
                        return EnuSensorType.SwitchSensor;
                    case 201:
                        return EnuSensorType.FlagSensor;
                    default:
                        return EnuSensorType.CH4Sensor;
                }
            }
            catch
            {
                return EnuSensorType.CH4Sensor;
            }
        }

        /// <summary>
        /// 根据传感器类型ID，查找并返回传感器的中文描述
        /// </summary>
        /// <param name="SensorType"></param>
        /// <returns></returns>
        public static string FunGetSensorDiscribName(int SensorType)
        {
            try
            {
                SqlConnection DBConn = new SqlConnection(MSRPKJAConnInfo.KJAConnString);
                SqlCommand SqlCmd = DBConn.CreateCommand();
                string strSql;
                string strReturnValue;
                // The ID is quoted, so it is compared with SensorType as a string literal that SQL
                // Server converts. An unknown ID makes ExecuteScalar return null, ToString throws,
                // and the catch gives an empty string.
                strSql = "SELECT SensorTypeChName FROM " + KJAZipClassName.GetFullTableName(EnumTableName.SensorType) + " WHERE SensorType='" + SensorType.ToString() + "'";
                strReturnValue = "";
                using(DBConn)
                { 
                    SqlCmd.CommandText = strSql;
                    DBConn.Open();
                    strReturnValue = SqlCmd.ExecuteScalar().ToString();
                    DBConn.Close();
                }
                return strReturnValue;
            }
            catch
            {
                return "";
            }
        }
        #endregion

        /// <summary>
        /// 生成一个文件的访问路径
        /// </summary>
        /// <param name="strFilePath"></param>
        /// <returns></returns>
        public static string FunGetAcessConnectInfoByFiePath(string strFilePath)
        {
            // Builds an OLE DB connection string for the Jet 4.0 provider, inserting the path as
            // given without quotes.
            return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strFilePath;
        }
    }
}
