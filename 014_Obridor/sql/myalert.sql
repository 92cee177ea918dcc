-- MyAlerts users database (014 Obridor.MyAlerts.UserManager): the myalert schema with the tables the
-- user manager and the MyAlerts Studio module read, myalert.at_monthly_stats(), the at_uc_* functions
-- that UserConfiguration calls (found through the search path "myalert,public" named by
-- MyAlertsService.DSN), and a little sample data. Passwords are kept as md5 of the text given.
SET client_min_messages = warning;
DROP SCHEMA IF EXISTS myalert CASCADE;
CREATE SCHEMA myalert;
SET search_path = myalert, public;

-- applications signing in to the user manager (UserSecurity) and their session keys
CREATE TABLE tbl_client (clientid serial PRIMARY KEY, username text NOT NULL UNIQUE, password text NOT NULL, key text NOT NULL);
CREATE TABLE tbl_session (clientid int NOT NULL REFERENCES tbl_client ON DELETE CASCADE, sessionkey text NOT NULL, created timestamp NOT NULL DEFAULT now(), PRIMARY KEY (clientid, sessionkey));

CREATE TABLE tbl_user (
  userid serial PRIMARY KEY,
  firstname text NOT NULL DEFAULT '', lastname text NOT NULL DEFAULT '', nickname text NOT NULL DEFAULT '',
  email text NOT NULL UNIQUE, tel text NOT NULL DEFAULT '', username text NOT NULL UNIQUE, password text NOT NULL DEFAULT '',
  administrator boolean NOT NULL DEFAULT false, registered timestamp NOT NULL DEFAULT now(),
  sessionkey text, panels text, defaultlocation text, resettoken text, resetexpiry timestamp);
-- users who left (deleted), for the monthly statistics
CREATE TABLE tbl_user_left (userid int NOT NULL, registered timestamp, leftdate timestamp NOT NULL DEFAULT now());
CREATE TABLE tbl_schedule (userid int PRIMARY KEY REFERENCES tbl_user ON DELETE CASCADE, interval int NOT NULL DEFAULT 1, lastrun date NOT NULL DEFAULT current_date, workspace text NOT NULL DEFAULT '');
CREATE TABLE tbl_locations (
  locationid text PRIMARY KEY, userid int NOT NULL REFERENCES tbl_user ON DELETE CASCADE, typeid int NOT NULL DEFAULT 0,
  geography text NOT NULL DEFAULT '', uniqueid text NOT NULL DEFAULT '', locationname text NOT NULL DEFAULT '',
  distance double precision NOT NULL DEFAULT 0, active int NOT NULL DEFAULT 1);
CREATE TABLE tbl_user_layergroups (userid int NOT NULL REFERENCES tbl_user ON DELETE CASCADE, layergroupid text NOT NULL, mapsourceid text NOT NULL, locationid text NOT NULL DEFAULT '');
CREATE TABLE tbl_layergroup_names (layergroupid text PRIMARY KEY, layergroupname text NOT NULL);
CREATE TABLE tbl_mapsource_names (mapsourceid text PRIMARY KEY, mapsourcename text NOT NULL);
CREATE TABLE tbl_transmission_log (
  transmissionid text PRIMARY KEY, userid int NOT NULL, toaddress text, fromaddress text, smtp text, subject text, body text,
  transmission_date timestamp NOT NULL DEFAULT now());

-- registrations and leavers per month
CREATE FUNCTION at_monthly_stats() RETURNS TABLE("Month" text, "Registered" bigint, "Left" bigint) LANGUAGE sql AS $$
  SELECT to_char(m, 'Mon YYYY'),
         (SELECT count(*) FROM myalert.tbl_user u WHERE date_trunc('month', u.registered) = m)
       + (SELECT count(*) FROM myalert.tbl_user_left l WHERE date_trunc('month', l.registered) = m),
         (SELECT count(*) FROM myalert.tbl_user_left l WHERE date_trunc('month', l.leftdate) = m)
  FROM (SELECT date_trunc('month', registered) m FROM myalert.tbl_user
        UNION SELECT date_trunc('month', registered) FROM myalert.tbl_user_left WHERE registered IS NOT NULL
        UNION SELECT date_trunc('month', leftdate) FROM myalert.tbl_user_left) months
  ORDER BY m $$;

