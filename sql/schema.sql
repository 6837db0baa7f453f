-- The tables that KJACommon reads and writes, in T-SQL, in their plainest form: the KJA database
-- and the working faces of the main system database, all owned by dbo.
-- A mine and group has tables of its own, named <table>_<mine>_<group>; these are written for the
-- sample mine M001, group G01.

CREATE TABLE dbo.SensorType (SensorType int, SensorTypeChName nvarchar(50));

CREATE TABLE dbo.SensorPhysicalCoding_M001_G01 (SensorCode nvarchar(20), Address nvarchar(20), SensorType int,
    Downddz float, DownAlarm float, DownAlarmNo float, Downdfz float, MaxMeasure int, SensorUnit nvarchar(20),
    UpAlarm float, UpAlarmNo float, Upddz float, Updfz float);

CREATE TABLE dbo.KJAREALDATA_M001_G01 (SensorCode nvarchar(20), DataValue float, RecTime datetime, Color int);

CREATE TABLE dbo.SensorAVaValue (SensorCode nvarchar(20), MineCode nvarchar(20), GroupCode nvarchar(20),
    AvaValue float, AVaRecTime datetime);

CREATE TABLE dbo.KJAMineGroup_CannonFlagParameterManageCfg (MineCode nvarchar(20), GroupCode nvarchar(20),
    CannonStartFlagStrength float, CannonEndFlagStrength float, CannonStartFlagTimeInterv int,
    CannonEndFlagTimeInterv int, TopFlag float);

CREATE TABLE dbo.KJAMineGroup_ManageCfg_Property (MineCode nvarchar(20), GroupCode nvarchar(20), AvSampleInterv int);

CREATE TABLE dbo.PicResource (ImgeID int, ImgeName nvarchar(50), ImgeContent image);

CREATE TABLE dbo.CannonPlanning (RID int IDENTITY(1,1), UserID nvarchar(20), WKFaceCode nvarchar(20),
    CannonStartTime datetime, PlaningEffectTime int, IsUsed bit, PlanningCreateTime datetime, WKFaceName nvarchar(50));

CREATE TABLE dbo.WKFaceDefine (FaceID nvarchar(20), FaceName nvarchar(50), State smallint);

CREATE TABLE dbo.WKFace (FaceID nvarchar(20), CH4Sensor1Code nvarchar(20), CH4Sensor2Code nvarchar(20),
    CH4Sensor3Code nvarchar(20), CH4Sensor4Code nvarchar(20), CH4Sensor5Code nvarchar(20));
