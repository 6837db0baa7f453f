/*
 * Collects timestamped sensor readings into a time-ordered window and hands the whole window to a
 * calculation hook once the window's span is exceeded. FunAddData ignores any reading that is not
 * newer than the newest stored one and stores the first two readings without a check. From the
 * third reading on, it compares the new time with the window's first time. Past the store interval
 * it sets ProIsNeedSave, raises the event bound to the virtual FunTargetCaculate, empties the
 * window, and then adds the new point. Both flags are reset on every call, so they describe only
 * the latest reading.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Lifetime;
using System.Data.SqlClient;
using System.Windows.Forms;
using IXVOTEC.MSRP.KJASystemInfo;

namespace IXVOTEC.MSRP.KJACommon
{
    [Serializable]
    public class KJATargetBaseInfo
    {
        #region Defind Event For Data Access

        /// <summary>
        /// Each instance's constructor adds its own handler, so a window flush raises the averaging
        /// handler of the instance that filled the window.
        /// </summary>
        protected event KJAEVENTTargetCaculate m_KJADataCaculateEvent;

        #endregion

        #region Define Properities For Data Access

        /// <summary>
        /// Returns the live window rather than a copy; assigning any value, even null, only empties
        /// it.
        /// </summary>
        public System.Collections.SortedList ProStoreData
        {
            get { return m_DataCol; }
            set { m_DataCol.Clear(); }
        }
        public bool ProIsNeedSave
        {
            get { return m_IsNeedSave; }
            set { m_IsNeedSave = value; }
        }
        public bool ProIsNeedReNew
        {
            get { return m_IsNeedReNew; }
            set { m_IsNeedReNew = value; }
        }
        #endregion

        #region Defind Common variable For Data Access

        protected int m_DataStoreTimeInterv = 0;
        protected int m_ReNewInterv = 0;

        /// <summary>
        /// Keyed by reading time, so the entries stay sorted by time: index 0 is the window's start
        /// and the last index is the newest point.
        /// </summary>
        protected SortedList m_DataCol = new SortedList(0);

        protected bool m_IsNeedSave = false;
        protected bool m_IsNeedReNew = false;
        protected DateTime m_SensorMinDateTime = System.Convert.ToDateTime("1999-1-1 11:11:11");

        #endregion


        #region Defind Construct FUNCTION for Class KJADataBaseInfo

        /// <summary>
        /// Because FunTargetCaculate is virtual, a subclass override is the method that runs on
        /// flush, even though it is subscribed here in the base constructor.
        /// </summary>
        public KJATargetBaseInfo(int DataStoreTimeInterv, int ReNewInterv)
        {
            m_DataStoreTimeInterv = DataStoreTimeInterv;
            m_ReNewInterv = ReNewInterv;

            //Add DataCaculateEvent
            m_KJADataCaculateEvent += new KJAEVENTTargetCaculate(FunTargetCaculate);
        }

        #endregion

        #region Defind FUNCTIONS For Data Access

        public void FunSetStoreTimeInterv(int TimeInterv)
        {
            m_DataStoreTimeInterv = TimeInterv;
        }
        public virtual void FunAddData(Double DataValue, DateTime RecTime)
        {
            IKJAPoint pPoint = new KJAPoint();

            // Cleared first, so an early return leaves both flags false for this reading.
            m_IsNeedReNew = false;
            m_IsNeedSave = false;


            IKJAPoint pLastPoint;

            DateTime pStartTime;
            DateTime pRecTime;

            //数据采集完毕
            if (m_DataStoreTimeInterv <= 0)
            {
                // A store interval of 0 or less stops collection, and the reading is discarded.
                return;
            }


            //排除乱序点
            if (m_DataCol.Count > 0)
            {
                // Comparing with the newest entry also rejects equal times, which would otherwise
                // make SortedList.Add throw on a duplicate key.
                pLastPoint = (IKJAPoint)(m_DataCol.GetByIndex(m_DataCol.Count - 1));
                if (pLastPoint.ProDataTimeValue >= RecTime)
                {
                    return;
                }
            }


            pPoint.ProDataTimeValue = RecTime;
            // The value is narrowed to float, so any precision beyond float is lost.
            pPoint.ProSensorValue = (float)DataValue;

            // The first two readings of a window are stored without any span check.
            if (m_DataCol.Count < 2)
            {
                m_DataCol.Add(pPoint.ProDataTimeValue, pPoint);
            }
            else
            {
                pStartTime = ((IKJAPoint)m_DataCol.GetByIndex(0)).ProDataTimeValue;
                pRecTime = pPoint.ProDataTimeValue;
                // Computed before any flush, from the window's first time and the new reading's
                // time.
                m_IsNeedReNew = FunIsNeedReNew(pStartTime, pRecTime);
                pStartTime = pStartTime.AddSeconds(m_DataStoreTimeInterv);

                // With an interval of 60 and a window starting at 10:00:00, a reading at 10:01:00
                // is still added (the check is not strict-greater), while one at 10:01:01 flushes
                // the window.
                if (pStartTime < pRecTime)
                {
                    m_IsNeedSave = true;

                    //ReCaculate in m_KJADataCaculateEvent, then Clear DataCol
                    FunSendData(m_DataCol);
                    // Handlers receive this same list object, so it is cleared only after they
                    // return; the triggering reading then starts the next window.
                    m_DataCol.Clear();
                }
                m_DataCol.Add(pPoint.ProDataTimeValue, pPoint);
            }
        }
        protected bool FunSendData(SortedList DataCol)
        {
            try
            {
                // Returns false when nothing is subscribed or a handler throws; FunAddData does
                // not look at the result.
                if (m_KJADataCaculateEvent != null)
                {
                    m_KJADataCaculateEvent(DataCol);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        protected bool FunIsNeedReNew(DateTime MinTime, DateTime MaxTime)
        {
            // With m_ReNewInterv of 30 and MinTime of 10:00:00, a MaxTime of 10:00:31 returns true
            // and a MaxTime of 10:00:30 returns false.
            DateTime pTime = MinTime.AddSeconds(m_ReNewInterv);
            if (pTime < MaxTime)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region Defind Data Accessment Caculate Method For override
        /// <summary>
        /// Empty hook for subclasses; the list it receives is emptied as soon as it returns.
        /// </summary>
        public virtual void FunTargetCaculate(SortedList DataCol)
        {
        }

        #endregion
    }
}
