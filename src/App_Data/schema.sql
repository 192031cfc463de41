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
