/*
 * Gives the tests direct SQL access to the database named by MSRPKJAConnInfo.KJAConnString, each
 * call opening and disposing its own connection. Execute runs statements that return no rows,
 * binding its extra arguments in order as @p0, @p1 and so on. Scalar returns the first column of
 * the first row. FunWriteSensors replaces the sensor types and the M001/G01 sensor table with a
 * fixed set.
 */
using System.Data.SqlClient;
using IXVOTEC.MSRP.KJASystemInfo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KJACommon.Tests
{
    /// <summary>
    /// Writes the rows a test needs into the stand-in's database; the values go in as @p0, @p1, ...
    /// </summary>
    internal static class TestDatabase
    {
        public static void Execute(string strSql, params object[] pValues)
        {
            using (SqlConnection pConnection = new SqlConnection(MSRPKJAConnInfo.KJAConnString))
            {
                SqlCommand pCommand = new SqlCommand(strSql, pConnection);
                for (int i = 0; i < pValues.Length; i++)
                    pCommand.Parameters.AddWithValue("@p" + i, pValues[i]);
                pConnection.Open();
                pCommand.ExecuteNonQuery();
            }
        }

        public static object Scalar(string strSql)
        {
            using (SqlConnection pConnection = new SqlConnection(MSRPKJAConnInfo.KJAConnString))
            {
                pConnection.Open();
                // ExecuteScalar returns null when no row comes back; the using block closes the
                // connection after the result is returned.
                return new SqlCommand(strSql, pConnection).ExecuteScalar();
            }
        }

        /// <summary>
        /// Sensor types 1 and 2, and three sensors of the sample mine M001, group G01.
        /// </summary>
        public static void FunWriteSensors()
        {
            Execute("DELETE FROM dbo.SensorType; DELETE FROM dbo.SensorPhysicalCoding_M001_G01");
            Execute("INSERT INTO dbo.SensorType VALUES (1, '瓦斯'); INSERT INTO dbo.SensorType VALUES (2, '风速')");
            // Addresses run opposite to codes (S1 at 003, S3 at 001), so sorting by address can be
            // told apart from sorting by code; S1 and S3 are type 1, and S2 is type 2.
            Execute("INSERT INTO dbo.SensorPhysicalCoding_M001_G01 VALUES ('S1', '003', 1, 0, 0, 0, 0, 4, '%', 0.8, 0.7, 1.5, 1.0);"
                + "INSERT INTO dbo.SensorPhysicalCoding_M001_G01 VALUES ('S2', '002', 2, 0.3, 0.4, 0.5, 0.6, 15, 'm/s', 8, 7.5, 10, 9);"
                + "INSERT INTO dbo.SensorPhysicalCoding_M001_G01 VALUES ('S3', '001', 1, 0, 0, 0, 0, 4, '%', 1, 0.9, 1.5, 1.2)");
        }
    }
}
