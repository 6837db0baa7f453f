/*
 * Runs the database-backed helpers against a test database reached through TestDatabase.Execute.
 * Each test clears its table, inserts known rows and reads them back through the helper under
 * test. The tests cover image look-up by index and by name, the server clock, blast flag
 * thresholds with their defaults for a mine and group without a row, the sample interval with 0
 * when missing, and a DDL builder whose table already exists.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using IXVOTEC.MSRP.KJACommon;
using Xunit;

namespace KJACommon.Tests
{
    /// <summary>
    /// Jobs 3, 4, 5, 7 and 12 where they read the database: images, the server's date, blast flag
    /// thresholds, the sample interval and the table check of the DDL builder.
    /// </summary>
    public class DatabaseHelperTests
    {
        /// <summary>
        /// Builds a 3×3 PNG whose centre pixel carries the colour that identifies the image; the
        /// test reads only that pixel back.
        /// </summary>
        private static byte[] FunImageBytes(Color pColor)
        {
            Bitmap pImage = new Bitmap(3, 3);
            pImage.SetPixel(0, 0, Color.White);
            pImage.SetPixel(0, 2, Color.White);
            pImage.SetPixel(1, 1, pColor);
            return KJACommonFunDefine.FunSaveImageToByte(pImage, ImageFormat.Png);
        }

        [Fact]
        public void ImagesAreReadByIndexAndByName()
        {
            // Clearing first leaves indexes 1 and 2 as the only rows, so index 3 and the name
            // "fan" must come back null.
            TestDatabase.Execute("DELETE FROM dbo.PicResource");
            // The images go in as parameters @p0 and @p1 in argument order: red for index 1 "gas",
            // blue for index 2 "wind".
            TestDatabase.Execute("INSERT INTO dbo.PicResource VALUES (1, 'gas', @p0); INSERT INTO dbo.PicResource VALUES (2, 'wind', @p1)",
                FunImageBytes(Color.Red), FunImageBytes(Color.Blue));

            Bitmap pByIndex = (Bitmap)KJACommonFunDefine.FunGetImgByIndexFromDB(2);
            Bitmap pByName = (Bitmap)KJACommonFunDefine.FunGetImgByImageNameFromDB("gas");

            Assert.Equal(Color.Blue.ToArgb(), pByIndex.GetPixel(1, 1).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), pByName.GetPixel(1, 1).ToArgb());
            Assert.Null(KJACommonFunDefine.FunGetImgByIndexFromDB(3));
            Assert.Null(KJACommonFunDefine.FunGetImgByImageNameFromDB("fan"));
        }

        [Fact]
        public void TheServerDateIsNow()
        {
            DateTime pServerTime = KJACommonFunDefine.FunGetServerCurrentDate();
            // Allows up to a minute of difference between the database server's clock and the
            // local clock.
            Assert.InRange((pServerTime - DateTime.Now).TotalSeconds, -60, 60);
        }

        [Fact]
        public void BlastFlagThresholdsAreReadForTheirMineAndGroupAndOthersKeepTheDefaults()
        {
            TestDatabase.Execute("DELETE FROM dbo.KJAMineGroup_CannonFlagParameterManageCfg");
            // The column order is read from the assertions: start strength, end strength, start
            // interval, end interval, top point flag. G02 shares the mine with G01, so the group
            // must select the row.
            TestDatabase.Execute("INSERT INTO dbo.KJAMineGroup_CannonFlagParameterManageCfg VALUES ('M001', 'G01', 1.8, 1.1, 120, 240, 0.75);"
                + "INSERT INTO dbo.KJAMineGroup_CannonFlagParameterManageCfg VALUES ('M001', 'G02', 2.0, 1.5, 60, 60, 0.5)");

            KJACannonFlagParameterInfo pFirst = new KJACannonFlagParameterInfo("M001", "G01");
            KJACannonFlagParameterInfo pNone = new KJACannonFlagParameterInfo("M002", "G01");

            Assert.Equal(1.8, pFirst.ProCannonStartFlagStrength);
            Assert.Equal(1.1, pFirst.ProCannonEndFlagStrength);
            Assert.Equal(120, pFirst.ProGetCannonStartFlagTimeInterv);
            Assert.Equal(240, pFirst.ProGetCannonEndFlagTimeInterv);
            Assert.Equal(0.75, pFirst.ProTopPntFlag);
            // A 60 here rather than 120 shows the G02 row is used, not the first row for the mine.
            Assert.Equal(60, new KJACannonFlagParameterInfo("M001", "G02").ProGetCannonStartFlagTimeInterv);
            // M002 has no row, so every property is expected at its default: 1.40, 1.20, 300, 300
            // and 0.60.
            Assert.Equal(1.40, pNone.ProCannonStartFlagStrength);
            Assert.Equal(1.20, pNone.ProCannonEndFlagStrength);
            Assert.Equal(300, pNone.ProGetCannonStartFlagTimeInterv);
            Assert.Equal(300, pNone.ProGetCannonEndFlagTimeInterv);
            Assert.Equal(0.60, pNone.ProTopPntFlag);
        }

        [Fact]
        public void TheSampleIntervalIsReadAndAMissingOneIsZero()
        {
            TestDatabase.Execute("DELETE FROM dbo.KJAMineGroup_ManageCfg_Property");
            TestDatabase.Execute("INSERT INTO dbo.KJAMineGroup_ManageCfg_Property VALUES ('M001', 'G01', 60);"
                + "INSERT INTO dbo.KJAMineGroup_ManageCfg_Property VALUES ('M001', 'G02', 30)");

            Assert.Equal(60, KJATargetAvaSensorDataCaculateInfo.FunGetStoreTimeInterv("M001", "G01"));
            Assert.Equal(30, KJATargetAvaSensorDataCaculateInfo.FunGetStoreTimeInterv("M001", "G02"));
            // A mine and group without a row is expected to give 0, the interval that AverageTests
            // shows stores no readings.
            Assert.Equal(0, KJATargetAvaSensorDataCaculateInfo.FunGetStoreTimeInterv("M001", "G03"));
        }

        [Fact]
        public void AnExistingTableGivesNoCreateStatement()
        {
            // SensorType is expected to exist already in the test database, so no create text is
            // produced, while the key statement is built as usual.
            ProduceDDLInfo pDDL = new ProduceDDLInfo("SensorType");
            pDDL.AddField("SensorType", "int", -1, true, false, false);

            Assert.Equal("", pDDL.GetCreatDDL());
            Assert.Equal("ALTER TABLE dbo.SensorType ADD CONSTRAINT PK_SensorType PRIMARY KEY CLUSTERED (SensorType)", pDDL.ProduceAddKeystring());
        }
    }
}
