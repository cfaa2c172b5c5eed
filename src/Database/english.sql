-- The English word source the game reads from MySQL (MySqlAcces): the word table basicmodule_pep
-- (Data.FindMasterWordByMySQL: word, ipa and up to three meanings) and the unit word lists
-- basicmodule_bookversion (OptionalBookManager.TrySelectUnitsData: version = the book id of the
-- course tree, unit = the unit's number in the book, word_id = the word). A few rows: the PEP
-- grade 3 book (pep3), units 1 to 3.
CREATE TABLE IF NOT EXISTS basicmodule_pep (
  id INT AUTO_INCREMENT PRIMARY KEY,
  word VARCHAR(64) NOT NULL,
  ipa VARCHAR(64) NOT NULL DEFAULT '',
  sense VARCHAR(255) NOT NULL DEFAULT '',
  sensetwo VARCHAR(255) NOT NULL DEFAULT '',
  sensethree VARCHAR(255) NOT NULL DEFAULT '',
  KEY (word)
) DEFAULT CHARSET = utf8mb4;

CREATE TABLE IF NOT EXISTS basicmodule_bookversion (
  id INT AUTO_INCREMENT PRIMARY KEY,
  version VARCHAR(32) NOT NULL,
  unit VARCHAR(16) NOT NULL,
  word_id VARCHAR(64) NOT NULL,
  KEY (version, unit)
) DEFAULT CHARSET = utf8mb4;

DELETE FROM basicmodule_pep;
DELETE FROM basicmodule_bookversion;

INSERT INTO basicmodule_pep (word, ipa, sense, sensetwo, sensethree) VALUES
  ('ruler', 'ˈruːlə', 'n. 尺子', '', ''),
  ('pencil', 'ˈpensl', 'n. 铅笔', '', ''),
  ('eraser', 'ɪˈreɪzə', 'n. 橡皮', '', ''),
  ('red', 'red', 'adj. 红色的', 'n. 红色', ''),
  ('green', 'ɡriːn', 'adj. 绿色的', 'n. 绿色', ''),
  ('eye', 'aɪ', 'n. 眼睛', '', ''),
  ('ear', 'ɪə', 'n. 耳朵', '', ''),
  ('don''t', 'dəʊnt', 'abbr. 不要', '', '');

INSERT INTO basicmodule_bookversion (version, unit, word_id) VALUES
  ('pep3', '1', 'ruler'), ('pep3', '1', 'pencil'), ('pep3', '1', 'eraser'), ('pep3', '1', 'pencil'),
  ('pep3', '2', 'red'), ('pep3', '2', 'green'),
  ('pep3', '3', 'eye'), ('pep3', '3', 'ear'), ('pep3', '3', 'don''t');
