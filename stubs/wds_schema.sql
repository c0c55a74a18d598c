-- Stand-in for the WDS data server: a small catalogue, series, observations and series
-- dimensions, with the mb_* functions that WDS-Client calls, each computing its answer from
-- these tables. Loaded by stubs/setup.sh; safe to load again.
SET client_min_messages = warning;
DROP SCHEMA IF EXISTS wds CASCADE;
CREATE SCHEMA wds;
SET search_path = wds;
-- The client calls the functions unqualified.
ALTER DATABASE wds SET search_path = wds, public;

-- A catalogue node is named by the path of ids from its topic; negative ids are datasets.
CREATE TABLE node (path int[] PRIMARY KEY, name text NOT NULL, info text NOT NULL DEFAULT '');
CREATE TABLE series (identifier text PRIMARY KEY, description text, frequency text, unit text,
                     source text, updatets timestamp, node_path int[] NOT NULL REFERENCES node);
CREATE TABLE observation (identifier text REFERENCES series, period date, value double precision,
                          PRIMARY KEY (identifier, period));
CREATE TABLE dimension (id int PRIMARY KEY, text text, code text);
CREATE TABLE dimension_value (dimension_id int REFERENCES dimension, id int, text text, code text,
                              cn text, iso text, PRIMARY KEY (dimension_id, id));
CREATE TABLE series_dimension (identifier text REFERENCES series, dimension_id int, value_id int,
                               PRIMARY KEY (identifier, dimension_id),
                               FOREIGN KEY (dimension_id, value_id) REFERENCES dimension_value);

INSERT INTO node VALUES
  ('{1}', 'Economy', ''), ('{1,10}', 'National accounts', ''), ('{1,10,11}', 'Regions', ''),
  ('{1,10,11,12}', 'Vienna', ''), ('{1,10,11,13}', 'Bavaria', ''), ('{1,20}', 'Prices', ''),
  ('{1,20,-21}', '∩ Consumer prices', 'dataset'), ('{2}', 'Labour market', ''),
  ('{2,30}', 'Unemployment', '');

INSERT INTO series VALUES
  ('AT.GDP.A', 'Gross domestic product, Austria, annual', 'A', 'EUR mn', 'Statistics Austria', '2021-03-01 08:00', '{1,10}'),
  ('AT.GDP.Q', 'Gross domestic product, Austria, quarterly', 'Q', 'EUR mn', 'Statistics Austria', '2021-03-01 08:00', '{1,10}'),
  ('AT.VIE.GDP.A', 'Gross regional product, Vienna, annual', 'A', 'EUR mn', 'Statistics Austria', '2021-04-01 08:00', '{1,10,11,12}'),
  ('DE.BY.GDP.A', 'Gross regional product, Bavaria, annual', 'A', 'EUR mn', 'Destatis', '2021-04-01 08:00', '{1,10,11,13}'),
  ('AT.CPI.M', 'Consumer price index, Austria, monthly', 'M', 'Index', 'Statistics Austria', '2021-01-15 08:00', '{1,20,-21}'),
  ('DE.CPI.M', 'Consumer price index, Germany, monthly', 'M', 'Index', 'Destatis', '2021-01-15 08:00', '{1,20,-21}'),
  ('AT.UNR.M', 'Unemployment rate, Austria, monthly', 'M', 'Percent', 'AMS', '2021-01-05 08:00', '{2,30}'),
  ('DE.UNR.Q', 'Unemployment rate, Germany, quarterly', 'Q', 'Percent', 'Destatis', '2021-02-05 08:00', '{2,30}');

-- Annual series miss 2018, so the grid fills a calendar row for it.
INSERT INTO observation
  SELECT s.identifier, make_date(y, 1, 1), s.base + (y - 2015) * s.step
  FROM (VALUES ('AT.GDP.A', 344000.0, 9500.0), ('AT.VIE.GDP.A', 90000.0, 2100.5),
               ('DE.BY.GDP.A', 580000.0, 12000.25)) s(identifier, base, step),
       generate_series(2015, 2020) y
  WHERE y <> 2018;
