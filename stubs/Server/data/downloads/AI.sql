-- The local content database the client downloads as AI.db (built into SQLite when the server starts).
-- Columns as the client's queries read them (src/Data.cs); lists inside a column are '|'-separated.
CREATE TABLE MasterWordList (word TEXT PRIMARY KEY, ipa TEXT, sense TEXT, sensetwo TEXT, sensethree TEXT);
INSERT INTO MasterWordList VALUES
 ('apple', 'ˈæpl', 'n. 苹果', '', ''),
 ('book', 'bʊk', 'n. 书', 'v. 预订', ''),
 ('cat', 'kæt', 'n. 猫', '', ''),
 ('dog', 'dɒɡ', 'n. 狗', '', ''),
 ('window', 'ˈwɪndəʊ', 'n. 窗户', '', ''),
 ('school', 'skuːl', 'n. 学校', '', '');
-- sentences and chinese pair up by index.
CREATE TABLE MasterParagraphList (id TEXT PRIMARY KEY, sentences TEXT, chinese TEXT);
INSERT INTO MasterParagraphList VALUES
 ('p0301', 'Open the window, please.|The cat sits by the window.', '请打开窗户。|猫坐在窗边。'),
 ('p0302', 'I have a book.|It is a good book.', '我有一本书。|它是一本好书。'),
 ('p0401', 'We go to school by bus.|The school is big.', '我们坐公共汽车上学。|学校很大。');
-- lines: speaker_english_chinese (speaker -1 is the narrator); speakers: the roles by index.
CREATE TABLE MasterDialogueList (id TEXT PRIMARY KEY, speakers TEXT, lines TEXT);
INSERT INTO MasterDialogueList VALUES
 ('d0301', 'Amy|Sam', '0_Hello, Sam!_你好，萨姆！|1_Hi, Amy! Is this your dog?_你好，埃米！这是你的狗吗？|0_Yes, it is._是的。'),
 ('d0401', 'Amy|Sam', '-1_At school._在学校。|0_Where is my book?_我的书在哪里？|1_It is on the desk._在桌子上。');
-- gradeType is an int kept as text (Data.GetBookGradeType parses it).
CREATE TABLE CourseData (gradeType TEXT, version TEXT, grades TEXT, name TEXT);
INSERT INTO CourseData VALUES
 ('1', 'PEP', '3', '人教版三年级'),
 ('1', 'PEP', '4', '人教版四年级');
