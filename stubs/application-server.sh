#!/usr/bin/env bash
# Stand-in for the application server, another program of the product that runs the jobs. It imports
# nothing: every few seconds it writes its heartbeat and moves jobs queued for a few seconds and their
# operations on to Finished, so that clients see jobs pass through.
export PGPASSWORD=renraro
while true; do
	psql -q -h localhost -U renraro -d renraro -c "
		INSERT INTO job_global_settings (name, updated) VALUES ('ApplicationServerHeartbeat', now())
			ON CONFLICT (name) DO UPDATE SET updated = now();
		WITH finished AS (UPDATE jobs SET status = 'Finished' WHERE status = 'Queued' AND created < now() - interval '2 seconds' RETURNING id)
			UPDATE job_operations SET status = 'Finished' WHERE job_id IN (SELECT id FROM finished);"
	sleep 3
done
