SET client_min_messages = warning;
-- Fault reporting (FaultReporting.cs): live incidents, their archive and the ishare.fl_* functions.
-- Each function returns a record id (create, update) or the new archive id (archive), -1 when no incident matched.
CREATE SCHEMA IF NOT EXISTS ishare;

DROP FUNCTION IF EXISTS ishare.fl_createincident(text, text, text, text, text, double precision, double precision),
  ishare.fl_updateincident_interaction(text, text), ishare.fl_archiveincident_recid(bigint),
  ishare.fl_archiveincident_uid(text) CASCADE;
DROP TABLE IF EXISTS ishare.fl_incident, ishare.fl_incident_archive CASCADE;

CREATE TABLE ishare.fl_incident (
  recordid    bigserial PRIMARY KEY,
  uniqueid    text NOT NULL,
  description text,
  interaction text,
  type        text,
  assetid     text,
  x           double precision,
  y           double precision,
  created     timestamptz NOT NULL DEFAULT now(),
  updated     timestamptz
);
CREATE INDEX ON ishare.fl_incident (uniqueid);

CREATE TABLE ishare.fl_incident_archive (
  archiveid   bigserial PRIMARY KEY,
  recordid    bigint NOT NULL,
  uniqueid    text NOT NULL,
  description text,
  interaction text,
  type        text,
  assetid     text,
  x           double precision,
  y           double precision,
  created     timestamptz,
  updated     timestamptz,
  archived    timestamptz NOT NULL DEFAULT now()
);

CREATE FUNCTION ishare.fl_createincident(p_description text, p_uniqueid text, p_interaction text, p_type text,
  p_assetid text, p_x double precision, p_y double precision) RETURNS bigint LANGUAGE sql AS $$
  INSERT INTO ishare.fl_incident (description, uniqueid, interaction, type, assetid, x, y)
  VALUES (p_description, p_uniqueid, p_interaction, p_type, p_assetid, p_x, p_y)
  RETURNING recordid
$$;

CREATE FUNCTION ishare.fl_updateincident_interaction(p_uniqueid text, p_interaction text) RETURNS bigint LANGUAGE sql AS $$
  WITH u AS (UPDATE ishare.fl_incident SET interaction = p_interaction, updated = now()
             WHERE uniqueid = p_uniqueid RETURNING recordid)
  SELECT coalesce(max(recordid), -1) FROM u
$$;

CREATE FUNCTION ishare.fl_archiveincident_recid(p_recordid bigint) RETURNS bigint LANGUAGE sql AS $$
  WITH d AS (DELETE FROM ishare.fl_incident WHERE recordid = p_recordid RETURNING *),
       a AS (INSERT INTO ishare.fl_incident_archive (recordid, uniqueid, description, interaction, type, assetid, x, y, created, updated)
             SELECT recordid, uniqueid, description, interaction, type, assetid, x, y, created, updated FROM d
             RETURNING archiveid)
  SELECT coalesce(max(archiveid), -1) FROM a
$$;

CREATE FUNCTION ishare.fl_archiveincident_uid(p_uniqueid text) RETURNS bigint LANGUAGE sql AS $$
  WITH d AS (DELETE FROM ishare.fl_incident WHERE uniqueid = p_uniqueid RETURNING *),
       a AS (INSERT INTO ishare.fl_incident_archive (recordid, uniqueid, description, interaction, type, assetid, x, y, created, updated)
             SELECT recordid, uniqueid, description, interaction, type, assetid, x, y, created, updated FROM d
             RETURNING archiveid)
  SELECT coalesce(max(archiveid), -1) FROM a
$$;
