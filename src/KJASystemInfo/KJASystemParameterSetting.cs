using System;

namespace IXVOTEC.MSRP.KJASystemInfo
{
    /// <summary>
    /// System parameters of the averages, in seconds, set by the caller.
    /// </summary>
    [Serializable]
    public class KJASystemParameterSetting
    {
        private int m_TargetSaveInterv = 0;
        private int m_TargetReNewInterv = 0;

        /// <summary>
        /// 均值保存间隔(秒)
        /// </summary>
        public int ProTargetSaveInterv
        {
            get { return m_TargetSaveInterv; }
            set { m_TargetSaveInterv = value; }
        }
        /// <summary>
        /// 均值保留时长(秒)，更早的均值被删除
        /// </summary>
        public int ProTargetReNewInterv
        {
            get { return m_TargetReNewInterv; }
            set { m_TargetReNewInterv = value; }
        }
    }
}
