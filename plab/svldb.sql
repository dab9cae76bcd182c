-- Schema of the template database plab/svldb.db (SQLite 3).
-- One table a TELNOTIA entity class, named as the class (AppDbContext removes the pluralizing convention).
-- Ids are autoincrement keys; EF6 reads a new row's Id back after each INSERT.
-- The template is made once from this file and shipped: sqlite3 plab/svldb.db < plab/svldb.sql

CREATE TABLE Preference (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name TEXT,
    Value TEXT
);

CREATE TABLE User (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    FirstName TEXT,
    LastName TEXT,
    Email TEXT,
    Country TEXT,
    Username TEXT,
    Hash TEXT,
    Thumbnail TEXT,
    Verified INTEGER NOT NULL DEFAULT 0,
    Edited INTEGER NOT NULL DEFAULT 0,
    EntryTimeStamp INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE ExperimentResultTable (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    UserId INTEGER NOT NULL DEFAULT 0,
    ExperimentId TEXT,
    Category TEXT,
    AggregateScore REAL NOT NULL DEFAULT 0,
    TotalTime INTEGER NOT NULL DEFAULT 0,
    ElapsedTime INTEGER NOT NULL DEFAULT 0,
    ReadingsWeight REAL NOT NULL DEFAULT 0,
    GraphWeight REAL NOT NULL DEFAULT 0,
    QuestionWeight REAL NOT NULL DEFAULT 0,
    IsTimed INTEGER NOT NULL DEFAULT 0,
    ReadingsScore REAL NOT NULL DEFAULT 0,
    GraphPointScore REAL NOT NULL DEFAULT 0,
    GraphLineScore REAL NOT NULL DEFAULT 0,
    GraphSlopeScore REAL NOT NULL DEFAULT 0,
    GraphInterceptScore REAL NOT NULL DEFAULT 0,
    GraphTurningPointScore REAL NOT NULL DEFAULT 0,
    GraphAxisScore REAL NOT NULL DEFAULT 0,
    QuestionScore REAL NOT NULL DEFAULT 0,
    TimePerPageData TEXT,
    EntryTimeStamp INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE ResultDetail (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    ResultId INTEGER NOT NULL DEFAULT 0,
    UserReadingsData TEXT,
    CorrectReadingsData TEXT,
    GraphData TEXT,
    QuestionData TEXT,
    EntryTimeStamp INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE ApparatusQuizResult (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    UserId INTEGER NOT NULL DEFAULT 0,
    ApparatusId TEXT,
    Score INTEGER NOT NULL DEFAULT 0,
    Date INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE GroupTaskTable (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    GroupId TEXT,
    Code TEXT,
    Title TEXT,
    SharedBy TEXT,
    Data TEXT,
    Deadline INTEGER NOT NULL DEFAULT 0,
    EntryTimeStamp INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE GroupTaskResultTable (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Code TEXT,
    TaskCode TEXT,
    Username TEXT,
    AggregateScore REAL NOT NULL DEFAULT 0,
    Data TEXT,
    EntryTimeStamp INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE ParticipantTable (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    GroupId TEXT,
    Username TEXT,
    Exit INTEGER NOT NULL DEFAULT 0,
    CanShare INTEGER NOT NULL DEFAULT 0,
    Approved INTEGER NOT NULL DEFAULT 0,
    Blocked INTEGER NOT NULL DEFAULT 0,
    EntryTimeStamp INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE ParticipantDetailTable (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Username TEXT,
    FirstName TEXT,
    LastName TEXT,
    Country TEXT,
    EntryTimeStamp INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE StudyGroupTable (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Admin TEXT,
    GroupId TEXT,
    Name TEXT,
    Mode TEXT,
    EntryTimeStamp INTEGER NOT NULL DEFAULT 0
);
