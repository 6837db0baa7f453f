/*
 * Replaces the base windowing rule with one aligned to the minute. The window ends at the first
 * point's minute plus the store interval, and a reading at or after that end flushes the window.
 * Rejecting stale readings, storing the first two points, the renew flag and the flush order all
 * work as in the base method.
 */
using System;
using System.Runtime.Remoting.Lifetime;
using System.Data.SqlClient;
using System.Windows.Forms;
using IXVOTEC.MSRP.KJASystemInfo;

namespace IXVOTEC.MSRP.KJACommon
{
    [Serializable]
    public class KJATargetInFixTimeBaseInfo : KJATargetBaseInfo
    {
        public KJATargetInFixTimeBaseInfo(int StoreTimeInterv, int ReNewTimeInterv)
            : base(StoreTimeInterv, ReNewTimeInterv)
        {
        }

        public override void FunAddData(Double DataValue, DateTime RecTime)
        {
            IKJAPoint pPoint = new KJAPoint();

            m_IsNeedReNew = false;
            m_IsNeedSave = false;


            IKJAPoint pLastPoint;

            DateTime pStartTime, pRecTime, pEndTime, pStartMinute;

            //数据采集完毕
            if (m_DataStoreTimeInterv <= 0)
            {
                return;
            }

            //排除乱序点
            if (m_DataCol.Count > 0)
            {
                pLastPoint = (IKJAPoint)(m_DataCol.GetByIndex(m_DataCol.Count - 1));
                if (pLastPoint.ProDataTimeValue >= RecTime)
                {
                    return;
                }
            }

            pPoint.ProDataTimeValue = RecTime;
            pPoint.ProSensorValue = (float)DataValue;

            if (m_DataCol.Count < 2)
            {
                m_DataCol.Add(pPoint.ProDataTimeValue, pPoint);
            }
            else
            {
                pStartTime = ((IKJAPoint)m_DataCol.GetByIndex(0)).ProDataTimeValue;
                pRecTime = pPoint.ProDataTimeValue;
                // The renew flag still uses the unaligned first time, not the minute start.
                m_IsNeedReNew = FunIsNeedReNew(pStartTime, pRecTime);

                pStartMinute = pStartTime.AddSeconds(-1 * pStartTime.Second);
                // With a first point at 10:00:45 and an interval of 60, the end is 10:00:00 + 60 s
                // = 10:01:00; the base rule would wait until after 10:01:45. Milliseconds of the
                // first time are not removed.
                pEndTime = pStartMinute.AddSeconds(m_DataStoreTimeInterv);

                // Inclusive comparison, so a reading exactly at the end closes this window and
                // becomes the first point of the next.
                if (pRecTime >= pEndTime)
                {
                    m_IsNeedSave = true;
                    FunSendData(m_DataCol);
                    m_DataCol.Clear();
                }
                m_DataCol.Add(pPoint.ProDataTimeValue, pPoint);
            }
        }
    }
}
