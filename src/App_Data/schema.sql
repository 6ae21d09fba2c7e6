-- The whole database schema of the API service; safe to run again.
CREATE EXTENSION IF NOT EXISTS pgcrypto;

CREATE TABLE IF NOT EXISTS users (
	id serial PRIMARY KEY,
	user_name text NOT NULL UNIQUE,
	password_hash text NOT NULL
);

CREATE TABLE IF NOT EXISTS actions_queue (
	id serial PRIMARY KEY,
	source text NOT NULL,
	source_item_id int NOT NULL,
	action_id int NOT NULL,
	user_name text NOT NULL,
	input_xml text,
	created timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS items (
	id serial PRIMARY KEY,
	feature text NOT NULL
);

CREATE TABLE IF NOT EXISTS item_values (
	item_id int NOT NULL REFERENCES items,
	name text NOT NULL,
	value text,
	PRIMARY KEY (item_id, name)
);

CREATE TABLE IF NOT EXISTS search_queries (
	search_item_id int PRIMARY KEY,
	query text NOT NULL
);

CREATE TABLE IF NOT EXISTS binaries (
	id uuid PRIMARY KEY,
	variant text NOT NULL,
	data_type text NOT NULL,
	file_name text,
	file_extension text,
	modified timestamp,
	data bytea NOT NULL
);

CREATE TABLE IF NOT EXISTS jobs (
	id serial PRIMARY KEY,
	job_type text NOT NULL,
	status text NOT NULL,
	user_id text,
	parameters text,
	created timestamp NOT NULL DEFAULT now()
);

CREATE TABLE IF NOT EXISTS job_operations (
	id serial PRIMARY KEY,
	job_id int NOT NULL REFERENCES jobs,
	operation text NOT NULL,
	status text NOT NULL
);

-- Written by the application server; its heartbeat is the row 'ApplicationServerHeartbeat'.
CREATE TABLE IF NOT EXISTS job_global_settings (
	name text PRIMARY KEY,
	value text,
	updated timestamp NOT NULL DEFAULT now()
);

-- Report definitions: the file name (without extension) and the title of the report.
CREATE TABLE IF NOT EXISTS reports (
	id serial PRIMARY KEY,
	name text NOT NULL,
	title text NOT NULL
);
