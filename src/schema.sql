-- Schema of the SimpleSQL stand-in's databases (ARBrowser3 and the old one), from the SQL in src/DBHelper.cs and the bean properties.
CREATE TABLE IF NOT EXISTS bookinfo (appid TEXT PRIMARY KEY, name TEXT, type INTEGER, tag TEXT, money INTEGER, intruduction TEXT, isBuy INTEGER DEFAULT 0, dlurl TEXT, updateTag TEXT, isCollected INTEGER DEFAULT 0, listid INTEGER DEFAULT 0);
CREATE TABLE IF NOT EXISTS packetconfig (packetid TEXT PRIMARY KEY, packetname TEXT, tag TEXT, url TEXT, scenetemplate TEXT, packeticonpath TEXT, maxver INTEGER, minver INTEGER);
CREATE TABLE IF NOT EXISTS userinfos (id INTEGER PRIMARY KEY AUTOINCREMENT, unionid TEXT UNIQUE, username TEXT, headimgurl TEXT, refreshtoken TEXT, lasttime TEXT, type INTEGER, lastuser INTEGER DEFAULT 0, tokenexpired INTEGER DEFAULT 0, setting TEXT);
CREATE TABLE IF NOT EXISTS countcache (id INTEGER PRIMARY KEY AUTOINCREMENT, tag TEXT, url TEXT, paramsstr TEXT, requesttype INTEGER, errormsg TEXT);
CREATE TABLE IF NOT EXISTS zipinfo (id TEXT PRIMARY KEY, inpath TEXT, outpath TEXT, type INTEGER, isAsync INTEGER, isDecompress INTEGER DEFAULT 0);
CREATE TABLE IF NOT EXISTS orderlist (id TEXT PRIMARY KEY);
CREATE TABLE IF NOT EXISTS localappinfo (appid TEXT PRIMARY KEY);
