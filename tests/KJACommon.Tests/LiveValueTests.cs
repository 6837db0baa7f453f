/*
 * Builds live sensor value objects from the realtime table and from single data rows, and checks
 * the value, unit, colour flag and state each row leaves. A row is expected to count as new only
 * for its own sensor and a new time. Non-numeric text is expected to become an error state with
 * the text kept. Sensor details are expected to come from a per-mine, per-group definition table
 * and to be cached, with a fresh setting for unknown codes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using IXVOTEC.MSRP.KJACommon;
using IXVOTEC.MSRP.KJASystemInfo;
using Xunit;

namespace KJACommon.Tests
{
    /// <summary>
    /// Job 11: live sensor values.
    /// </summary>
    public class LiveValueTests
    {
        /// <summary>
        /// Shared settings handed to every value object: a 60 s save interval and a 3600 s renewal
        /// span.
        /// </summary>
        private readonly KJASystemParameterSetting m_Setting = new KJASystemParameterSetting();

        public LiveValueTests()
        {
            // xUnit builds a new instance for each test, so the sensor definition tables are
            // rewritten before every test.
            TestDatabase.FunWriteSensors();
            m_Setting.ProTargetSaveInterv = 60;
            m_Setting.ProTargetReNewInterv = 3600;
        }

        /// <summary>
        /// Builds a one-row table with the three text columns the value object reads. Values stay
        /// strings, so parsing is left to the code under test.
        /// </summary>
        private static DataRow FunRow(string strSensorCode, string strValue, string strRecTime)
        {
            DataTable pTable = new DataTable();
            pTable.Columns.Add("SensorCode");
            pTable.Columns.Add("DataValue");
            pTable.Columns.Add("RecTime");
            return pTable.Rows.Add(strSensorCode, strValue, strRecTime);
        }

        [Fact]
        public void TheRealtimeTableGivesOneValueObjectPerSensorWithItsUnitAndColour()
        {
            // The table is cleared first so the three inserted rows are the only sensors. The last
            // column is 0 or 1, and S2's 1 is expected to set ColorValue.
            TestDatabase.Execute("DELETE FROM dbo.KJAREALDATA_M001_G01");
            TestDatabase.Execute("INSERT INTO dbo.KJAREALDATA_M001_G01 VALUES ('S1', 0.5, '2026-03-01 10:00:00', 0);"
                + "INSERT INTO dbo.KJAREALDATA_M001_G01 VALUES ('S2', 1.25, '2026-03-01 10:00:05', 1);"
                + "INSERT INTO dbo.KJAREALDATA_M001_G01 VALUES ('S3', 0.75, '2026-03-01 10:00:10', 0)");

            // The list gives S1 its unit. S2 and S3 are expected to take theirs from the
            // definition table.
            Hashtable pValues = KJSensorValueInfo.GetAllSensorValueInfoInKJA("M001", "G01", m_Setting, new SortedList<string, string> { { "S1", "%CH4" } });

            Assert.Equal(3, pValues.Count);
            KJSensorValueInfo pGas = (KJSensorValueInfo)pValues["S1"];
            KJSensorValueInfo pWind = (KJSensorValueInfo)pValues["S2"];
            Assert.Equal(0.5f, pGas.RealDataValue);
            Assert.Equal("%CH4", pGas.ProSensorUnit);
            Assert.False(pGas.ColorValue);
            Assert.Equal(1.25f, pWind.RealDataValue);
            Assert.Equal("m/s", pWind.ProSensorUnit);
            Assert.True(pWind.ColorValue);
            Assert.Equal("%", ((KJSensorValueInfo)pValues["S3"]).ProSensorUnit);
        }

        [Fact]
        public void ARowIsANewReadingOnlyForItsSensorAndANewTime()
        {
            KJSensorValueInfo pInfo = new KJSensorValueInfo("S1", "M001", "G01", m_Setting);

            // The code is padded with spaces and still accepted, so the sensor match is expected
            // to ignore surrounding spaces.
            Assert.True(pInfo.AddKJValueToOBJByDataRow(FunRow(" S1 ", "0.8", "10:00:00")));
            Assert.Equal(SensorState.EnumZcdc, pInfo.ProSensorStateValue);
            Assert.Equal(0.8f, pInfo.RealDataValue);

            // The same time again is expected not to count as a new reading and to set EnumBSTop.
            // A row for another sensor is expected to be rejected.
            Assert.False(pInfo.AddKJValueToOBJByDataRow(FunRow("S1", "0.9", "10:00:00")));
            Assert.Equal(SensorState.EnumBSTop, pInfo.ProSensorStateValue);
            Assert.False(pInfo.AddKJValueToOBJByDataRow(FunRow("S2", "0.9", "10:00:05")));

            // Non-numeric text is expected to set the error state and keep both the text and its
            // time.
            Assert.True(pInfo.AddKJValueToOBJByDataRow(FunRow("S1", "断线", "10:00:10")));
            Assert.Equal(SensorState.EnumErrorData, pInfo.ProSensorStateValue);
            Assert.Equal("断线", pInfo.ProOperValue);
            Assert.Equal("10:00:10", pInfo.ProLastSensorOperTimeValue);

            // A value of -1 is expected to give EnumBSTop while still counting as a new reading
            // and updating RecTimeValue.
            Assert.True(pInfo.AddKJValueToOBJByDataRow(FunRow("S1", "-1", "10:00:15")));
            Assert.Equal(SensorState.EnumBSTop, pInfo.ProSensorStateValue);
            Assert.Equal("10:00:15", pInfo.RecTimeValue);
        }

        [Fact]
        public void AReadingThatIsNoNumberIsAnErrorReading()
        {
            KJSensorValueInfo pInfo = new KJSensorValueInfo("S1", "M001", "G01", m_Setting);

            Assert.True(pInfo.FunAddKJAValueToOBJ(FunRow("S1", "1.5", "10:00:00")));
            Assert.Equal(SensorState.EnumZcdc, pInfo.ProSensorStateValue);
            Assert.Equal(1.5f, pInfo.RealDataValue);

            // For non-numeric text, the value is expected to drop to -1 while the text is kept.
            Assert.True(pInfo.FunAddKJAValueToOBJ(FunRow("S1", "溢出", "10:00:05")));
            Assert.Equal(SensorState.EnumErrorData, pInfo.ProSensorStateValue);
            Assert.Equal(-1f, pInfo.RealDataValue);
            Assert.Equal("溢出", pInfo.ProOperValue);
        }

        [Fact]
        public void SensorDetailsComeFromTheDefinitionTableAndUnknownCodesGetAFreshSetting()
        {
            // The detail cache is static and so shared by every test; setting it to null forces
            // this test to load from the tables.
            KJSensorValueInfo.m_SensorDetailInfoCol = null;
            KJSensorValueInfo pInfo = new KJSensorValueInfo("S1", "M001", "G01", m_Setting);

            Assert.Equal(3, KJSensorValueInfo.FunGetSensorIndexObjInfo("M001", "G01").Count);
            // A group with no definitions is expected to give an empty collection, not null.
            Assert.Equal(0, KJSensorValueInfo.FunGetSensorIndexObjInfo("M001", "G09").Count);
            KJASensorSettingInfo pWind = pInfo.FunGetSensorDetailInfo("S2");
            Assert.Equal("m/s", pWind.ProSensorUnit);
            Assert.Equal(8f, pWind.ProUpAlarm);
            // The second look-up is expected to return the same object, which shows the details
            // are cached.
            Assert.Same(pWind, pInfo.FunGetSensorDetailInfo("S2"));
            // An unknown code is expected to get a fresh setting carrying that code rather than
            // null.
            Assert.Equal("S9", pInfo.FunGetSensorDetailInfo("S9").ProSensorCode);

            // Another group's sensor with the same code gets its own group's settings.
            TestDatabase.Execute("DROP TABLE IF EXISTS dbo.SensorPhysicalCoding_M001_G02;"
                + "CREATE TABLE dbo.SensorPhysicalCoding_M001_G02 (SensorCode nvarchar(20), Address nvarchar(20), SensorType int, Downddz float,"
                + " DownAlarm float, DownAlarmNo float, Downdfz float, MaxMeasure int, SensorUnit nvarchar(20), UpAlarm float, UpAlarmNo float, Upddz float, Updfz float);"
                + "INSERT INTO dbo.SensorPhysicalCoding_M001_G02 VALUES ('S2', '009', 2, 0, 0, 0, 0, 30, 'm/s', 12, 11, 14, 13)");
            // The G02 object must get 12 from its own group's table and not the cached G01 entry;
            // the G01 look-up must then still give 8.
            Assert.Equal(12f, new KJSensorValueInfo("S2", "M001", "G02", m_Setting).FunGetSensorDetailInfo("S2").ProUpAlarm);
            Assert.Equal(8f, pInfo.FunGetSensorDetailInfo("S2").ProUpAlarm);
        }
    }
}