-- user details
CREATE FUNCTION at_uc_userdetails(p_userid int) RETURNS TABLE(firstname text, lastname text, email text, nickname text, tel text, username text, password text) LANGUAGE sql AS $$
  SELECT u.firstname, u.lastname, u.email, u.nickname, u.tel, u.username, u.password FROM myalert.tbl_user u WHERE u.userid = p_userid $$;

-- 0 saved, 1 no such user, 2 password does not match
CREATE FUNCTION at_uc_userdetailsupdate(p_password text, p_email text, p_firstname text, p_lastname text, p_tel text, p_nickname text, p_userid int) RETURNS int LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM myalert.tbl_user u WHERE u.userid = p_userid) THEN RETURN 1; END IF;
  IF NOT EXISTS (SELECT 1 FROM myalert.tbl_user u WHERE u.userid = p_userid AND u.password = md5(p_password)) THEN RETURN 2; END IF;
  UPDATE myalert.tbl_user SET email = p_email, firstname = p_firstname, lastname = p_lastname, tel = p_tel, nickname = p_nickname WHERE userid = p_userid;
  RETURN 0;
END $$;

-- 0 saved, 1 no such user
CREATE FUNCTION at_uc_userdetailsupdateadmin(p_email text, p_firstname text, p_lastname text, p_tel text, p_nickname text, p_userid int) RETURNS int LANGUAGE plpgsql AS $$
BEGIN
  UPDATE myalert.tbl_user SET email = p_email, firstname = p_firstname, lastname = p_lastname, tel = p_tel, nickname = p_nickname WHERE userid = p_userid;
  IF NOT FOUND THEN RETURN 1; END IF;
  RETURN 0;
END $$;

-- locations
CREATE FUNCTION at_uc_userlocation(p_userid int) RETURNS TABLE(locationid text, locationname text, typeid int, geography text, uniqueid text, distance double precision, active int) LANGUAGE sql AS $$
  SELECT l.locationid, l.locationname, l.typeid, l.geography, l.uniqueid, l.distance, l.active FROM myalert.tbl_locations l WHERE l.userid = p_userid ORDER BY l.locationname $$;

CREATE FUNCTION at_uc_usersinglelocation(p_userid int, p_uniqueid text) RETURNS TABLE(locationid text, locationname text, typeid int, geography text, uniqueid text, distance double precision, active int) LANGUAGE sql AS $$
  SELECT l.locationid, l.locationname, l.typeid, l.geography, l.uniqueid, l.distance, l.active FROM myalert.tbl_locations l WHERE l.userid = p_userid AND l.uniqueid = p_uniqueid LIMIT 1 $$;

CREATE FUNCTION at_uc_locationxyexist(p_userid int, p_geography text) RETURNS text LANGUAGE sql AS $$
  SELECT l.locationid FROM myalert.tbl_locations l WHERE l.userid = p_userid AND l.geography = p_geography LIMIT 1 $$;

CREATE FUNCTION at_uc_locationidexist(p_userid int, p_uniqueid text) RETURNS text LANGUAGE sql AS $$
  SELECT l.locationid FROM myalert.tbl_locations l WHERE l.userid = p_userid AND l.uniqueid = p_uniqueid LIMIT 1 $$;

-- a new location is named after its unique id (or its geography) until renamed
CREATE FUNCTION at_uc_addlocation(p_userid int, p_typeid int, p_geography text, p_locationid text, p_uniqueid text) RETURNS text LANGUAGE sql AS $$
  INSERT INTO myalert.tbl_locations (locationid, userid, typeid, geography, uniqueid, locationname)
  VALUES (p_locationid, p_userid, p_typeid, p_geography, p_uniqueid, coalesce(nullif(p_uniqueid, ''), p_geography)) RETURNING locationid $$;

CREATE FUNCTION at_uc_deletelocation(p_userid int, p_locationid text) RETURNS int LANGUAGE sql AS $$
  DELETE FROM myalert.tbl_user_layergroups WHERE userid = p_userid AND locationid = p_locationid;
  WITH d AS (DELETE FROM myalert.tbl_locations WHERE userid = p_userid AND locationid = p_locationid RETURNING 1) SELECT count(*)::int FROM d $$;

