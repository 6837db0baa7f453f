using System.Collections;
namespace IXVOTEC.MSRP.KJACommon
{
    /// <summary>
    /// IKJADataPublisher接口定义用户的数据发布功能
    /// </summary>
    public interface IKJADataPublisher
    {
        #region --发布数据广播--
        /// <summary>
        /// 实时数据回调事件，里面区分历史和实时
        /// </summary>
        event BroadCastEventHandler On_KJARealDataReleasetEvent;
        /// <summary>
        /// 开始报警事件，所有避灾，报警等信息
        /// </summary>
        event EVENT_ServerToClientSensorCannonStarted HANDLER_CannonStarted;
        /// <summary>
        ///报警结束
        /// </summary>
        event EVENT_ServerToClientSensorCannonEnded HANDLER_CannonEnded;
        #endregion
        #region --发布数据方法--
        /// <summary>
        /// 发布实时数据过来了
        /// </summary>
        void FunReleaseKJARealData(Hashtable RemotingTable);
        /// <summary>
        /// 命令服务器,取消工作面预报警
        /// </summary>
        /// <param name="strWKFaceCode">工作面编号</param>
        void FunCancelCurrentCannon(string strWKFaceCode);
        /// <summary>
        /// 命令服务器 工作面用户已经确认（入井，出井处理，退出避灾等操作）
        /// </summary>
        /// <param name="strWKFaceCode">工作面编号</param>
        /// <param name="strUserID">用户编号</param>
        void FunUserAffirmCurrentCannon(string strWKFaceCode, string strUserID);
        #endregion
    }
}
