-- Seed of the access-control server stand-in (stubs/AccessControl/ControllerProxy.cs): run once when the data folder
-- has no accesscontrol.db. Two parkings: parking 0 (ACU 1000001 entrance, 1000002 exit) and parking 1 (ACU 1000003
-- entrance, 1000004 exit); ACU 1000005 is an office door. Reader peripheral ids: see Readers.
CREATE TABLE Departments (DepartmentID INTEGER PRIMARY KEY, DepartmentName TEXT NOT NULL);
CREATE TABLE AccessLevels (AccessLevelID INTEGER PRIMARY KEY, AccessLevelName TEXT NOT NULL);
CREATE TABLE AccessLevelDetail (AccessLevelID INTEGER, SerialNumber INTEGER, SubAddress INTEGER, StartTime TEXT, EndTime TEXT);
CREATE TABLE Users (UserID INTEGER PRIMARY KEY AUTOINCREMENT, UserGUID TEXT, FirstName TEXT, MiddleName TEXT, Surname TEXT,
  AccessLevelID INTEGER, DepartmentID INTEGER, Telephone TEXT, Extension TEXT, Fax TEXT, PIN TEXT,
  ActivationDate TEXT, ExpiryDate TEXT, Active INTEGER DEFAULT 1, AntiPassbackUser INTEGER DEFAULT 0, AlarmUser INTEGER DEFAULT 0,
  LockDownUser INTEGER DEFAULT 0, Field1_100 TEXT, Field2_100 TEXT, Field3_50 TEXT, Field4_50 TEXT, Field5_50 TEXT, Field6_50 TEXT,
  Field7_50 TEXT, Field8_50 TEXT, Field9_50 TEXT, Field10_50 TEXT, Field11_50 TEXT, Field12_50 TEXT, Field13_Memo TEXT,
  Field14_50 TEXT, Picture TEXT);
CREATE TABLE UserFields (FieldNumber INTEGER PRIMARY KEY, FieldName TEXT);
CREATE TABLE Cards (CardNumber TEXT, TokenType INTEGER, UserID INTEGER, CardLost INTEGER DEFAULT 0, PRIMARY KEY (CardNumber, TokenType));
CREATE TABLE ACUs (SerialNumber INTEGER PRIMARY KEY, ACUName TEXT, Online INTEGER DEFAULT 1, Accessible INTEGER DEFAULT 1,
  AlarmInput INTEGER DEFAULT 0, IsNano INTEGER DEFAULT 0);
CREATE TABLE Areas (AreaID INTEGER PRIMARY KEY, AreaName TEXT);
CREATE TABLE Readers (PeripheralID INTEGER PRIMARY KEY, SerialNumber INTEGER, SubAddress INTEGER, ReaderName TEXT, Keypad INTEGER DEFAULT 0,
  AreaID INTEGER, Direction INTEGER, DefaultMode INTEGER DEFAULT 1, ReaderAction INTEGER DEFAULT 0, SignalStrength INTEGER DEFAULT 0);
CREATE TABLE Relays (SerialNumber INTEGER, RelayIndex INTEGER, State INTEGER DEFAULT 0, OpenUntil TEXT, PRIMARY KEY (SerialNumber, RelayIndex));
CREATE TABLE Doors (SerialNumber INTEGER PRIMARY KEY, DoorClosed INTEGER DEFAULT 1, StatusKnown INTEGER DEFAULT 1, IntruderAlarm INTEGER DEFAULT 0);
CREATE TABLE IOBoards (BoardID INTEGER PRIMARY KEY, BoardName TEXT, Address INTEGER, MacAddress TEXT, Enabled INTEGER DEFAULT 1);
CREATE TABLE IOBoardPoints (BoardID INTEGER, PointIndex INTEGER, IsOutput INTEGER, PointName TEXT, Enabled INTEGER DEFAULT 1,
  State INTEGER DEFAULT 0, PRIMARY KEY (BoardID, IsOutput, PointIndex));
CREATE TABLE Operators (OperatorID INTEGER PRIMARY KEY, OperatorName TEXT, Password TEXT, RoleID INTEGER);
CREATE TABLE EventTypes (EventType INTEGER PRIMARY KEY, Description TEXT);
CREATE TABLE EventLog (EventID INTEGER PRIMARY KEY AUTOINCREMENT, EventTime TEXT, EventType INTEGER, EventSubType INTEGER,
  SerialNumber INTEGER, SubAddress INTEGER, UserID INTEGER, CardNumber INTEGER, EventDescription TEXT, EventDetails TEXT, Details2 TEXT);
