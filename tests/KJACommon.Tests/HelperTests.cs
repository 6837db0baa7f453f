/*
 * Checks helpers that need no database: whole-second spans between two times, the floor of a
 * double, the text of an Access connection, and the mapping of sensor type ids with a CH4
 * fallback.
 */
using System;
using IXVOTEC.MSRP.KJACommon;
using Xunit;

namespace KJACommon.Tests
{
    /// <summary>
    /// Job 4: time and number helpers that need no server.
    /// </summary>
    public class HelperTests
    {
        [Fact]
        public void TimeSpansCountWholeSecondsAndGoNegativeWhenReversed()
        {
            DateTime pMin = new DateTime(2026, 1, 1, 23, 59, 50);
            // The later time has 900 ms and lies past midnight, so a span of 20 shows fractions
            // are dropped and the day change is counted.
            DateTime pMax = new DateTime(2026, 1, 2, 0, 0, 10, 900);

            Assert.Equal(20, KJACommonFunDefine.FunCaculateTimeInterveInSpacing(pMin, pMax));
            Assert.Equal(-20, KJACommonFunDefine.FunCaculateTimeInterveInSpacing(pMax, pMin));
            // One day, hour, minute and second: 86400 + 3600 + 60 + 1 = 90061.
            Assert.Equal(90061, KJACommonFunDefine.FunCaculateTimeInterveInSpacing(pMin, pMin.AddDays(1).AddHours(1).AddMinutes(1).AddSeconds(1)));
        }

        [Fact]
        public void IntPartIsTheFloor()
        {
            Assert.Equal(2, KJACommonFunDefine.FunGetIntPart(2.7));
            // -2.5 gives -3, so negative values round down rather than toward zero.
            Assert.Equal(-3, KJACommonFunDefine.FunGetIntPart(-2.5));
            Assert.Equal(-2, KJACommonFunDefine.FunGetIntPart(-2.0));
        }

        [Fact]
        public void AccessConnectionNamesTheFile()
        {
            // The path is expected verbatim after "Data Source=".
            Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=/data/kja.mdb", KJACommonFunDefine.FunGetAcessConnectInfoByFiePath("/data/kja.mdb"));
        }

        [Fact]
        public void SensorTypeIdsMapAndUnknownIdsFallBackToCH4()
        {
            Assert.Equal(EnuSensorType.WindSensor, KJACommonFunDefine.FunGetSensorType(2));
            Assert.Equal(EnuSensorType.FlagSensor, KJACommonFunDefine.FunGetSensorType(201));
            // 55 has no mapping and is expected to fall back to CH4Sensor.
            Assert.Equal(EnuSensorType.CH4Sensor, KJACommonFunDefine.FunGetSensorType(55));
        }
    }
}
