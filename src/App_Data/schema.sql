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