INSERT INTO observation
  SELECT s.identifier, make_date(2019, 1, 1) + make_interval(months => 3 * q), s.base + q * s.step
  FROM (VALUES ('AT.GDP.Q', 95000.0, 600.0), ('DE.UNR.Q', 5.1, -0.1)) s(identifier, base, step),
       generate_series(0, 7) q;
INSERT INTO observation
  SELECT s.identifier, make_date(2019, 1, 1) + make_interval(months => m), s.base + m * s.step
  FROM (VALUES ('AT.CPI.M', 104.3, 0.15), ('DE.CPI.M', 98.7, 0.1), ('AT.UNR.M', 7.4, 0.05)) s(identifier, base, step),
       generate_series(0, 23) m;

INSERT INTO dimension VALUES (1, 'Land', 'country'), (2, 'Periodizität', 'frequency'), (3, 'Indikator', 'indicator');
INSERT INTO dimension_value VALUES
  (1, 1, 'Österreich', 'AUT', 'AT', 'AT'), (1, 2, 'Deutschland', 'DEU', 'DE', 'DE'),
  (2, 1, 'Jährlich', 'A', 'A', NULL), (2, 2, 'Vierteljährlich', 'Q', 'Q', NULL), (2, 3, 'Monatlich', 'M', 'M', NULL),
  (3, 1, 'Bruttoinlandsprodukt', 'GDP', 'GDP', NULL), (3, 2, 'Verbraucherpreisindex', 'CPI', 'CPI', NULL),
  (3, 3, 'Arbeitslosenquote', 'UNR', 'UNR', NULL);
INSERT INTO series_dimension
  SELECT s.identifier, 1, CASE WHEN s.identifier LIKE 'AT.%' THEN 1 ELSE 2 END FROM series s
  UNION ALL
  SELECT s.identifier, 2, v.id FROM series s JOIN dimension_value v ON v.dimension_id = 2 AND v.cn = s.frequency
  UNION ALL
  SELECT s.identifier, 3, v.id FROM series s JOIN dimension_value v ON v.dimension_id = 3 AND s.identifier LIKE '%.' || v.code || '.%';

-- The node a path names; a trailing -1 stands for its parent node.
CREATE FUNCTION node_of(path int[]) RETURNS int[] LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN path[array_length(path, 1)] = -1 THEN path[1:array_length(path, 1) - 1] ELSE path END
$$;

CREATE TYPE series_row AS (identifier text, description text, frequency text, startdate date, enddate date,
                           lastvalue double precision, unit text, updatets timestamp, source text);

-- The series hanging at a node, or those whose identifier or description holds the text.
CREATE FUNCTION series_list(p_search text, p_path int[]) RETURNS SETOF series_row
LANGUAGE sql STABLE AS $$
  SELECT s.identifier, s.description, s.frequency, min(o.period), max(o.period),
         (SELECT o2.value FROM observation o2 WHERE o2.identifier = s.identifier ORDER BY o2.period DESC LIMIT 1),
         s.unit, s.updatets, s.source
  FROM series s LEFT JOIN observation o ON o.identifier = s.identifier
  WHERE s.node_path = node_of(p_path)
     OR strpos(lower(s.identifier), lower(p_search)) > 0 OR strpos(lower(s.description), lower(p_search)) > 0
  GROUP BY s.identifier ORDER BY s.identifier
$$;

CREATE FUNCTION mb_topics() RETURNS TABLE (id int, name text)
LANGUAGE sql STABLE AS $$
  SELECT n.path[1], n.name FROM node n WHERE array_length(n.path, 1) = 1 ORDER BY n.path[1]
$$;

