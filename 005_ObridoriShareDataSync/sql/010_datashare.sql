SET client_min_messages = warning;
-- DataShare sync (iShareDataSync.cs): the schemas it writes to and the sample source tables it reads.
-- _working: each sync COPYs into a new table here, then swaps it into <schema>.<name> (datashare.*),
-- parking the previous copy here as <schema>__<name>_LASTUPDATE.
CREATE SCHEMA IF NOT EXISTS _working;
CREATE SCHEMA IF NOT EXISTS datashare;

-- Sample PostgreSQL sources (config/datashare/iShareData.xml: places, population)
DROP SCHEMA IF EXISTS datashare_source CASCADE;
CREATE SCHEMA datashare_source;

CREATE TABLE datashare_source.places (
  id          integer PRIMARY KEY,
  name        text NOT NULL,
  category    text,
  description text,
  opened      date
);
INSERT INTO datashare_source.places VALUES
  (1, 'Riverside Library', 'Library', 'Public library beside the river with a reading garden', '1998-04-12'),
  (2, 'Norway House', 'Museum', 'Museum of Scandinavian trade and shipping', '2005-06-01'),
  (3, 'Castle Park', 'Park', 'Large park around the castle ruins with a playground', '1975-08-20'),
  (4, 'Market Hall', 'Market', 'Covered market selling fresh produce and crafts', '1890-03-15'),
  (5, 'Mill Lane Swimming Pool', 'Leisure', 'Indoor swimming pool and gym', '2012-09-30'),
  (6, 'Northgate Library', 'Library', 'Branch library with a children''s section', '2001-01-10');

CREATE TABLE datashare_source.population (
  area       text NOT NULL,
  year       integer NOT NULL,
  population integer NOT NULL,
  PRIMARY KEY (area, year)
);
INSERT INTO datashare_source.population VALUES
  ('North', 2016, 12100), ('North', 2017, 12350), ('North', 2018, 12800), ('North', 2019, 13020),
  ('North', 2020, 13400), ('North', 2021, 13650),
  ('South', 2016, 9800), ('South', 2017, 9900), ('South', 2018, 9750), ('South', 2019, 10100),
  ('South', 2020, 10300), ('South', 2021, 10500);
