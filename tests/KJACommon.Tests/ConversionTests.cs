/*
 * Round-trips objects through FunConvertObjTobytes and FunConvertBytesToObj and deep-copies one
 * with FunCloneObjectEx. It also writes bytes to a temp file and reads them back. Each field is
 * compared after the trip. Null results are expected for a missing file, false for null bytes, and
 * an exception for an object that cannot be serialized.
 */
using System;
using System.IO;
using IXVOTEC.MSRP.KJACommon;
using Xunit;

namespace KJACommon.Tests
{
    /// <summary>
    /// Job 2: object, file and byte conversions.
    /// </summary>
    public class ConversionTests
    {
        [Fact]
        public void ObjectsGoToBytesAndBackAndCloneDeeply()
        {
            // The point sets a time, a value and an index so that each one's survival is checked
            // on its own.
            KJAPoint pPoint = new KJAPoint(new DateTime(2026, 1, 2, 10, 0, 5), 1.5f);
            pPoint.ProPointIndex = 7;
            KJAWavPeakRatioInfo pRatio = new KJAWavPeakRatioInfo();
            pRatio.ProWavPeakRatio = 2.5f;
            pRatio.ProWavWithRatio = 0.5f;
            // A nested object is set so the clone check can tell a deep copy from a shallow one.
            pRatio.ProWKFaceInfo = new WKFaceInfo();
            pRatio.ProWKFaceInfo.ProWKFaceName = "1201";

            KJAPoint pPointBack = (KJAPoint)KJACommonFunDefine.FunConvertBytesToObj(KJACommonFunDefine.FunConvertObjTobytes(pPoint));
            KJAWavPeakRatioInfo pRatioBack = (KJAWavPeakRatioInfo)KJACommonFunDefine.FunConvertBytesToObj(KJACommonFunDefine.FunConvertObjTobytes(pRatio));
            KJAWavPeakRatioInfo pClone = (KJAWavPeakRatioInfo)KJACommonFunDefine.FunCloneObjectEx(pRatio);

            Assert.Equal(pPoint.ProDataTimeValue, pPointBack.ProDataTimeValue);
            Assert.Equal(1.5f, pPointBack.ProSensorValue);
            Assert.Equal(7, pPointBack.ProPointIndex);
            Assert.Equal(2.5f, pRatioBack.ProWavPeakRatio);
            Assert.Equal("1201", pRatioBack.ProWKFaceInfo.ProWKFaceName);
            Assert.Equal(0.5f, pClone.ProWavWithRatio);
            // NotSame on the nested object is what shows the copy is deep: a shared reference
            // would pass the name check but fail here.
            Assert.NotSame(pRatio.ProWKFaceInfo, pClone.ProWKFaceInfo);
            Assert.Equal("1201", pClone.ProWKFaceInfo.ProWKFaceName);
        }

        [Fact]
        public void FilesGoToBytesAndBackAndAMissingFileGivesNull()
        {
            // A random name under the temp folder keeps concurrent test runs from sharing a file.
            string strPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // Six bytes are written first, so reading back exactly three shows the write replaces
            // the whole content rather than overwriting its start.
            File.WriteAllBytes(strPath, new byte[] { 9, 9, 9, 9, 9, 9 });

            Assert.True(KJACommonFunDefine.FunConvertbytesToFile(new byte[] { 1, 2, 3 }, strPath));
            Assert.Equal(new byte[] { 1, 2, 3 }, KJACommonFunDefine.FunFileToBytes(strPath));

            File.Delete(strPath);
            // Once the file is deleted, reading is expected to give null rather than throw, and
            // writing null bytes is expected to report false.
            Assert.Null(KJACommonFunDefine.FunFileToBytes(strPath));
            Assert.False(KJACommonFunDefine.FunConvertbytesToFile(null, strPath));
        }

        [Fact]
        public void AnObjectThatIsNotSerializableThrows()
        {
            // The event hub instance is expected to fail serialization; any exception type passes.
            Assert.ThrowsAny<Exception>(() => KJACommonFunDefine.FunConvertObjTobytes(new KJAWaperClass()));
        }
    }
}
