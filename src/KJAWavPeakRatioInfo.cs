/*
 * Serializable holder for a peak ratio, a width ratio and a WKFaceInfo, with plain get and set
 * properties and no validation. The ratios start at 0 and the WKFaceInfo at null until they are
 * set.
 */
using System;

namespace IXVOTEC.MSRP.KJACommon
{
    [Serializable]
    public class KJAWavPeakRatioInfo
    {
        private float m_WavPeakRatio;
        private float m_WavWidthRatio;
        private WKFaceInfo m_WKFaceInfo;

        public float ProWavPeakRatio
        {
            get { return this.m_WavPeakRatio; }
            set { this.m_WavPeakRatio = value; }
        }
        /// <summary>
        /// Reads and writes the width ratio field.
        /// </summary>
        public float ProWavWithRatio
        {
            get { return this.m_WavWidthRatio; }
            set { this.m_WavWidthRatio = value; }
        }

        public WKFaceInfo ProWKFaceInfo
        {
            get { return this.m_WKFaceInfo; }
            set { this.m_WKFaceInfo = value; }
        }
    }
}