-- The children of a node: id -1 first when series hang at the node itself, datasets last.
CREATE FUNCTION mb_nextlevel_zmq(VARIADIC p_path int[]) RETURNS TABLE (id int, name text, info text)
LANGUAGE sql STABLE AS $$
  SELECT c.id, c.name, c.info FROM (
    SELECT -1 AS id, 'Time series' AS name, '' AS info
    WHERE EXISTS (SELECT 1 FROM series s WHERE s.node_path = p_path)
    UNION ALL
    SELECT n.path[array_length(n.path, 1)], n.name, n.info FROM node n
    WHERE array_length(n.path, 1) = array_length(p_path, 1) + 1 AND n.path[1:array_length(p_path, 1)] = p_path
  ) c ORDER BY c.id = -1 DESC, c.id < 0, abs(c.id)
$$;

-- The dimension values of the series at or below the node, one row per pair.
CREATE FUNCTION mb_selection_zmq(VARIADIC path int[])
RETURNS TABLE (dimension_id int, dimension_text text, value_id int, value_text text)
LANGUAGE sql STABLE AS $$
  SELECT DISTINCT d.id, d.text, v.id, v.text
  FROM series s JOIN series_dimension sd ON sd.identifier = s.identifier
       JOIN dimension d ON d.id = sd.dimension_id
       JOIN dimension_value v ON v.dimension_id = sd.dimension_id AND v.id = sd.value_id
  WHERE s.node_path[1:array_length(node_of(path), 1)] = node_of(path)
  ORDER BY d.id, v.id
$$;

CREATE FUNCTION mb_listseries_zmq(VARIADIC path int[]) RETURNS SETOF series_row
LANGUAGE sql STABLE AS $$ SELECT * FROM series_list(NULL, path) $$;

CREATE FUNCTION mb_search_zmq(p_search text) RETURNS SETOF series_row
LANGUAGE sql STABLE AS $$ SELECT * FROM series_list(p_search, NULL) $$;

CREATE FUNCTION mb_timeseriesdata_zmq(p_identifier text) RETURNS TABLE (identifier text, period date, value double precision)
LANGUAGE sql STABLE AS $$
  SELECT o.identifier, o.period, o.value FROM observation o WHERE o.identifier = p_identifier ORDER BY o.period
$$;

CREATE FUNCTION mb_timeseriesmetadata_zmq(p_identifier text) RETURNS TABLE (identifier text, description text,
    frequency text, unit text, source text, startdate date, enddate date, lastupdate timestamp)
LANGUAGE sql STABLE AS $$
  SELECT s.identifier, s.description, s.frequency, s.unit, s.source,
         (SELECT min(o.period) FROM observation o WHERE o.identifier = s.identifier),
         (SELECT max(o.period) FROM observation o WHERE o.identifier = s.identifier), s.updatets
  FROM series s WHERE s.identifier = p_identifier
$$;

-- Per observation, in period order: a row with dimension_code 'value' and the value in
-- value_code, then one row per dimension of the series.
CREATE FUNCTION mb_timeseriesdata_full_zmq(p_identifier text) RETURNS TABLE (identifier text, period date,
    dimension_id int, dimension_cn text, dimension_text text, dimension_code text,
    value_id int, value_cn text, value_text text, value_code text, value_iso text)
LANGUAGE sql STABLE AS $$
  SELECT r.identifier, r.period, r.dimension_id, r.dimension_cn, r.dimension_text, r.dimension_code,
         r.value_id, r.value_cn, r.value_text, r.value_code, r.value_iso
  FROM (
    SELECT o.identifier, o.period, 0 AS dimension_id, NULL AS dimension_cn, NULL AS dimension_text,
           'value' AS dimension_code, NULL::int AS value_id, NULL AS value_cn, NULL AS value_text,
           o.value::text AS value_code, NULL AS value_iso
    FROM observation o WHERE o.identifier = p_identifier
    UNION ALL
    SELECT o.identifier, o.period, d.id, d.code, d.text, d.code, v.id, v.cn, v.text, v.code, v.iso
    FROM observation o JOIN series_dimension sd ON sd.identifier = o.identifier
         JOIN dimension d ON d.id = sd.dimension_id
         JOIN dimension_value v ON v.dimension_id = sd.dimension_id AND v.id = sd.value_id
    WHERE o.identifier = p_identifier
  ) r ORDER BY r.period, r.dimension_id
$$;
