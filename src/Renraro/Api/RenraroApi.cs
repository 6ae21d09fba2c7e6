using Pims;
using Pims.Api.Queries;
using Pims.Dal;
using Renraro.Data;

namespace Renraro.Api
{
	/// <summary>The query API over the items of a session.</summary>
	public class RenraroApi
	{
		public RenraroApi(ISesInfo sesInfo)
		{
			Connection = sesInfo;
		}

		/// <summary>The session the API runs in.</summary>
		public ISesInfo Connection { get; }

		/// <summary>An API with no signed-in user.</summary>
		public static RenraroApi GetInstance(IRenraroConnectionStringSettings settings)
		{
			return new RenraroApi(SesInfoFactory.CreateSesInfo(settings, null));
		}

		/// <summary>True if the query text is in the JSON form.</summary>
		public static bool TryGetJsonApiMethod(string queryText)
		{
			return queryText.TrimStart().StartsWith("{");
		}

		/// <summary>
		/// Runs the query: <c>{"totalCount": n, "items": [{"id": 1, "values": {"Name": "..."}}]}</c>,
		/// the items ordered by id.
		/// </summary>
		public string ExecuteQueryAsJson(PXmlQuery query, SecurityHandling securityHandling)
		{
			return (string)Db.Scalar(Connection.DAL.ConnectionString,
				@"SELECT json_build_object('totalCount', (SELECT count(*) FROM items WHERE feature = $1),
					'items', coalesce((SELECT json_agg(json_build_object('id', i.id, 'values',
						(SELECT coalesce(json_object_agg(v.name, v.value), '{}') FROM item_values v WHERE v.item_id = i.id AND v.name = ANY($2))) ORDER BY i.id)
						FROM (SELECT id FROM items WHERE feature = $1 ORDER BY id OFFSET $3 LIMIT $4) i), '[]'))::text",
				query.From, query.Select.Features.ToArray(), query.Select.Index, query.Select.MaxCount);
		}
	}
}