CREATE FUNCTION at_uc_locationvalue(p_locationname text, p_distance double precision, p_active int, p_locationid text) RETURNS int LANGUAGE sql AS $$
  WITH u AS (UPDATE myalert.tbl_locations SET locationname = p_locationname, distance = p_distance, active = p_active WHERE locationid = p_locationid RETURNING 1)
  SELECT count(*)::int FROM u $$;

-- user ids by e-mail / user name (null when there is none)
CREATE FUNCTION at_uc_userid(p_email text) RETURNS int LANGUAGE sql AS $$
  SELECT u.userid FROM myalert.tbl_user u WHERE lower(u.email) = lower(p_email) $$;
CREATE FUNCTION at_uc_useremailcheck(p_email text) RETURNS int LANGUAGE sql AS $$
  SELECT u.userid FROM myalert.tbl_user u WHERE lower(u.email) = lower(p_email) $$;
CREATE FUNCTION at_uc_usernamecheck(p_username text) RETURNS int LANGUAGE sql AS $$
  SELECT u.userid FROM myalert.tbl_user u WHERE lower(u.username) = lower(p_username) $$;

CREATE FUNCTION at_uc_usercreate(p_firstname text, p_lastname text, p_nickname text, p_email text, p_tel text, p_username text, p_password text) RETURNS int LANGUAGE sql AS $$
  INSERT INTO myalert.tbl_user (firstname, lastname, nickname, email, tel, username, password, sessionkey)
  VALUES (p_firstname, p_lastname, p_nickname, p_email, p_tel, p_username, md5(p_password), md5(random()::text || clock_timestamp()::text)) RETURNING userid $$;

-- 0 deleted, 1 e-mail not found, 2 wrong password
CREATE FUNCTION at_uc_userdelete(p_email text, p_password text) RETURNS int LANGUAGE plpgsql AS $$
DECLARE v myalert.tbl_user;
BEGIN
  SELECT * INTO v FROM myalert.tbl_user u WHERE lower(u.email) = lower(p_email);
  IF NOT FOUND THEN RETURN 1; END IF;
  IF v.password <> md5(p_password) THEN RETURN 2; END IF;
  INSERT INTO myalert.tbl_user_left (userid, registered) VALUES (v.userid, v.registered);
  DELETE FROM myalert.tbl_user WHERE userid = v.userid;
  RETURN 0;
END $$;

-- 0 deleted, 1 e-mail not found
CREATE FUNCTION at_uc_userdeleteadmin(p_email text) RETURNS int LANGUAGE plpgsql AS $$
DECLARE v myalert.tbl_user;
BEGIN
  SELECT * INTO v FROM myalert.tbl_user u WHERE lower(u.email) = lower(p_email);
  IF NOT FOUND THEN RETURN 1; END IF;
  INSERT INTO myalert.tbl_user_left (userid, registered) VALUES (v.userid, v.registered);
  DELETE FROM myalert.tbl_user WHERE userid = v.userid;
  RETURN 0;
END $$;

-- layer groups a user follows at a location (newsletters are kept with an empty location id)
CREATE FUNCTION at_uc_userlayergrouplist(p_userid int, p_locationid text) RETURNS TABLE(layergroupid text, locationid text, mapsourceid text) LANGUAGE sql AS $$
  SELECT g.layergroupid, g.locationid, g.mapsourceid FROM myalert.tbl_user_layergroups g WHERE g.userid = p_userid AND g.locationid = p_locationid $$;

CREATE FUNCTION at_uc_userlayergroupexist(p_userid int, p_layergroupid text, p_mapsourceid text, p_locationid text) RETURNS text LANGUAGE sql AS $$
  SELECT g.layergroupid FROM myalert.tbl_user_layergroups g
  WHERE g.userid = p_userid AND g.layergroupid = p_layergroupid AND g.mapsourceid = p_mapsourceid AND g.locationid = p_locationid LIMIT 1 $$;

