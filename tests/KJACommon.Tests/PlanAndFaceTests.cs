/*
 * Exercises blast plans stored per working face, and working-face look-ups, against the shared
 * database. The constructor empties the face, face-sensor and plan tables, writes faces F1 and F2
 * with their sensor codes, then refreshes the face data, so each test starts from the same two
 * faces and no plans. The plan tests drive plan objects through save, reload by face code, modify,
 * set used and delete, checking both the object and the rows in CannonPlanning. The face tests
 * build faces by code, by name and code, and by sensor code.
 */
using System;
using System.Data.SqlClient;
using IXVOTEC.MSRP.KJACommon;
using Xunit;

namespace KJACommon.Tests
{
    /// <summary>
    /// Job 9: blasting plans; job 13: working faces.
    /// </summary>
    public class PlanAndFaceTests
    {
        /// <summary>
        /// Reference start time for the plans; the window checks below are offsets from it.
        /// </summary>
        private static readonly DateTime m_Ten = new DateTime(2026, 3, 1, 10, 0, 0);

        public PlanAndFaceTests()
        {
            // Plans are removed along with the faces so rows left by an earlier test cannot be
            // read back as the current plan of F1 or F2.
            TestDatabase.Execute("DELETE FROM dbo.WKFaceDefine; DELETE FROM dbo.WKFace; DELETE FROM dbo.CannonPlanning");
            TestDatabase.Execute("INSERT INTO dbo.WKFaceDefine VALUES ('F1', '1201工作面', 0);"
                + "INSERT INTO dbo.WKFaceDefine VALUES ('F2', '1202工作面', 1);"
                + "INSERT INTO dbo.WKFace VALUES ('F1', 'S1', 'S3', '', '', '');"
                + "INSERT INTO dbo.WKFace VALUES ('F2', 'S2', '', '', '', 'S5')");
            // Called after the inserts, so the face data it reloads includes F1 and F2.
            WKFaceInfo.FunRefreshInitDataTableCol();
        }

        [Fact]
        public void APlanIsSavedReadBackModifiedSetUsedAndDeleted()
        {
            KJAUserCannonPlanning pNew = new KJAUserCannonPlanning("F1", "U7");
            // Before saving, the object carries ID -1 and is not in effect at m_Ten.
            Assert.Equal(-1, pNew.ProPlanningID);
            Assert.False(pNew.FunIsThisPlanEffect(m_Ten));
            pNew.ProPlanningCannonStartTime = m_Ten;
            pNew.ProPlanningEffectTimeInterv = 2;
            pNew.FunSaveUserCannonPlanningToDB();
            Assert.True(pNew.FunIsThisPlanEffect(m_Ten));
            KJAUserCannonPlanning pOther = new KJAUserCannonPlanning("F2", "U8");
            pOther.ProPlanningCannonStartTime = m_Ten;
            pOther.FunSaveUserCannonPlanningToDB();

            // The one-argument constructor loads the face's current unused plan, with the user and
            // face name stored alongside it.
            KJAUserCannonPlanning pRead = new KJAUserCannonPlanning("F1");
            Assert.Equal(pNew.ProPlanningID, pRead.ProPlanningID);
            Assert.Equal("U7", pRead.ProUserID);
            Assert.Equal("1201工作面", pRead.ProWKFaceName);
            Assert.Equal("1201工作面", TestDatabase.Scalar("SELECT WKFaceName FROM dbo.CannonPlanning WHERE WKFaceCode='F1'"));
            // With a two-hour interval the plan is in effect from 60 minutes before the start to
            // 120 minutes after it, both ends included: -60 and +120 minutes pass, while -61 and
            // +121 fail.
            Assert.True(pRead.FunIsThisPlanEffect(m_Ten.AddHours(-1)));
            Assert.True(pRead.FunIsThisPlanEffect(m_Ten.AddHours(2)));
            Assert.False(pRead.FunIsThisPlanEffect(m_Ten.AddMinutes(-61)));
            Assert.False(pRead.FunIsThisPlanEffect(m_Ten.AddMinutes(121)));

            pRead.ProPlanningEffectTimeInterv = 3;
            pRead.FunModifyCannonPlanning();
            // Modify writes the new interval to the stored row, so a fresh load with three hours
            // accepts the start plus 179 minutes.
            Assert.True(new KJAUserCannonPlanning("F1").FunIsThisPlanEffect(m_Ten.AddMinutes(179)));

            // Once set used, a plan is no longer loaded for its face (ID -1), while F2's plan is
            // untouched.
            pRead.FunSetThisPlanUsed();
            Assert.Equal(-1, new KJAUserCannonPlanning("F1").ProPlanningID);
            Assert.NotEqual(-1, new KJAUserCannonPlanning("F2").ProPlanningID);

            // The face's next plan is changed and set used by the object that saved it, and the
            // used plan keeps its own values.
            pNew.ProPlanningCannonStartTime = m_Ten.AddDays(1);
            // F1 has no unused plan now, so this save adds a new row rather than replacing the
            // used one, and the modify and set-used that follow act on that new row.
            pNew.FunSaveUserCannonPlanningToDB();
            pNew.ProPlanningEffectTimeInterv = 4;
            pNew.FunModifyCannonPlanning();
            pNew.FunSetThisPlanUsed();
            Assert.Equal(-1, new KJAUserCannonPlanning("F1").ProPlanningID);
            // Exactly one F1 row still has interval 3: the first used plan kept its values when
            // the same object went on to the next plan with interval 4.
            Assert.Equal(1, Convert.ToInt32(TestDatabase.Scalar("SELECT Count(*) FROM dbo.CannonPlanning WHERE WKFaceCode='F1' AND PlaningEffectTime=3")));

            new KJAUserCannonPlanning("F2").FunDeleteCannonPlan();
            Assert.Equal(-1, new KJAUserCannonPlanning("F2").ProPlanningID);
            // Delete removes F2's row, leaving only the two used F1 plans.
            Assert.Equal(2, Convert.ToInt32(TestDatabase.Scalar("SELECT Count(*) FROM dbo.CannonPlanning")));
        }

