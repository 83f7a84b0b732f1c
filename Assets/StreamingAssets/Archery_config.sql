-- Source of Archery_config.db (config data read by GameData). Column names are the row-class field names.
-- Bows: Power = range in metres. id 1 is the free starter.
CREATE TABLE bow (id INTEGER PRIMARY KEY, Name TEXT, Price INTEGER, Power REAL);
INSERT INTO bow VALUES (1, 'Wooden Bow', 0, 30), (2, 'Hunter Bow', 500, 40), (3, 'Recurve Bow', 1500, 50),
  (4, 'Compound Bow', 3000, 60), (5, 'Champion Bow', 6000, 70);
-- Arrows: Defend = share of the wind the arrow ignores.
CREATE TABLE arrow (id INTEGER PRIMARY KEY, Name TEXT, Price INTEGER, Defend REAL);
INSERT INTO arrow VALUES (1, 'Wooden Arrow', 0, 0), (2, 'Steel Arrow', 300, 0.1), (3, 'Carbon Arrow', 1000, 0.2),
  (4, 'Falcon Arrow', 2500, 0.35), (5, 'Phoenix Arrow', 5000, 0.5);
-- Sights: zoom = degrees taken off the 60 degree field of view while aiming.
CREATE TABLE sight (id INTEGER PRIMARY KEY, Name TEXT, Price INTEGER, zoom REAL);
INSERT INTO sight VALUES (1, 'Pin Sight', 0, 10), (2, 'Ring Sight', 800, 15), (3, 'Scope x2', 2000, 20),
  (4, 'Eagle Scope', 4500, 30);
CREATE TABLE hero (id INTEGER PRIMARY KEY, name TEXT, price INTEGER);
INSERT INTO hero VALUES (1, 'Robin', 0), (2, 'Diana', 3000);
-- Lucky wheel slots 1..12: rewardType 1 coins (rewardNum), 2 bow, 3 arrow, 4 sight (rewardId, rewardTime seconds, -1 forever).
CREATE TABLE lucky (id INTEGER PRIMARY KEY, rewardType INTEGER, rewardId INTEGER, rewardNum INTEGER, rewardTime INTEGER, rewardWeight INTEGER);
INSERT INTO lucky VALUES (1, 1, 0, 50, 0, 20), (2, 2, 2, 1, 3600, 8), (3, 1, 0, 100, 0, 16), (4, 3, 2, 1, 3600, 8),
  (5, 1, 0, 200, 0, 12), (6, 4, 2, 1, 3600, 8), (7, 1, 0, 500, 0, 6), (8, 2, 3, 1, 3600, 5),
  (9, 1, 0, 80, 0, 16), (10, 3, 3, 1, 3600, 5), (11, 1, 0, 1000, 0, 2), (12, 4, 3, 1, 86400, 3);
-- Coins: id 0 is the video reward (realNum), 1..4 the packs sold through billing.
CREATE TABLE coin (id INTEGER PRIMARY KEY, price REAL, originNum INTEGER, realNum INTEGER, androidId TEXT, iosId TEXT);
INSERT INTO coin VALUES (0, 0, 100, 100, '', ''),
  (1, 0.99, 1000, 1000, 'com.archer.championshoot.coin1', 'com.archer.championshoot.ios.coin1'),
  (2, 1.99, 2000, 2500, 'com.archer.championshoot.coin2', 'com.archer.championshoot.ios.coin2'),
  (3, 4.99, 5000, 7000, 'com.archer.championshoot.coin3', 'com.archer.championshoot.ios.coin3'),
  (4, 9.99, 10000, 15000, 'com.archer.championshoot.coin4', 'com.archer.championshoot.ios.coin4');
CREATE TABLE sign (day INTEGER PRIMARY KEY, reward INTEGER);
INSERT INTO sign VALUES (1, 50), (2, 100), (3, 150), (4, 200), (5, 300), (6, 400), (7, 800);
-- Missions: time = seconds the mission runs.
CREATE TABLE mission (id INTEGER PRIMARY KEY, title TEXT, desc TEXT, reward INTEGER, time INTEGER);
INSERT INTO mission VALUES (1, 'Warm Up', 'Practise at the range for 5 minutes.', 100, 300),
  (2, 'Target Drill', 'Train your aim for 15 minutes.', 250, 900),
  (3, 'Long Shot', 'Train at long distance for 30 minutes.', 500, 1800),
  (4, 'Champion Training', 'Train like a champion for one hour.', 1000, 3600);
-- Level task texts, {0} = the task number: 1 score total, 2 bullseyes, 3 perfects, 4..6 red/yellow/blue boxes.
CREATE TABLE task (type INTEGER PRIMARY KEY, desc TEXT);
INSERT INTO task VALUES (1, 'Score {0} points'), (2, 'Hit {0} bullseyes'), (3, 'Make {0} perfect shots'),
  (4, 'Hit {0} red boxes'), (5, 'Hit {0} yellow boxes'), (6, 'Hit {0} blue boxes');
