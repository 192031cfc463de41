CREATE TABLE Users (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    First_Name text,
    Last_Name text,
    Email text,
    Password text,
    Registration_Date datetime
);
CREATE TABLE AccountConfirmations (
    User_Id int PRIMARY KEY REFERENCES Users (Id) ON DELETE CASCADE,
    ConfirmationCode text
);
CREATE TABLE Active_Users (
    User_Id int PRIMARY KEY REFERENCES Users (Id) ON DELETE CASCADE,
    Login_Token text
);
CREATE TABLE ResetPasswords (
    User_Id int PRIMARY KEY REFERENCES Users (Id) ON DELETE CASCADE,
    ResetCode text
);
-- System.Data.SQLite does not turn foreign keys on, so the cascade above is done here as well.
CREATE TRIGGER Users_Delete AFTER DELETE ON Users
BEGIN
    DELETE FROM AccountConfirmations WHERE User_Id = old.Id;
    DELETE FROM Active_Users WHERE User_Id = old.Id;
    DELETE FROM ResetPasswords WHERE User_Id = old.Id;
END;
