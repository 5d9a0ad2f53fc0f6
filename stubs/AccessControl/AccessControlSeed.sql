-- Seed of the access-control server stand-in (see ControllerProxy.cs): run once when accesscontrol.db is missing.
CREATE TABLE IF NOT EXISTS Departments (DepartmentID INTEGER PRIMARY KEY, DepartmentName TEXT NOT NULL);
INSERT INTO Departments VALUES (1, 'Staff');
INSERT INTO Departments VALUES (2, 'Visitors');
