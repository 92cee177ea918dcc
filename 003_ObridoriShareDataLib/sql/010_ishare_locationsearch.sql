SET client_min_messages = warning;
-- Location search (LocationSearch.cs): the lookup table with sample data and the ishare.ls_* functions.
-- Search strings arrive as terms joined by '&' (numbers, words, postcode without its space);
-- words match as typed prefixes, numbers whole. Rank = typed characters / characters of the name.
CREATE EXTENSION IF NOT EXISTS fuzzystrmatch SCHEMA public;
CREATE SCHEMA IF NOT EXISTS ishare;

DROP TABLE IF EXISTS ishare._astunlocationlookup CASCADE;
DROP FUNCTION IF EXISTS ishare.ls_mptext(text, text), ishare.ls_tsquery(text), ishare.ls_numtopct(numeric),
  ishare.ls_zoom(), ishare.ls_rank(text, text), ishare.ls_findlocationmpall(text, text),
  ishare.ls_findlocationcount(text, text), ishare.ls_findlocation(text, text, integer, integer),
  ishare.ls_findlocationcountmp(text, text), ishare.ls_findlocationmp(text, text, integer, integer),
  ishare.ls_finduniqueidcount(text, text), ishare.ls_finduniqueid(text, text, integer, integer),
  ishare.ls_findparent(text, text, integer, integer) CASCADE;

