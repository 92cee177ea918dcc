-- Schema of the shipped Workflow example (config/workflow/Workflow.xml). The job "Load places"
-- loads config/workflow/data/places.csv into workflow_demo.places (SDT task, ogr2ogr), then its SP
-- task calls workflow_demo.summarise_places().
DROP SCHEMA IF EXISTS workflow_demo CASCADE;
CREATE SCHEMA workflow_demo;

-- Stamps each place with the number of places of its kind and returns a one-line summary; a
-- returned text holding "error" would fail the task.
CREATE OR REPLACE FUNCTION workflow_demo.summarise_places() RETURNS text
LANGUAGE plpgsql AS $$
DECLARE
  n integer;
  k integer;
BEGIN
  ALTER TABLE workflow_demo.places ADD COLUMN IF NOT EXISTS kind_total integer;
  UPDATE workflow_demo.places p SET kind_total = (SELECT count(*) FROM workflow_demo.places q WHERE q.kind = p.kind);
  SELECT count(*), count(DISTINCT kind) INTO n, k FROM workflow_demo.places;
  RETURN format('%s places of %s kinds', n, k);
END $$;
