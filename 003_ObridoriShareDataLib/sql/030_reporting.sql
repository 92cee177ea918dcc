SET client_min_messages = warning;
-- Reporting (Reporting.cs AddEntry): a table that web forms write to. The form names it with the
-- table tag key (TABLETAG + ":report_feedback") and its columns with the field tag keys
-- (table field tag + ":report_feedback:<column>"); values arrive as text parameters, so the columns are text.
DROP TABLE IF EXISTS public.report_feedback;
CREATE TABLE public.report_feedback (
  id       serial PRIMARY KEY,
  name     text,
  email    text,
  category text,
  comment  text,
  created  timestamptz NOT NULL DEFAULT now()
);
