-- The example's rows for the sample mine M001, group G01: sensor types, sensor definitions and
-- realtime readings. The SQL Server stand-in runs this after sql/schema.sql.

INSERT INTO dbo.SensorType VALUES (1, '瓦斯');
INSERT INTO dbo.SensorType VALUES (2, '风速');

INSERT INTO dbo.SensorPhysicalCoding_M001_G01 VALUES ('CH4-01', '001', 1, 0, 0, 0, 0, 4, '%', 0.8, 0.7, 1.5, 1.0);
INSERT INTO dbo.SensorPhysicalCoding_M001_G01 VALUES ('CH4-02', '002', 1, 0, 0, 0, 0, 4, '%', 0.8, 0.7, 1.5, 1.0);
INSERT INTO dbo.SensorPhysicalCoding_M001_G01 VALUES ('WS-01', '003', 2, 0.3, 0.4, 0.5, 0.6, 15, 'm/s', 8, 7.5, 10, 9);

INSERT INTO dbo.KJAREALDATA_M001_G01 VALUES ('CH4-01', 0.32, '2026-03-01 10:00:00', 0);
INSERT INTO dbo.KJAREALDATA_M001_G01 VALUES ('CH4-02', 0.85, '2026-03-01 10:00:02', 1);
INSERT INTO dbo.KJAREALDATA_M001_G01 VALUES ('WS-01', 2.4, '2026-03-01 10:00:04', 0);