CREATE TABLE PendingEvents (ID INTEGER PRIMARY KEY AUTOINCREMENT, EventTime TEXT DEFAULT (datetime('now', 'localtime')),
  EventType INTEGER, EventSubType INTEGER DEFAULT 0, SerialNumber INTEGER, SubAddress INTEGER DEFAULT 1, UserID INTEGER DEFAULT 0,
  CardNumber INTEGER DEFAULT 0, EventDetails TEXT);
CREATE TABLE PersistentItems (StoreKey TEXT, ItemName TEXT, Data TEXT, PRIMARY KEY (StoreKey, ItemName));
CREATE TABLE CommandLog (ID INTEGER PRIMARY KEY AUTOINCREMENT, Time TEXT DEFAULT (datetime('now', 'localtime')), Command TEXT, Details TEXT);
CREATE TABLE SystemInfo (Name TEXT PRIMARY KEY, Value TEXT);

INSERT INTO SystemInfo VALUES ('SystemName', 'Demo site'), ('Language', 'en'), ('Version', '6.6.2'), ('PinLength', '4'),
  ('DuplicatePinsAllowed', '0'), ('AntiPassbackSupported', '1');
INSERT INTO Departments VALUES (1, 'Staff'), (2, 'Visitors'), (3, 'Management');
INSERT INTO AccessLevels VALUES (1, 'All hours'), (2, 'Working hours'), (3, 'Parking free exit');
INSERT INTO UserFields VALUES (1, 'Company'), (2, 'Notes'), (3, 'Vehicle'), (4, 'Colour'), (5, 'Badge'), (6, 'Room'), (7, 'Manager'),
  (8, 'Cost centre'), (9, 'Phone 2'), (10, 'Email'), (11, 'Guest'), (12, 'Licence plate'), (13, 'Memo'), (14, 'Parking');
INSERT INTO Users (UserID, UserGUID, FirstName, MiddleName, Surname, AccessLevelID, DepartmentID, Telephone, PIN, ActivationDate, ExpiryDate,
  Field1_100, Field12_50) VALUES
  (1, 'a1b2c3d4-0001-4000-8000-000000000001', 'Anna', '', 'Berg', 1, 1, '100', '1234', '2020-01-01 00:00:00', '9999-12-31 00:00:00', 'Demo Ltd', 'AB123CD'),
  (2, 'a1b2c3d4-0002-4000-8000-000000000002', 'Ben', 'van', 'Dijk', 2, 1, '101', '', '2020-01-01 00:00:00', '9999-12-31 00:00:00', 'Demo Ltd', 'BD456EF'),
  (3, 'a1b2c3d4-0003-4000-8000-000000000003', 'Clara', '', 'Evans', 1, 3, '102', '', '2020-01-01 00:00:00', '9999-12-31 00:00:00', 'Demo Ltd', 'CE789GH'),
  (4, 'a1b2c3d4-0004-4000-8000-000000000004', 'David', '', 'Fischer', 2, 2, '', '', '2020-01-01 00:00:00', '9999-12-31 00:00:00', 'Visitor Co', ''),
  (5, 'a1b2c3d4-0005-4000-8000-000000000005', 'Eva', '', 'Garcia', 1, 2, '', '', '2020-01-01 00:00:00', '2021-01-01 00:00:00', 'Visitor Co', '');
INSERT INTO Cards (CardNumber, TokenType, UserID) VALUES ('1001', 0, 1), ('AB123CD', 7, 1), ('1002', 0, 2), ('BD456EF', 7, 2),
  ('1003', 0, 3), ('CE789GH', 7, 3), ('1004', 0, 4), ('1005', 0, 5);
INSERT INTO ACUs (SerialNumber, ACUName) VALUES (1000001, 'Parking A entrance'), (1000002, 'Parking A exit'),
  (1000003, 'Parking B entrance'), (1000004, 'Parking B exit'), (1000005, 'Office door');