-- Numbers as typed, words as metaphone codes, postcode upper case without its space
CREATE FUNCTION ishare.ls_mptext(p_name text, p_postcode text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
  SELECT trim(coalesce(string_agg(CASE WHEN w ~ '^[0-9]' THEN w ELSE public.metaphone(w, 30) END, ' '), '')
              || ' ' || upper(replace(coalesce(p_postcode, ''), ' ', '')))
  FROM regexp_split_to_table(lower(replace(p_name, coalesce(p_postcode, ''), '')), '[^a-z0-9]+') w
  WHERE w <> ''
$$;

-- 'high&st' -> 'high':* & 'st':* ; numbers must match whole
CREATE FUNCTION ishare.ls_tsquery(p_find text) RETURNS tsquery LANGUAGE sql IMMUTABLE AS $$
  SELECT to_tsquery('simple', coalesce(string_agg(quote_literal(t) || CASE WHEN t ~ '^[0-9]' THEN '' ELSE ':*' END, ' & '), ''))
  FROM regexp_split_to_table(lower(p_find), '&') t WHERE trim(t) <> ''
$$;

CREATE FUNCTION ishare.ls_rank(p_find text, p_name text) RETURNS numeric LANGUAGE sql IMMUTABLE AS $$
  SELECT least(1, length(replace(p_find, '&', ''))::numeric / greatest(length(regexp_replace(p_name, '[ ,]', '', 'g')), 1))
$$;

CREATE FUNCTION ishare.ls_numtopct(p_value numeric) RETURNS text LANGUAGE sql IMMUTABLE AS $$
  SELECT round(p_value * 100)::text || '%'
$$;

-- Zoom (map scale) for a found location
CREATE FUNCTION ishare.ls_zoom() RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT 1250 $$;

CREATE TABLE ishare._astunlocationlookup (
  uniqueid text PRIMARY KEY,
  parent   text,
  name     text NOT NULL,
  type     text NOT NULL,
  postcode text,
  x        double precision,
  y        double precision,
  idx      tsvector GENERATED ALWAYS AS (to_tsvector('simple', name || ' ' || replace(coalesce(postcode, ''), ' ', ''))) STORED,
  idxmp    tsvector GENERATED ALWAYS AS (to_tsvector('simple', ishare.ls_mptext(name, postcode))) STORED,
  idxmpall text     GENERATED ALWAYS AS (' ' || ishare.ls_mptext(name, postcode) || ' ') STORED
);
CREATE INDEX ON ishare._astunlocationlookup USING gin (idx);
CREATE INDEX ON ishare._astunlocationlookup USING gin (idxmp);

-- The words' metaphones appear in idxmpall in the order typed (anywhere in a word)
CREATE FUNCTION ishare.ls_findlocationmpall(p_idxmpall text, p_words text) RETURNS boolean LANGUAGE plpgsql IMMUTABLE AS $$
DECLARE
  w text;
  pos integer := 0;
  p integer;
BEGIN
  FOREACH w IN ARRAY regexp_split_to_array(trim(p_words), ' +') LOOP
    p := strpos(substr(p_idxmpall, pos + 1), public.metaphone(w, 30));
    IF p = 0 THEN RETURN false; END IF;
    pos := pos + p;
  END LOOP;
  RETURN true;
END $$;

-- Standard search: the matched words come back bold (<b></b>) in DisplayName; the metaphone ones
-- come back plain and LocationSearch.cs bolds them itself
CREATE FUNCTION ishare.ls_findlocation(p_find text, p_type text, p_limit integer, p_offset integer)
RETURNS TABLE (uniqueid text, parent text, "DisplayName" text, type text, x double precision, y double precision,
               "Rank" text, name text, "Zoom" integer) LANGUAGE sql STABLE AS $$
  SELECT l.uniqueid, l.parent, ts_headline('simple', l.name, ishare.ls_tsquery(p_find), 'StartSel=<b>, StopSel=</b>, HighlightAll=true'),
         l.type, l.x, l.y, ishare.ls_numtopct(ishare.ls_rank(p_find, l.name)), l.name, ishare.ls_zoom()
  FROM ishare._astunlocationlookup l
  WHERE l.idx @@ ishare.ls_tsquery(p_find) AND (p_type = '' OR lower(l.type) = lower(p_type))
  ORDER BY ishare.ls_rank(p_find, l.name) DESC, coalesce(substring(l.name from '^[0-9]+')::integer, 999999), l.name, l.uniqueid
  LIMIT p_limit OFFSET p_offset
$$;

CREATE FUNCTION ishare.ls_findlocationcount(p_find text, p_type text) RETURNS bigint LANGUAGE sql STABLE AS $$
  SELECT count(*) FROM ishare._astunlocationlookup l
  WHERE l.idx @@ ishare.ls_tsquery(p_find) AND (p_type = '' OR lower(l.type) = lower(p_type))
$$;

CREATE FUNCTION ishare.ls_findlocationmp(p_find text, p_type text, p_limit integer, p_offset integer)
RETURNS TABLE (uniqueid text, parent text, "DisplayName" text, type text, x double precision, y double precision,
               "Rank" text, name text, "Zoom" integer) LANGUAGE sql STABLE AS $$
  SELECT l.uniqueid, l.parent, l.name, l.type, l.x, l.y, ishare.ls_numtopct(ishare.ls_rank(p_find, l.idxmpall)), l.name, ishare.ls_zoom()
  FROM ishare._astunlocationlookup l
  WHERE l.idxmp @@ ishare.ls_tsquery(p_find) AND (p_type = '' OR lower(l.type) = lower(p_type))
  ORDER BY ishare.ls_rank(p_find, l.idxmpall) DESC, coalesce(substring(l.name from '^[0-9]+')::integer, 999999), l.name, l.uniqueid
  LIMIT p_limit OFFSET p_offset
$$;

CREATE FUNCTION ishare.ls_findlocationcountmp(p_find text, p_type text) RETURNS bigint LANGUAGE sql STABLE AS $$
  SELECT count(*) FROM ishare._astunlocationlookup l
  WHERE l.idxmp @@ ishare.ls_tsquery(p_find) AND (p_type = '' OR lower(l.type) = lower(p_type))
$$;

CREATE FUNCTION ishare.ls_finduniqueid(p_find text, p_type text, p_limit integer, p_offset integer)
RETURNS TABLE (uniqueid text, parent text, "DisplayName" text, type text, x double precision, y double precision,
               "Rank" text, name text, "Zoom" integer) LANGUAGE sql STABLE AS $$
  SELECT l.uniqueid, l.parent, l.name, l.type, l.x, l.y, ishare.ls_numtopct(length(p_find)::numeric / length(l.uniqueid)), l.name, ishare.ls_zoom()
  FROM ishare._astunlocationlookup l
  WHERE starts_with(lower(l.uniqueid), lower(p_find)) AND (p_type = '' OR lower(l.type) = lower(p_type))
  ORDER BY length(l.uniqueid), l.uniqueid
  LIMIT p_limit OFFSET p_offset
$$;

CREATE FUNCTION ishare.ls_finduniqueidcount(p_find text, p_type text) RETURNS bigint LANGUAGE sql STABLE AS $$
  SELECT count(*) FROM ishare._astunlocationlookup l
  WHERE starts_with(lower(l.uniqueid), lower(p_find)) AND (p_type = '' OR lower(l.type) = lower(p_type))
$$;

-- Children of a location (properties of a street)
CREATE FUNCTION ishare.ls_findparent(p_find text, p_type text, p_limit integer, p_offset integer)
RETURNS TABLE (uniqueid text, parent text, "DisplayName" text, type text, x double precision, y double precision,
               "Rank" text, name text, "Zoom" integer) LANGUAGE sql STABLE AS $$
  SELECT l.uniqueid, l.parent, l.name, l.type, l.x, l.y, ishare.ls_numtopct(1), l.name, ishare.ls_zoom()
  FROM ishare._astunlocationlookup l
  WHERE l.parent = p_find AND (p_type = '' OR lower(l.type) = lower(p_type))
  ORDER BY coalesce(substring(l.name from '^[0-9]+')::integer, 999999), l.name, l.uniqueid
  LIMIT p_limit OFFSET p_offset
$$;

-- Sample lookup data: the streets and properties of a small made-up town
INSERT INTO ishare._astunlocationlookup (uniqueid, parent, name, type, postcode, x, y) VALUES
 ('7100001', NULL, 'High Street, Kingsbridge, KB1 1AB',       'Street', 'KB1 1AB', 451200, 121400),
 ('7100002', NULL, 'Church Lane, Kingsbridge, KB1 2DE',       'Street', 'KB1 2DE', 451450, 121650),
 ('7100003', NULL, 'Mill Road, Kingsbridge, KB2 3FG',         'Street', 'KB2 3FG', 450900, 120800),
 ('7100004', NULL, 'Station Road, Kingsbridge, KB2 4HJ',      'Street', 'KB2 4HJ', 450600, 121100),
 ('7100005', NULL, 'Highfield Avenue, Kingsbridge, KB3 5LN',  'Street', 'KB3 5LN', 451800, 122200),
 ('7100006', NULL, 'Market Square, Kingsbridge, KB1 1PQ',     'Street', 'KB1 1PQ', 451300, 121500),
 ('100000001', '7100001', '1 High Street, Kingsbridge, KB1 1AB',  'Property', 'KB1 1AB', 451150, 121380),
 ('100000002', '7100001', '2 High Street, Kingsbridge, KB1 1AB',  'Property', 'KB1 1AB', 451160, 121420),
 ('100000003', '7100001', '3 High Street, Kingsbridge, KB1 1AB',  'Property', 'KB1 1AB', 451170, 121380),
 ('100000004', '7100001', '4 High Street, Kingsbridge, KB1 1AB',  'Property', 'KB1 1AB', 451180, 121420),
 ('100000005', '7100001', '5 High Street, Kingsbridge, KB1 1AB',  'Property', 'KB1 1AB', 451190, 121380),
 ('100000006', '7100001', '6 High Street, Kingsbridge, KB1 1AB',  'Property', 'KB1 1AB', 451200, 121420),
 ('100000007', '7100001', '12 High Street, Kingsbridge, KB1 1AB', 'Property', 'KB1 1AB', 451240, 121420),
 ('100000008', '7100001', 'Flat 1, 12 High Street, Kingsbridge, KB1 1AB', 'Property', 'KB1 1AB', 451240, 121421),
 ('100000009', '7100001', 'The Crown Inn, 20 High Street, Kingsbridge, KB1 1AB', 'Property', 'KB1 1AB', 451280, 121420),
 ('100000010', '7100002', '2 Church Lane, Kingsbridge, KB1 2DE',  'Property', 'KB1 2DE', 451430, 121640),
 ('100000011', '7100002', 'The Old Bakery, 3 Church Lane, Kingsbridge, KB1 2DE', 'Property', 'KB1 2DE', 451440, 121660),
 ('100000012', '7100002', '4 Church Lane, Kingsbridge, KB1 2DE',  'Property', 'KB1 2DE', 451450, 121640),
 ('100000013', '7100002', 'St Mary''s Church, Church Lane, Kingsbridge, KB1 2DE', 'Property', 'KB1 2DE', 451480, 121670),
 ('100000014', '7100003', '10 Mill Road, Kingsbridge, KB2 3FG',   'Property', 'KB2 3FG', 450880, 120790),
 ('100000015', '7100003', '12 Mill Road, Kingsbridge, KB2 3FG',   'Property', 'KB2 3FG', 450890, 120810),
 ('100000016', '7100003', '14 Mill Road, Kingsbridge, KB2 3FG',   'Property', 'KB2 3FG', 450900, 120790),
 ('100000017', '7100003', 'Mill House, Mill Road, Kingsbridge, KB2 3FG', 'Property', 'KB2 3FG', 450950, 120820),
 ('100000018', '7100004', '21 Station Road, Kingsbridge, KB2 4HJ', 'Property', 'KB2 4HJ', 450610, 121090),
 ('100000019', '7100004', 'Kingsbridge Railway Station, Station Road, Kingsbridge, KB2 4HJ', 'Property', 'KB2 4HJ', 450550, 121120),
 ('100000020', '7100005', '1 Highfield Avenue, Kingsbridge, KB3 5LN', 'Property', 'KB3 5LN', 451780, 122190),
 ('100000021', '7100005', '3 Highfield Avenue, Kingsbridge, KB3 5LN', 'Property', 'KB3 5LN', 451790, 122190),
 ('100000022', '7100005', '5 Highfield Avenue, Kingsbridge, KB3 5LN', 'Property', 'KB3 5LN', 451800, 122190),
 ('100000023', '7100006', 'Kingsbridge Library, Market Square, Kingsbridge, KB1 1PQ', 'Property', 'KB1 1PQ', 451310, 121510),
 ('100000024', '7100006', 'Town Hall, Market Square, Kingsbridge, KB1 1PQ', 'Property', 'KB1 1PQ', 451290, 121490);
