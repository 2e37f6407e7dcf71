CREATE SCHEMA cloud
GO
CREATE TABLE [cloud].[Function] (
    id INT IDENTITY(1,1) PRIMARY KEY,
    moduleName NVARCHAR(200) NOT NULL,
    modulePath NVARCHAR(400),
    scriptContent NVARCHAR(MAX),
    isUseState BIT NOT NULL
);
CREATE TABLE [cloud].[NodePackage] (
    id INT IDENTITY(1,1) PRIMARY KEY,
    drName NVARCHAR(200) NOT NULL,
    packageName NVARCHAR(200) NOT NULL,
    version NVARCHAR(100) NOT NULL,
    isInstallComplete BIT NOT NULL,
    reTryCount INT NOT NULL,
    lastReTryTime DATETIME
);
CREATE TABLE [OrleansRemindersTable] (
    ServiceId NVARCHAR(150) NOT NULL,
    GrainId VARCHAR(150) NOT NULL,
    ReminderName NVARCHAR(150) NOT NULL,
    StartTime DATETIME2(3) NOT NULL,
    Period BIGINT NOT NULL,
    GrainHash INT NOT NULL,
    Version INT NOT NULL,
    PRIMARY KEY (ServiceId, GrainId, ReminderName)
);