INSERT INTO Areas VALUES (1, 'Outside'), (2, 'Parking A'), (3, 'Parking B'), (4, 'Office');
INSERT INTO Readers (PeripheralID, SerialNumber, SubAddress, ReaderName, AreaID, Direction) VALUES
  (1, 1000001, 1, 'Parking A entrance reader', 2, 1), (2, 1000001, 2, 'Parking A entrance reader 2', 1, 0),
  (3, 1000002, 1, 'Parking A exit reader', 1, 1), (4, 1000002, 2, 'Parking A exit reader 2', 2, 0),
  (5, 1000003, 1, 'Parking B entrance reader', 3, 1), (6, 1000003, 2, 'Parking B entrance reader 2', 1, 0),
  (7, 1000004, 1, 'Parking B exit reader', 1, 1), (8, 1000004, 2, 'Parking B exit reader 2', 3, 0),
  (9, 1000005, 1, 'Office door reader', 4, 1), (10, 1000005, 2, 'Office door exit reader', 1, 0);
INSERT INTO AccessLevelDetail SELECT 1, SerialNumber, SubAddress, '00:00:00', '23:59:59' FROM Readers;
INSERT INTO AccessLevelDetail SELECT 2, SerialNumber, SubAddress, '07:00:00', '19:00:00' FROM AccessLevelDetail WHERE AccessLevelID = 1;
INSERT INTO AccessLevelDetail SELECT 3, SerialNumber, SubAddress, '00:00:00', '23:59:59' FROM AccessLevelDetail WHERE AccessLevelID = 1 AND SerialNumber IN (1000002, 1000004);
INSERT INTO Relays (SerialNumber, RelayIndex) SELECT SerialNumber, 0 FROM ACUs;
INSERT INTO Relays (SerialNumber, RelayIndex) SELECT SerialNumber, 1 FROM ACUs;
INSERT INTO Doors (SerialNumber) SELECT SerialNumber FROM ACUs;
INSERT INTO IOBoards VALUES (1100001, 'I/O board parking A', 2001, '00:1E:C0:00:00:01', 1), (1100002, 'I/O board parking B', 2002, '00:1E:C0:00:00:02', 1);
INSERT INTO IOBoardPoints (BoardID, PointIndex, IsOutput, PointName) SELECT BoardID, p.i, 0, 'Input ' || (p.i + 1) FROM IOBoards,
  (SELECT 0 AS i UNION ALL SELECT 1 UNION ALL SELECT 2 UNION ALL SELECT 3) p;
INSERT INTO IOBoardPoints (BoardID, PointIndex, IsOutput, PointName) SELECT BoardID, p.i, 1, 'Output ' || (p.i + 1) FROM IOBoards,
  (SELECT 0 AS i UNION ALL SELECT 1 UNION ALL SELECT 2 UNION ALL SELECT 3) p;
INSERT INTO Operators VALUES (1, 'admin', 'admin', 0), (2, 'supervisor', 'supervisor', 10), (3, 'operator', 'operator', 20);
INSERT INTO EventTypes VALUES (15, 'Access permitted (PIN)'), (20, 'Access permitted'), (21, 'Access permitted (token and PIN)'),
  (22, 'Access permitted (exit)'), (26, 'Access permitted (APB)'), (27, 'Access permitted (car park)'), (30, 'Access permitted (lift)'),
  (23, 'Access denied'), (47, 'Door opened'), (48, 'Door closed'), (60, 'Access permitted (reader input)'),
  (86, 'Fire door'), (110, 'Access permitted (licence plate)'), (140, 'Intercom call'), (200, 'Door button pressed'),
  (201, 'Door button released'), (556, 'Access granted'), (560, 'Access denied');
INSERT INTO EventLog (EventTime, EventType, EventSubType, SerialNumber, SubAddress, UserID, CardNumber, EventDescription, EventDetails)
  VALUES (datetime('now', 'localtime', '-1 day'), 20, 0, 1000001, 1, 1, 1001, 'Access permitted', ''),
  (datetime('now', 'localtime', '-1 day', '+8 hours'), 20, 0, 1000002, 1, 1, 1001, 'Access permitted', '');
-- the department counters and limits of each parking, as the setup program stores them (key: the service's name)
INSERT INTO PersistentItems VALUES ('Parking_R2', 'DictParkingCounterInfo', '{"$type":"LorvaTro.DAO.DictParkingCounterInfo, App",'
  || '"0":[{"ParkingIdx":0,"DepartmentId":1,"DepartmentName":"Staff","MaxAllowed":10},{"ParkingIdx":0,"DepartmentId":2,"DepartmentName":"Visitors","MaxAllowed":5}],'
  || '"1":[{"ParkingIdx":1,"DepartmentId":1,"DepartmentName":"Staff","MaxAllowed":8},{"ParkingIdx":1,"DepartmentId":3,"DepartmentName":"Management","MaxAllowed":4}]}');