        [Fact]
        public void SavingAgainReplacesTheUnusedPlanOfTheFace()
        {
            KJAUserCannonPlanning pPlan = new KJAUserCannonPlanning("F1", "U7");
            pPlan.ProPlanningCannonStartTime = m_Ten;
            pPlan.FunSaveUserCannonPlanningToDB();
            pPlan.ProPlanningCannonStartTime = m_Ten.AddHours(5);
            // The second save for F1 replaces the unused row instead of adding one, as the count
            // of one below shows.
            pPlan.FunSaveUserCannonPlanningToDB();

            Assert.Equal(m_Ten.AddHours(5), new KJAUserCannonPlanning("F1").ProPlanningCannonStartTime);
            Assert.Equal(1, Convert.ToInt32(TestDatabase.Scalar("SELECT Count(*) FROM dbo.CannonPlanning")));
            // An unknown face code loads an empty face name.
            Assert.Equal("", new KJAUserCannonPlanning("F9").ProWKFaceName);
        }

        [Fact]
        public void APlanOrChangeWithoutItsTimesIsRefusedAndTheFacesKeepTheirPlans()
        {
            // Both objects are built before any plan is stored, so neither holds a stored plan ID.
            KJAUserCannonPlanning pNeverLoaded = new KJAUserCannonPlanning("F2", "U9");
            KJAUserCannonPlanning pUndated = new KJAUserCannonPlanning("F1", "U9");
            KJAUserCannonPlanning pDated = new KJAUserCannonPlanning("F2", "U8");
            pDated.ProPlanningCannonStartTime = m_Ten;
            pDated.FunSaveUserCannonPlanningToDB();
            KJAUserCannonPlanning pKept = new KJAUserCannonPlanning("F1", "U7");
            pKept.ProPlanningCannonStartTime = m_Ten;
            pKept.FunSaveUserCannonPlanningToDB();
            pUndated.ProPlanningEffectTimeInterv = 2;
            // Saving a plan whose start time was never set throws, and the reads below show that
            // U7's plan for F1 is still the stored one.
            Assert.Throws<SqlException>(() => pUndated.FunSaveUserCannonPlanningToDB());
            pNeverLoaded.ProPlanningCannonStartTime = m_Ten.AddHours(3);
            // Modifying through an object that never loaded a plan does not throw and leaves F2's
            // plan with U8 and its original start time.
            pNeverLoaded.FunModifyCannonPlanning();

            KJAUserCannonPlanning pRead = new KJAUserCannonPlanning("F1");
            Assert.Equal("U7", pRead.ProUserID);
            Assert.True(pRead.FunIsThisPlanEffect(m_Ten));
            KJAUserCannonPlanning pOther = new KJAUserCannonPlanning("F2");
            Assert.Equal("U8", pOther.ProUserID);
            Assert.Equal(m_Ten, pOther.ProPlanningCannonStartTime);
        }

        [Fact]
        public void FacesAreFoundByIdByNameAndIdAndBySensorCode()
        {
            WKFaceInfo pById = new WKFaceInfo("F1");
            // The name passed in is kept as the face name instead of the one stored for F2, and
            // this face reads as inactive.
            WKFaceInfo pByName = new WKFaceInfo("二采区", "F2");
            // S5 sits in the last sensor column of F2's row, so look-up by sensor code searches
            // every column, not only the first.
            WKFaceInfo pBySensor = new WKFaceInfo("S5", EnuSensorType.CH4Sensor, true);

            Assert.Equal("1201工作面", pById.ProWKFaceName);
            // The sensor collection keeps all five columns in table order, blanks included.
            Assert.Equal(new[] { "S1", "S3", "", "", "" }, pById.ProRelationCH4SensorCodeCol);
            Assert.True(pById.ProIsActive);
            Assert.Equal("二采区", pByName.ProWKFaceName);
            Assert.False(pByName.ProIsActive);
            Assert.Equal("F2", pBySensor.ProWKFaceID);
            Assert.Equal("1202工作面", pBySensor.ProWKFaceName);
        }

        [Fact]
        public void AnUnknownSensorOrFaceGivesAnEmptyInactiveFace()
        {
            WKFaceInfo pBySensor = new WKFaceInfo("S9", EnuSensorType.CH4Sensor, true);
            WKFaceInfo pById = new WKFaceInfo("F9");

            // An unknown sensor code leaves ProIsCreateCorrect true but gives an empty ID, no
            // sensors and an inactive face.
            Assert.True(pBySensor.ProIsCreateCorrect);
            Assert.Equal("", pBySensor.ProWKFaceID);
            Assert.Empty(pBySensor.ProRelationCH4SensorCodeCol);
            Assert.False(pBySensor.ProIsActive);
            Assert.Equal("", pById.ProWKFaceName);
            Assert.False(pById.ProIsActive);
        }
    }
}