CREATE FUNCTION at_uc_userlayergroupadd(p_userid int, p_layergroupid text, p_mapsourceid text, p_locationid text, p_layergroupname text, p_mapsourcename text) RETURNS int LANGUAGE sql AS $$
  INSERT INTO myalert.tbl_layergroup_names SELECT p_layergroupid, p_layergroupname WHERE p_layergroupname <> ''
    ON CONFLICT (layergroupid) DO UPDATE SET layergroupname = excluded.layergroupname;
  INSERT INTO myalert.tbl_mapsource_names SELECT p_mapsourceid, p_mapsourcename WHERE p_mapsourcename <> ''
    ON CONFLICT (mapsourceid) DO UPDATE SET mapsourcename = excluded.mapsourcename;
  INSERT INTO myalert.tbl_user_layergroups (userid, layergroupid, mapsourceid, locationid) VALUES (p_userid, p_layergroupid, p_mapsourceid, p_locationid);
  SELECT 1 $$;

CREATE FUNCTION at_uc_userlayergroupdelete(p_userid int, p_layergroupid text, p_mapsourceid text, p_locationid text) RETURNS int LANGUAGE sql AS $$
  WITH d AS (DELETE FROM myalert.tbl_user_layergroups
             WHERE userid = p_userid AND layergroupid = p_layergroupid AND mapsourceid = p_mapsourceid AND locationid = p_locationid RETURNING 1)
  SELECT count(*)::int FROM d $$;

CREATE FUNCTION at_uc_getlayergroupname(p_layergroupid text) RETURNS TABLE(layergroupname text) LANGUAGE sql AS $$
  SELECT n.layergroupname FROM myalert.tbl_layergroup_names n WHERE n.layergroupid = p_layergroupid $$;
CREATE FUNCTION at_uc_getmapsourcename(p_mapsourceid text) RETURNS TABLE(mapsourcename text) LANGUAGE sql AS $$
  SELECT n.mapsourcename FROM myalert.tbl_mapsource_names n WHERE n.mapsourceid = p_mapsourceid $$;

-- schedules: a user is due when lastrun + interval (days) has been reached by the given date
CREATE FUNCTION at_uc_alltodayusers(p_date text, p_workspace text) RETURNS TABLE(userid int, "interval" int, lastrun date, workspace text) LANGUAGE sql AS $$
  SELECT s.userid, s.interval, s.lastrun, s.workspace FROM myalert.tbl_schedule s
  WHERE s.lastrun + s.interval <= p_date::date AND (coalesce(p_workspace, '') = '' OR s.workspace = p_workspace) ORDER BY s.userid $$;

CREATE FUNCTION at_uc_allusers(p_date text) RETURNS TABLE(userid int, "interval" int, lastrun date) LANGUAGE sql AS $$
  SELECT s.userid, s.interval, s.lastrun FROM myalert.tbl_schedule s WHERE s.lastrun + s.interval <= p_date::date ORDER BY s.userid $$;

CREATE FUNCTION at_uc_userschedule(p_userid int) RETURNS TABLE(userid int, "interval" int, lastrun date, workspace text) LANGUAGE sql AS $$
  SELECT s.userid, s.interval, s.lastrun, s.workspace FROM myalert.tbl_schedule s WHERE s.userid = p_userid $$;

CREATE FUNCTION at_uc_lastrun(p_date text, p_userid int) RETURNS int LANGUAGE sql AS $$
  WITH u AS (UPDATE myalert.tbl_schedule SET lastrun = p_date::date WHERE userid = p_userid RETURNING 1) SELECT count(*)::int FROM u $$;

CREATE FUNCTION at_uc_lastruncreate(p_userid int, p_interval int, p_date text, p_workspace text) RETURNS int LANGUAGE sql AS $$
  INSERT INTO myalert.tbl_schedule (userid, interval, lastrun, workspace) VALUES (p_userid, p_interval, p_date::date, coalesce(p_workspace, ''));
  SELECT 1 $$;

CREATE FUNCTION at_uc_userinterval(p_userid int) RETURNS TABLE("interval" int, lastrun date) LANGUAGE sql AS $$
  SELECT s.interval, s.lastrun FROM myalert.tbl_schedule s WHERE s.userid = p_userid $$;

CREATE FUNCTION at_uc_setuserinterval(p_interval int, p_userid int) RETURNS int LANGUAGE sql AS $$
  INSERT INTO myalert.tbl_schedule (userid, interval) VALUES (p_userid, p_interval) ON CONFLICT (userid) DO UPDATE SET interval = excluded.interval;
  SELECT 1 $$;

