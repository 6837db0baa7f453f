/*
 * Builds table definitions with ProduceDDLInfo and compares the exact CREATE TABLE and primary-key
 * ALTER TABLE text, so spacing, commas and brackets all matter. Key fields are joined into one
 * clustered key, nullability and length come from each field, and only an INT field gets an
 * IDENTITY clause.
 */
using IXVOTEC.MSRP.KJACommon;
using Xunit;

namespace KJACommon.Tests
{
    /// <summary>
    /// Job 12: the DDL text.
    /// </summary>
    public class DDLTests
    {
        [Fact]
        public void FieldsGiveTheCreateAndKeyStatements()
        {
            ProduceDDLInfo pDDL = new ProduceDDLInfo("NewSensorLog");
            // From the expected text, the AddField arguments are: name, type, length (-1 gives no
            // bracketed length), key member, nullable, and identity. ID and SensorCode are both
            // keys, giving the key list (ID,SensorCode).
            Assert.True(pDDL.AddField("ID", "INT", -1, true, false, true));
            Assert.True(pDDL.AddField("SensorCode", "nvarchar", 20, true, false, false));
            Assert.True(pDDL.AddField("Remark", "nvarchar", 50, false, true, false));

            Assert.Equal("CREATE TABLE dbo.NewSensorLog (ID INT NOT NULL IDENTITY (1, 1),SensorCode nvarchar(20) NOT NULL,Remark nvarchar(50) NULL)", pDDL.GetCreatDDL());
            Assert.Equal("ALTER TABLE dbo.NewSensorLog ADD CONSTRAINT PK_NewSensorLog PRIMARY KEY CLUSTERED (ID,SensorCode)", pDDL.ProduceAddKeystring());
        }

        [Fact]
        public void NoKeyGivesNoKeyStatementAndOnlyAnIntIdIsAnIdentity()
        {
            ProduceDDLInfo pDDL = new ProduceDDLInfo("NewNote");
            // The identity flag is set but the type is nvarchar, so no IDENTITY clause is
            // expected. With no key field, the key statement is the empty string.
            pDDL.AddField("Code", "nvarchar", 10, false, false, true);

            Assert.Equal("CREATE TABLE dbo.NewNote (Code nvarchar(10) NOT NULL)", pDDL.GetCreatDDL());
            Assert.Equal("", pDDL.ProduceAddKeystring());
        }
    }
}
