-- The SQLite template database: DbUtils.CreateFtpServerSQLiteDb copies FtpServerData.db, made
-- from this file, into the data folder. Column types follow DbUtils.CatchUp's SQL Server ones;
-- names compare without case, as in SQL Server.
CREATE TABLE Users( RecNo INTEGER PRIMARY KEY AUTOINCREMENT, UserName nchar(64) COLLATE NOCASE, Password nchar(255),
  HomeDirectory nchar(255), Quota int, Disabled bit, GroupName nchar(64) COLLATE NOCASE, CanRead bit, CanWrite bit,
  CanList bit, CanDelete bit, CanSiteDos bit, CanSiteZip bit, CanSiteCopy bit );
CREATE TABLE Groups( RecNo INTEGER PRIMARY KEY AUTOINCREMENT, GroupName nchar(64) COLLATE NOCASE, CanRead bit,
  CanWrite bit, CanList bit, CanDelete bit, CanSiteDos bit, CanSiteZip bit, CanSiteCopy bit );
CREATE TABLE ServerOptions( RecNo INTEGER PRIMARY KEY AUTOINCREMENT, SystemType int, Port int,
  LogFtpCommands bit, LogToScreen bit, HidePasswords bit, FtpTimeout int, UsePortRanges bit,
  LowPort int, HighPort int, RouterAddress nchar(64), IpHome nchar(64), Greeting nchar(512),
  BufSize int, AllowTls bit, UseTls10 bit, UseTls11 bit, UseTls12 bit, CertFileName nchar(255),
  CertFilePassword nchar(255), CertSerialNumber nchar(255) );
CREATE TABLE AutoLockout( RecNo INTEGER PRIMARY KEY AUTOINCREMENT, IPAddress char(128), DateTime datetime );
CREATE TABLE LockedOut( RecNo INTEGER PRIMARY KEY AUTOINCREMENT, IPAddress char(128), Expires datetime );
CREATE TABLE LockoutOptions( RecNo INTEGER PRIMARY KEY AUTOINCREMENT, ProfileName nchar(64), Enabled bit,
  ErrorsCount int, GracePeriod int, LockoutPeriod int );

INSERT INTO ServerOptions (SystemType,Port,LogFtpCommands,LogToScreen,HidePasswords,FtpTimeout,
  UsePortRanges,LowPort,HighPort,RouterAddress,IpHome,Greeting,BufSize,AllowTls,UseTls10,UseTls11,
  UseTls12,CertFileName,CertFilePassword,CertSerialNumber)
  VALUES (0,21,1,1,1,30,0,0,0,'','All Available','',32,0,1,1,1,'','','');
INSERT INTO LockoutOptions (ProfileName,Enabled,ErrorsCount,GracePeriod,LockoutPeriod)
  VALUES ('_Default',0,10,1,30);
INSERT INTO Groups (GroupName,CanRead,CanWrite,CanList,CanDelete,CanSiteDos,CanSiteZip,CanSiteCopy)
  VALUES ('Administrators',1,1,1,1,1,1,1), ('Guests',1,0,1,0,0,0,0), ('Power Users',1,1,1,1,0,0,0);