CREATE FUNCTION at_uc_usersessionkey(p_userid int) RETURNS text LANGUAGE sql AS $$
  SELECT u.sessionkey FROM myalert.tbl_user u WHERE u.userid = p_userid $$;

-- passwords: 0 changed, 1 no such user, 2 old password does not match
CREATE FUNCTION at_uc_updatepassword(p_userid int, p_old text, p_new text) RETURNS int LANGUAGE plpgsql AS $$
BEGIN
  IF NOT EXISTS (SELECT 1 FROM myalert.tbl_user u WHERE u.userid = p_userid) THEN RETURN 1; END IF;
  UPDATE myalert.tbl_user SET password = md5(p_new) WHERE userid = p_userid AND password = md5(p_old);
  IF NOT FOUND THEN RETURN 2; END IF;
  RETURN 0;
END $$;

-- reset through a mailed token: 0 changed, 1 bad or expired token
CREATE FUNCTION at_uc_resetpassword(p_token text, p_new text) RETURNS int LANGUAGE plpgsql AS $$
BEGIN
  UPDATE myalert.tbl_user SET password = md5(p_new), resettoken = NULL, resetexpiry = NULL WHERE resettoken = p_token AND resetexpiry > now();
  IF NOT FOUND THEN RETURN 1; END IF;
  RETURN 0;
END $$;

-- 0 when the token is known and not expired, else 1
CREATE FUNCTION at_uc_checktokenvalid(p_token text) RETURNS int LANGUAGE sql AS $$
  SELECT CASE WHEN EXISTS (SELECT 1 FROM myalert.tbl_user u WHERE u.resettoken = p_token AND u.resetexpiry > now()) THEN 0 ELSE 1 END $$;

-- default location and panels: set returns 0 when stored, 1 when there is no such user
CREATE FUNCTION at_uc_setdefaultlocation(p_userid int, p_locationid text) RETURNS int LANGUAGE sql AS $$
  WITH u AS (UPDATE myalert.tbl_user SET defaultlocation = p_locationid WHERE userid = p_userid RETURNING 1)
  SELECT CASE WHEN count(*) > 0 THEN 0 ELSE 1 END FROM u $$;
CREATE FUNCTION at_uc_getdefaultlocation(p_userid int) RETURNS text LANGUAGE sql AS $$
  SELECT u.defaultlocation FROM myalert.tbl_user u WHERE u.userid = p_userid $$;
CREATE FUNCTION at_uc_setuserpanels(p_userid int, p_panels text) RETURNS int LANGUAGE sql AS $$
  WITH u AS (UPDATE myalert.tbl_user SET panels = p_panels WHERE userid = p_userid RETURNING 1)
  SELECT CASE WHEN count(*) > 0 THEN 0 ELSE 1 END FROM u $$;
CREATE FUNCTION at_uc_getuserpanels(p_userid int) RETURNS text LANGUAGE sql AS $$
  SELECT u.panels FROM myalert.tbl_user u WHERE u.userid = p_userid $$;

-- e-mail transmission log: 1 when the entry is stored
CREATE FUNCTION at_uc_addtransmission(p_userid int, p_to text, p_from text, p_smtp text, p_subject text, p_body text, p_transmissionid text) RETURNS int LANGUAGE sql AS $$
  INSERT INTO myalert.tbl_transmission_log (transmissionid, userid, toaddress, fromaddress, smtp, subject, body)
  VALUES (p_transmissionid, p_userid, p_to, p_from, p_smtp, p_subject, p_body);
  SELECT 1 $$;

-- 1 when the flag is stored
CREATE FUNCTION at_uc_setadministrator(p_admin boolean, p_userid int) RETURNS int LANGUAGE sql AS $$
  WITH u AS (UPDATE myalert.tbl_user SET administrator = p_admin WHERE userid = p_userid RETURNING 1) SELECT count(*)::int FROM u $$;

-- sample data ------------------------------------------------------------------------------------
INSERT INTO tbl_client (username, password, key) VALUES ('studio', md5('studio'), 'MYALERTS-STUDIO-KEY');

