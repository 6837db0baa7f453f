/*
 * Checks sensor look-ups and per-sensor settings against three sensors and two sensor types
 * written fresh before each test. Table look-ups filter the mine-and-group sensor table by type
 * and return rows in ascending address order, while code, address and type-name look-ups give
 * empty text for unknown keys. KJASensorSettingInfo is built from a sensor code, group and mine,
 * falls back to defaults when the code or the table is missing, can be reloaded from any row, and
 * holds a drawing pen.
 */
using System.Data;
using System.Drawing;
using IXVOTEC.MSRP.KJACommon;
using Xunit;

namespace KJACommon.Tests
{
    /// <summary>
    /// Job 1: sensor look-ups; job 6: sensor settings.
    /// </summary>
    public class SensorTests
    {
        public SensorTests()
        {
            TestDatabase.FunWriteSensors();
        }

        [Fact]
        public void SensorsAreFoundByTypeCodeAndAddressAndUnknownOnesGiveEmptyText()
        {
            DataTable pCH4 = KJACommonFunDefine.FunGetSensorDefineTable(EnuSensorType.CH4Sensor, "M001", "G01");
            DataTable pAll = KJACommonFunDefine.FunGetSensorDefineTable(EnuSensorType.AnyType, "M001", "G01");

            // S3 comes before S1 because rows are ordered by address (001 before 003), not by
            // code; only the two type-1 sensors match CH4Sensor.
            Assert.Equal(new[] { "S3", "S1" }, new[] { pCH4.Rows[0]["SensorCode"], pCH4.Rows[1]["SensorCode"] });
            Assert.Equal(2, pCH4.Rows.Count);
            Assert.Equal(new[] { "S3", "S2", "S1" }, new[] { pAll.Rows[0]["SensorCode"], pAll.Rows[1]["SensorCode"], pAll.Rows[2]["SensorCode"] });
            // No TempSensor row exists, so the result is an empty table rather than null.
            Assert.Equal(0, KJACommonFunDefine.FunGetSensorDefineTable(EnuSensorType.TempSensor, "M001", "G01").Rows.Count);
            Assert.Equal(2, KJACommonFunDefine.FunGetSensorTypeTable().Rows.Count);

            Assert.Equal("002", KJACommonFunDefine.FunGetSensorAddressByCode("S2", "M001", "G01"));
            Assert.Equal("S1", KJACommonFunDefine.FunGetSensorCodeByAddress("003", "M001", "G01"));
            // Type code 2 maps to the name written to SensorType for code 2.
            Assert.Equal("风速", KJACommonFunDefine.FunGetSensorDiscribName(2));
            Assert.Equal("", KJACommonFunDefine.FunGetSensorAddressByCode("S9", "M001", "G01"));
            Assert.Equal("", KJACommonFunDefine.FunGetSensorCodeByAddress("009", "M001", "G01"));
            Assert.Equal("", KJACommonFunDefine.FunGetSensorDiscribName(9));
        }

        [Fact]
        public void SettingsAreReadFromTheDatabaseByCode()
        {
            // The arguments here are code, group, mine, while the table look-ups take mine before
            // group.
            KJASensorSettingInfo pWind = new KJASensorSettingInfo("S2", "G01", "M001");
            KJASensorSettingInfo pGas = new KJASensorSettingInfo("S1", "G01", "M001");

            Assert.Equal("002", pWind.ProSensorAddress);
            Assert.Equal("风速", pWind.ProSensorType);
            Assert.Equal(2, pWind.SensorTypeCode);
            // Values come from S2's row: DownAlarm is its fifth column, MaxMeasure the eighth,
            // UpAlarm the tenth and Updfz the last.
            Assert.Equal(0.4f, pWind.ProDownAlarm);
            Assert.Equal(15, pWind.ProMaxMeasure);
            Assert.Equal("m/s", pWind.ProSensorUnit);
            Assert.Equal(9f, pWind.ProUpdfz);
            Assert.Equal(0.8f, pGas.ProUpAlarm);
            Assert.Equal("%", pGas.ProSensorUnit);
        }

        [Fact]
        public void AnUnknownCodeOrNoTableGivesTheDefaultSetting()
        {
            KJASensorSettingInfo pUnknown = new KJASensorSettingInfo("S9", "G01", "M001");
            Assert.Equal("", pUnknown.ProSensorAddress);
            Assert.Equal(10, pUnknown.ProMaxMeasure);

            // G09 has no sensor table, so even a known code yields the defaults: range 10, upper
            // alarm 1 and an empty address.
            KJASensorSettingInfo pNoTable = new KJASensorSettingInfo("S1", "G09", "M001");
            Assert.Equal(10, pNoTable.ProMaxMeasure);
            Assert.Equal(1f, pNoTable.ProUpAlarm);
            Assert.Equal("", pNoTable.ProSensorAddress);
        }

        [Fact]
        public void ABadNumberInARowReadsZeroAndTheRestIsStillRead()
        {
            DataTable pTable = KJASensorSettingInfo.FunGetSensorDefineTable("M001", "G01");
            DataRow pRow = pTable.Select("SensorCode='S2'")[0];
            // Clone copies only the schema, so the column types can still be switched to string
            // before the row is imported; DataColumn.DataType cannot change once the table holds
            // data.
            DataTable pText = pTable.Clone();
            foreach (DataColumn pColumn in pText.Columns) pColumn.DataType = typeof(string);
            pText.ImportRow(pRow);
            pText.Rows[0]["DownAlarm"] = "bad";
            pText.Rows[0]["MaxMeasure"] = "";

            KJASensorSettingInfo pInfo = new KJASensorSettingInfo("S1", "G01", "M001");
            // The row overwrites the whole setting, code included; the unparsable DownAlarm and
            // the blank MaxMeasure become zero, while DownAlarmNo and UpAlarm still read 0.5 and
            // 8.
            pInfo.FunSetSensorProByTableRow(pText.Rows[0]);

            Assert.Equal("S2", pInfo.ProSensorCode);
            Assert.Equal(0f, pInfo.ProDownAlarm);
            Assert.Equal(0, pInfo.ProMaxMeasure);
            Assert.Equal(0.5f, pInfo.ProDownAlarmNo);
            Assert.Equal(8f, pInfo.ProUpAlarm);
        }

        [Fact]
        public void ThePenKeepsItsWidthAndColour()
        {
            KJASensorSettingInfo pInfo = new KJASensorSettingInfo("S1", "G01", "M001");
            // Colours are compared by ARGB because Color equality also compares whether a colour
            // is named, so a named red and the same ARGB value built another way would differ.
            Assert.Equal(Color.Red.ToArgb(), pInfo.ProSensorDipPen.Color.ToArgb());

            pInfo.ProSensorDipPen = new Pen(Color.Blue, 3);

            Assert.Equal(3f, pInfo.ProSensorDipPen.Width);
            // ProSetPenColor follows the colour of the pen that was assigned.
            Assert.Equal(Color.Blue.ToArgb(), pInfo.ProSetPenColor.ToArgb());
        }
    }
}
