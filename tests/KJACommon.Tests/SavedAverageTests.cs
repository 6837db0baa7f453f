/*
 * Checks that a sensor target calculator writes one average row per closed time window to
 * SensorAVaValue and prunes that sensor's older averages. Rows are seeded for S1 and S2, then
 * calculators for S1 and S3 are fed the same timed samples (S3's values times ten) with a
 * 60-second save interval and a 3600-second renew interval. The whole table is then read back
 * sorted by sensor code and time and compared row by row.
 */
using System;
using System.Data;
using IXVOTEC.MSRP.KJACommon;
using IXVOTEC.MSRP.KJASystemInfo;
using Xunit;

namespace KJACommon.Tests
{
    /// <summary>
    /// Job 8: each sensor's closed windows saved as averages, and old averages deleted.
    /// </summary>
    public class SavedAverageTests
    {
        private static readonly DateTime m_Ten = new DateTime(2026, 3, 1, 10, 0, 0);

        /// <summary>
        /// Reads every saved average ordered by sensor, then time, so expected rows can be compared
        /// by position.
        /// </summary>
        private static DataTable FunSavedAverages()
        {
            DataTable pTable = new DataTable();
            using (System.Data.SqlClient.SqlDataAdapter pAdapter = new System.Data.SqlClient.SqlDataAdapter(
                "SELECT SensorCode, AvaValue, AVaRecTime FROM dbo.SensorAVaValue ORDER BY SensorCode, AVaRecTime", MSRPKJAConnInfo.KJAConnString))
                pAdapter.Fill(pTable);
            return pTable;
        }

        [Fact]
        public void EachClosedWindowIsInsertedAndTheSensorsAveragesOlderThanTheRenewIntervalAreDeleted()
        {
            TestDatabase.Execute("DELETE FROM dbo.SensorAVaValue");
            TestDatabase.Execute("INSERT INTO dbo.SensorAVaValue VALUES ('S1', 'M001', 'G01', 0.5, '2026-03-01 08:30:00');"
                + "INSERT INTO dbo.SensorAVaValue VALUES ('S1', 'M001', 'G01', 0.6, '2026-03-01 09:30:00');"
                + "INSERT INTO dbo.SensorAVaValue VALUES ('S2', 'M001', 'G01', 0.7, '2026-03-01 08:30:00')");
            KJASystemParameterSetting pSetting = new KJASystemParameterSetting();
            pSetting.ProTargetSaveInterv = 60;
            pSetting.ProTargetReNewInterv = 3600;
            KJASensorTargetCaculateInfo pFirst = new KJASensorTargetCaculateInfo("S1", "M001", "G01", pSetting);
            KJASensorTargetCaculateInfo pSecond = new KJASensorTargetCaculateInfo("S3", "M001", "G01", pSetting);

            // Expected trace: 1 and 3 at 5 s and 15 s average to 2.0, stamped at m_Ten; 5 at 75 s
            // and 7 at 135 s average to 6.0, stamped one minute later, so the 136 s sample closes
            // that window and its 9 is not saved yet; the 100 at 20 s arrives out of order and
            // counts in neither average.
            int[] pSeconds = { 5, 15, 75, 20, 135, 136 };
            double[] pValues = { 1, 3, 5, 100, 7, 9 };
            for (int i = 0; i < pSeconds.Length; i++)
            {
                pFirst.FunAddData(pValues[i], m_Ten.AddSeconds(pSeconds[i]));
                pSecond.FunAddData(pValues[i] * 10, m_Ten.AddSeconds(pSeconds[i]));
            }

            DataTable pSaved = FunSavedAverages();
            // ProAVAValue holds the mean of the last closed window, 6.0 for S1 and 60.0 for S3,
            // compared to five decimal places.
            Assert.Equal(6.0, pFirst.ProAVAValue, 5);
            Assert.Equal(60.0, pSecond.ProAVAValue, 5);
            // S1's row from 90 minutes before m_Ten is gone while the one from 30 minutes before
            // stays, which fits the 3600-second renew interval; S2's equally old row stays, so
            // only the saving sensor's rows are pruned.
            Assert.Equal(new object[] { "S1", 0.6, m_Ten.AddMinutes(-30) }, pSaved.Rows[0].ItemArray);
            Assert.Equal(new object[] { "S1", 2.0, m_Ten }, pSaved.Rows[1].ItemArray);
            Assert.Equal(new object[] { "S1", 6.0, m_Ten.AddMinutes(1) }, pSaved.Rows[2].ItemArray);
            Assert.Equal(new object[] { "S2", 0.7, m_Ten.AddMinutes(-90) }, pSaved.Rows[3].ItemArray);
            Assert.Equal(new object[] { "S3", 20.0, m_Ten }, pSaved.Rows[4].ItemArray);
            Assert.Equal(new object[] { "S3", 60.0, m_Ten.AddMinutes(1) }, pSaved.Rows[5].ItemArray);
            Assert.Equal(6, pSaved.Rows.Count);
        }
    }
}