INSERT INTO tbl_user (firstname, lastname, nickname, email, tel, username, password, administrator, registered, sessionkey, resettoken, resetexpiry) VALUES
  ('Alice', 'Smith', 'Ali', 'alice.smith@example.org', '01234 567001', 'asmith', md5('alice'), true, '2024-01-15 10:00', md5('asmith-session'), NULL, NULL),
  ('Bob', 'Jones', 'Bob', 'bob.jones@example.com', '01234 567002', 'bjones', md5('bob'), false, '2024-02-03 09:30', md5('bjones-session'), NULL, NULL),
  ('Carol', 'White', 'Caz', 'carol.white@example.org', '01234 567003', 'cwhite', md5('carol'), false, '2024-02-20 14:15', md5('cwhite-session'), NULL, NULL),
  ('Dan', 'Brown', 'Dan', 'dan.brown@example.net', '01234 567004', 'dbrown', md5('dan'), false, '2024-03-11 16:45', md5('dbrown-session'), NULL, NULL),
  ('Eve', 'Green', 'Eve', 'eve.green@example.org', '01234 567005', 'egreen', md5('eve'), false, '2024-04-02 08:05', md5('egreen-session'), 'sample-reset-token', '2099-01-01');
INSERT INTO tbl_user_left (userid, registered, leftdate) VALUES (90, '2024-01-20', '2024-03-05'), (91, '2024-02-10', '2024-04-18');

INSERT INTO tbl_schedule (userid, interval, lastrun, workspace) VALUES (1, 1, '2024-05-01', ''), (2, 7, '2024-05-01', ''), (3, 1, '2024-05-02', ''), (4, 7, '2024-04-28', ''), (5, 1, '2024-05-02', '');

INSERT INTO tbl_locations (locationid, userid, typeid, geography, uniqueid, locationname, distance, active) VALUES
  ('8f0d5a52-0001-4c1e-9a55-000000000001', 1, 1, 'POINT(451200 207300)', '100012345001', 'Home', 500, 1),
  ('8f0d5a52-0001-4c1e-9a55-000000000002', 1, 1, 'POINT(452050 206900)', '100012345002', 'Office', 250, 0),
  ('8f0d5a52-0001-4c1e-9a55-000000000003', 2, 1, 'POINT(450800 208100)', '100012345003', 'Home', 1000, 1),
  ('8f0d5a52-0001-4c1e-9a55-000000000004', 3, 1, 'POINT(449900 207700)', '100012345004', 'Flat', 300, 1),
  ('8f0d5a52-0001-4c1e-9a55-000000000005', 4, 1, 'POINT(453100 205600)', '100012345005', 'Allotment', 200, 0);

INSERT INTO tbl_layergroup_names VALUES ('planning', 'Planning Applications'), ('roadworks', 'Roadworks'), ('nl-events', 'Events Newsletter');
INSERT INTO tbl_mapsource_names VALUES ('AllMaps', 'All Maps'), ('MyNewsletters', 'My Newsletters');
INSERT INTO tbl_user_layergroups (userid, layergroupid, mapsourceid, locationid) VALUES
  (1, 'planning', 'AllMaps', '8f0d5a52-0001-4c1e-9a55-000000000001'),
  (1, 'roadworks', 'AllMaps', '8f0d5a52-0001-4c1e-9a55-000000000001'),
  (2, 'planning', 'AllMaps', '8f0d5a52-0001-4c1e-9a55-000000000003'),
  (1, 'nl-events', 'MyNewsletters', '');

INSERT INTO tbl_transmission_log (transmissionid, userid, toaddress, fromaddress, smtp, subject, body, transmission_date) VALUES
  ('0b6c2f1e-0001-4d2a-8c11-000000000001', 1, 'alice.smith@example.org', 'myalerts@example.org', 'localhost', 'Your MyAlerts for Home', 'Planning: 2 new applications within 500 m of Home.', '2024-05-01 06:00'),
  ('0b6c2f1e-0001-4d2a-8c11-000000000002', 2, 'bob.jones@example.com', 'myalerts@example.org', 'localhost', 'Your MyAlerts for Home', 'Planning: 1 new application within 1000 m of Home.', '2024-05-01 06:00'),
  ('0b6c2f1e-0001-4d2a-8c11-000000000003', 1, 'alice.smith@example.org', 'myalerts@example.org', 'localhost', 'Your MyAlerts for Home', 'Roadworks: Station Road closed 6-8 May.', '2024-05-02 06:00');
