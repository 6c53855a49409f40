-- Sample rows for the database stand-in, the README's start and the tests.
INSERT INTO JobMasterC VALUES (1, 'hr@acme.example'), (2, 'jobs@globex.example');
INSERT INTO tblCountry VALUES ('India'), ('United Kingdom'), ('United States');
INSERT INTO JobCategory VALUES ('Accountant'), ('Developer'), ('Teacher'), ('Developer');
INSERT INTO JobDetails VALUES (101, 1), (102, 1), (201, 2);
INSERT INTO JobMaster VALUES
    (1, 'asha@mail.example', 'Developer', 3, 'India', 'English, Hindi'),
    (2, 'ben@mail.example', 'Developer', 3, 'India', 'English'),
    (3, 'chen@mail.example', 'Developer', 3, 'India', 'French'),
    (4, 'dora@mail.example', 'Teacher', 2, 'United Kingdom', 'English'),
    (5, 'eli@mail.example', 'Accountant', 5, 'United States', 'Spanish');
INSERT INTO JobApply VALUES (1, 101), (2, 101), (1, 101), (4, 102), (5, 201);
