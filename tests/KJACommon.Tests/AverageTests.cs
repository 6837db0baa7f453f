/*
 * Checks the windowed averagers by feeding readings at second offsets from one fixed base time.
 * Each test then asserts when a window closes, what mean it reports, at which time, and which
 * readings stay stored. Every test builds an averager from a window interval and a renewal span
 * and pushes readings through FunFeed. It then reads ProIsNeedSave, ProIsNeedReNew, ProAvgValue,
 * ProRecTime and ProStoreData.
 */
using System;
using IXVOTEC.MSRP.KJACommon;
using Xunit;

namespace KJACommon.Tests
{
    /// <summary>
    /// Job 7: windowed averages.
    /// </summary>
    public class AverageTests
    {
        /// <summary>
        /// Every reading's time is this base plus an offset in seconds, so the offsets in each test
        /// are the only times that matter.
        /// </summary>
        private static readonly DateTime m_Ten = new DateTime(2026, 3, 1, 10, 0, 0);

        /// <summary>
        /// Pairs pValues[i] with pSeconds[i] in order, so both arrays must be the same length; a
        /// shorter pSeconds throws IndexOutOfRangeException.
        /// </summary>
        private static void FunFeed(KJATargetBaseInfo pInfo, double[] pValues, int[] pSeconds)
        {
            for (int i = 0; i < pValues.Length; i++)
            {
                pInfo.FunAddData(pValues[i], m_Ten.AddSeconds(pSeconds[i]));
            }
        }

        [Fact]
        public void AClosedWindowGivesItsMeanAtItsMinuteAndOlderReadingsAreDropped()
        {
            KJATargetAvaSensorDataCaculateInfo pInfo = new KJATargetAvaSensorDataCaculateInfo(60, 3600);
            FunFeed(pInfo, new double[] { 1, 3 }, new int[] { 5, 15 });
            Assert.False(pInfo.ProIsNeedSave);

            // The reading at 75 s is past the 60 s window opened by the reading at 5 s. The test
            // expects that window of 1 and 3 to close with mean (1+3)/2 = 2, stamped at the
            // window's whole minute, which is the base time, not 5 s.
            pInfo.FunAddData(5, m_Ten.AddSeconds(75));
            Assert.True(pInfo.ProIsNeedSave);
            Assert.Equal(2.0, pInfo.ProAvgValue, 5);
            Assert.Equal(m_Ten, pInfo.ProRecTime);

            // A second reading at 75 s and one at 20 s, older than the closed window, are expected
            // to leave a single stored reading and no new save.
            FunFeed(pInfo, new double[] { 100, 100 }, new int[] { 75, 20 });
            Assert.Single(pInfo.ProStoreData);
            Assert.False(pInfo.ProIsNeedSave);
        }

        [Fact]
        public void EachAveragerAndEachCopyKeepsItsOwnAverage()
        {
            KJATargetAvaSensorDataCaculateInfo pFirst = new KJATargetAvaSensorDataCaculateInfo(60, 3600);
            KJATargetAvaSensorDataCaculateInfo pSecond = new KJATargetAvaSensorDataCaculateInfo(60, 3600);
            FunFeed(pFirst, new double[] { 1, 3, 5 }, new int[] { 5, 15, 75 });
            // Feeding the first averager must not move the second off its initial 0.
            Assert.Equal(0.0, pSecond.ProAvgValue);

            FunFeed(pSecond, new double[] { 100, 200, 300 }, new int[] { 5, 15, 75 });
            Assert.Equal(2.0, pFirst.ProAvgValue, 5);
            Assert.Equal(150.0, pSecond.ProAvgValue, 5);

            // The copy keeps the 5 read at 75 s, so 7 at 80 s joins that window and 9 at 140 s
            // closes it with (5+7)/2 = 6. The original still reports 2, which shows the clone
            // shares no state with it.
            KJATargetAvaSensorDataCaculateInfo pCopy = (KJATargetAvaSensorDataCaculateInfo)KJACommonFunDefine.FunCloneObjectEx(pFirst);
            FunFeed(pCopy, new double[] { 7, 9 }, new int[] { 80, 140 });
            Assert.Equal(6.0, pCopy.ProAvgValue, 5);
            Assert.Equal(2.0, pFirst.ProAvgValue, 5);
        }

        [Fact]
        public void TheBaseWindowClosesOnlyAfterItsIntervalAndMarksRenewal()
        {
            // The window here is 60 s and the renewal span is 100 s.
            KJATargetBaseInfo pInfo = new KJATargetBaseInfo(60, 100);
            // The reading at 65 s is exactly 60 s after the first one, and the window is expected
            // to stay open with all three readings stored.
            FunFeed(pInfo, new double[] { 1, 2, 3 }, new int[] { 5, 6, 65 });
            Assert.False(pInfo.ProIsNeedSave);
            Assert.Equal(3, pInfo.ProStoreData.Count);

            // At 66 s, 61 s after the first reading, the window is expected to close, leaving only
            // this reading stored and no renewal yet.
            pInfo.FunAddData(4, m_Ten.AddSeconds(66));
            Assert.True(pInfo.ProIsNeedSave);
            Assert.False(pInfo.ProIsNeedReNew);
            Assert.Single(pInfo.ProStoreData);

            // The reading at 167 s is 100 s after the one at 67 s, the renewal span, and renewal
            // is expected by then.
            FunFeed(pInfo, new double[] { 5, 6 }, new int[] { 67, 167 });
            Assert.True(pInfo.ProIsNeedReNew);
        }

        [Fact]
        public void TheFixedWindowClosesOnTheWholeMinuteBoundary()
        {
            KJATargetInFixTimeBaseInfo pInfo = new KJATargetInFixTimeBaseInfo(300, 3600);
            // The numbers fit a 300 s window starting at the whole minute of the first reading
            // (207 s falls in the minute starting at 180 s), so it ends at 480 s. The reading at
            // 479 s keeps it open.
            FunFeed(pInfo, new double[] { 1, 2, 3 }, new int[] { 207, 208, 479 });
            Assert.False(pInfo.ProIsNeedSave);

            // At 480 s the window is expected to close and leave only this reading stored.
            pInfo.FunAddData(4, m_Ten.AddSeconds(480));
            Assert.True(pInfo.ProIsNeedSave);
            Assert.Single(pInfo.ProStoreData);
        }

        [Fact]
        public void AZeroIntervalIgnoresEveryReading()
        {
            KJATargetAvaSensorDataCaculateInfo pInfo = new KJATargetAvaSensorDataCaculateInfo(0, 3600);
            // With a zero interval, none of the readings is expected to be stored.
            FunFeed(pInfo, new double[] { 1, 2, 3 }, new int[] { 5, 100, 200 });
            Assert.Empty(pInfo.ProStoreData);

            pInfo.FunSetStoreTimeInterv(60);
            // The same three readings, fed again after setting a 60 s interval, are expected to
            // give an average of 1.5.
            FunFeed(pInfo, new double[] { 1, 2, 3 }, new int[] { 5, 100, 200 });
            Assert.Equal(1.5, pInfo.ProAvgValue, 5);
        }
    }
}
