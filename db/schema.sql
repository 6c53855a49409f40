-- The tables and columns that the page's queries use.
CREATE TABLE JobMasterC (ID int PRIMARY KEY, comEmail varchar(100));
CREATE TABLE tblCountry (Country varchar(50));
CREATE TABLE JobCategory (Profession varchar(50));
CREATE TABLE JobDetails (JobID int PRIMARY KEY, ComUid int);
CREATE TABLE JobMaster (ID int PRIMARY KEY, Email varchar(100), Profession varchar(50), YearOfExp int,
    CountryLiveIn varchar(50), LangKnown varchar(100));
CREATE TABLE JobApply (canid int, JobID int);
